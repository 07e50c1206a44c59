/*
 * Pairs a product layout entry with the cell text written for it.
 */
using CYVANO.Converter.GenFormat;

namespace CYVANO.Converter.Convertation.Default
{
    class XPathAndValue
    {
        public XPathInformationItem info;
        public string value;
    }
}
