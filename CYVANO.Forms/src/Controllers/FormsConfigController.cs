/*
 * Returns the edit-forms configuration JSON as text, the same resource SelfHostRunner parses into
 * its template map at startup.
 */
namespace CYVANO.Forms.Controllers
{
    using System.Web.Http;

    //------------------------------------------------------------------------------
    public class FormsConfigController : ApiController
    {
        public string Get()
        {
            return GetResource.GetResourceString("CYVANO.Forms.wwwroot.src.editforms.config.json");
        }
    }
}
