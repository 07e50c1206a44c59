using System.Xml;
using System.Xml.Linq;

namespace CYVANO.Xml.Extensions
{
    public static class XElementExtensions
    {
        /// <summary>
        /// Falls back to the bare local name when the namespace has no known prefix.
        /// </summary>
        public static string NameWithNsPrefix(this XElement element)
        {
            var prefix = XmlToolkit.GetPrefixForNamespace(element.Name.Namespace.NamespaceName);
            if (!string.IsNullOrEmpty(prefix))
                return string.Format("{0}:{1}", prefix, element.Name.LocalName);
            return element.Name.LocalName;
        }

        /// <summary>
        /// Builds an XPath step that matches by namespace URI and local name, so it does not depend
        /// on any prefix binding.
        /// </summary>
        public static string NamespaceWithName(this XElement element)
        {
            return string.Format(
                "*[namespace-uri()='{0}' and local-name()='{1}']",
                element.Name.Namespace.NamespaceName, element.Name.LocalName);
        }
    }
}
