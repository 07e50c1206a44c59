/*
 * Checks posted XML against the schema set compiled at startup and returns every problem found
 * rather than stopping at the first. A parse failure yields a single Error entry and skips schema
 * validation. Otherwise each warning or error raised during validation is added in the order it is
 * reported.
 */
namespace CYVANO.Forms.Controllers
{
    using System.Collections.Generic;

    using System.Xml.Linq;
    using System.Xml.Schema;

    using System.Web;
    using System.Web.Http;

    //------------------------------------------------------------------------------
    public class ValidateController : ApiController
    {
        //------------------------------------------------------------------------------            
        public ValidationResults Post([FromBody] MessageContractExt message)
        {
            var results = new ValidationResults();

            results.validationResults = Validate(message.xmlString);

            return results;
        }            

        //------------------------------------------------------------------------------
        private List<ValidationResult> Validate(string xmlString)
        {
            var validationResults = new List<ValidationResult>();

			XDocument doc;
			try
			{
				doc = XDocument.Parse(xmlString);
			}
			catch (System.Xml.XmlException ex)
			{
				validationResults.Add(new ValidationResult { severity = XmlSeverityType.Error.ToString(), message = ex.Message });
				return validationResults;
			}

			// The handler collects events instead of letting validation throw, so it runs to the
			// end; an empty list means the document passed.
			doc.Validate(SelfHostRunner.XsdSchemas, new ValidationEventHandler((object o, ValidationEventArgs ev) => 
            {
                validationResults.Add(new ValidationResult { severity = ev.Severity.ToString(), message = ev.Message } );
			}));

            return validationResults;
        }
    }
}
