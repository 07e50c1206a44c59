// DraftController.cs
namespace CYVANO.Forms.Controllers
{
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Web.Http;

    using Newtonsoft.Json;

    //------------------------------------------------------------------------------
    public class DraftController : ApiController
    {
        //------------------------------------------------------------------------------            
        [HttpGet, Route("~/draft")]
        public HttpResponseMessage Get(string id)
        {
            // Loads the shared page template; each Replace below works only if the template holds
            // the exact placeholder text, otherwise the page goes out unchanged. The id is written
            // as a single-quoted JavaScript literal with HTML-sensitive characters escaped, and a
            // null id becomes ''.
            string content = GetResource.GetResourceString("CYVANO.Forms.wwwroot.index.html");
      
            // Подставляем Id сообщения в тело страницы
            content = content.Replace("var selectedMessageId = '';", $"var selectedMessageId = {JsonConvert.ToString(id ?? string.Empty, '\'', StringEscapeHandling.EscapeHtml)};");
            // Подставляем тип сообщения в тело страницы
            content = content.Replace("var selectedMessageType = '';", "var selectedMessageType = 'draft';");

            var response = new HttpResponseMessage();
            response.Content = new StringContent(content);

            // Overrides StringContent's default text/plain type so the browser renders the page;
            // the new header has no charset parameter.
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("text/html");

            return response;
        }
    }
}
