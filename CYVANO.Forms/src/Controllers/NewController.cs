/*
 * Serves the shared single-page template for creating a message. The page is marked as type new
 * and given the template code from the route id, mirroring the draft endpoint, which injects a
 * message id instead.
 */
namespace CYVANO.Forms.Controllers
{
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Web.Http;

    using Newtonsoft.Json;

    //------------------------------------------------------------------------------
    public class NewController : ApiController
    {
        //------------------------------------------------------------------------------            
        [HttpGet, Route("~/new")]
        public HttpResponseMessage Get(string id)
        {
            // Placeholders must match the template text exactly or they stay unchanged. The id
            // becomes a single-quoted, HTML-escaped JavaScript literal, and null becomes ''.
            string content = GetResource.GetResourceString("CYVANO.Forms.wwwroot.index.html");
      
            // Подставляем id типа сообщения в тело страницы
            content = content.Replace("var selectedMessageType = '';", "var selectedMessageType = 'new';");
            // Подставляем id кода шаблона
            content = content.Replace("var selectedMessageTemplateCode = '';", $"var selectedMessageTemplateCode = {JsonConvert.ToString(id ?? string.Empty, '\'', StringEscapeHandling.EscapeHtml)};");

            var response    = new HttpResponseMessage();
            response.Content= new StringContent(content);

            response.Content.Headers.ContentType = new MediaTypeHeaderValue("text/html");

            return response;
        }
    }
}
