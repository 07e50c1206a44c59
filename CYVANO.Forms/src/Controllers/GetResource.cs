/*
 * Returns the whole text of a named manifest resource of SelfHostRunner.ExecAssembly. Disposing
 * the reader also closes the resource stream.
 */
using System.IO;

namespace CYVANO.Forms.Controllers
{
    public static class GetResource
    {
        public static string GetResourceString(string resourceName)
        {
            var s = SelfHostRunner.ExecAssembly
                .GetManifestResourceStream(resourceName);

            using (var sr = new StreamReader(s))
            {
                return sr.ReadToEnd();
            }
        }

    }
}
