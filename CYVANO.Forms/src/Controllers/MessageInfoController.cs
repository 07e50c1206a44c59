// MessageInfoController.cs
namespace CYVANO.Forms.Controllers
{
    using System.Web.Http;

    //------------------------------------------------------------------------------
    public class MessageInfoController : ApiController
    {
        //------------------------------------------------------------------------------
        public string Post([FromBody] string fileName)
        {
            // Appends the posted name unchanged to the xsdjson resource prefix and returns that
            // resource's text; the name must match the rest of the resource name exactly,
            // including any extension.
            return GetResource.GetResourceString($"CYVANO.Forms.wwwroot.src.editforms.xsdjson.{fileName}");
        }
    }
}
