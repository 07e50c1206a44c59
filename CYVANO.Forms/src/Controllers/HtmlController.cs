/*
 * Turns a posted XML message into printable HTML. The XML is wrapped in a signedDocument envelope
 * unless its root already is one, then rendered by GenerateHtml, and a fixed list of words in the
 * output is renamed with a Static suffix. Any failure before rendering, such as malformed XML or a
 * missing body, yields a minimal HTML page carrying the exception message. A rendering failure
 * instead makes the exception text itself the result.
 */
namespace CYVANO.Forms.Controllers
{
	using System;
	using System.Web.Http;
	using System.Xml.Linq;
    using RepositoryHtmlPrintForm;

    using CYVANO.Forms.Common;

    //------------------------------------------------------------------------------
    public class HtmlController : ApiController
    {
        //------------------------------------------------------------------------------            
        [HttpPost]
        public string Post([FromBody] MessageContractExt message)
        {
            string result;

			// A static setting on GenerateHtml, assigned on every call before Html runs and shared
			// by all requests.
			GenerateHtml.XsltFolderPath = "RepositoryHtmlPrintForm.xslt.";

            try
            {
                XDocument doc = XDocument.Parse(message.xmlString);
                string document = "";

                // Only the local name is compared, so a root called signedDocument in any
                // namespace passes as is. Anything else is wrapped, e.g. a root trade becomes
                // signedDocument, then document, then trade.
                if (doc.Root.Name.LocalName != "signedDocument")
                {
                    document = "<rtsrep:signedDocument xmlns:rtsrep='http://www.fpml.ru/repository'><rtsrep:document>"
                             + doc.ToString()
                             + "</rtsrep:document></rtsrep:signedDocument>";
                }
                else
                {
                    document = doc.ToString();
                }


                // Parsing the wrapped text again throws on malformed output, sending control to
                // the outer catch before rendering.
                doc = XDocument.Parse(document);

                try
				{
					result = GenerateHtml.Html(document);
				}
				catch (Exception exc)
				{
					result = exc.Message + "\n" 
                           + exc.StackTrace
                           + exc.InnerException;
				}

                // Every occurrence of each word is replaced wherever it appears in the text, in
                // this order, including exception text set by the catch above.
                result = result.Replace("pageheader", "pageheaderStatic");
                result = result.Replace("level0", "level0Static");
                result = result.Replace("level1", "level1Static");
                result = result.Replace("level2", "level2Static");
                result = result.Replace("level3", "level3Static");                
                result = result.Replace("level4", "level4Static");
                result = result.Replace("level5", "level5Static");                
                result = result.Replace("level6", "level6Static");
                result = result.Replace("level7", "level7Static");
                result = result.Replace("level8", "level8Static");
                result = result.Replace("level9", "level9Static");
                result = result.Replace("debug", "debugStatic");
                result = result.Replace("group", "groupStatic");
                result = result.Replace("labeldiv", "labeldivStatic");
                result = result.Replace("input", "inputStatic");
                result = result.Replace("maindiv", "maindivStatic");
            }
            catch (Exception ex)
            {
                result = HtmlEmpty(ex.Message);
            }

            return result;
        }

        //------------------------------------------------------------------------------
        private string HtmlEmpty(string Message)
        {            
            return $@"
                        <html>
                         <head>
                          <meta http-equiv='Content-Type' content='text/html; charset=utf-8'>
                          <title></title>
                         </head>
                         <body>
                          <p>{Message}</p>                         
                         </body>
                        </html>";
        }
    }
}
