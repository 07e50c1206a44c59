/*
 * Plain holder pairing an XML local name with its namespace.
 */
using System.Xml.Linq;

namespace CYVANO.Converter.Convertation.Default
{
    class XmlName
    {
        public string Name { get; set; }
        public XNamespace Ns { get; set; }
    }
}
