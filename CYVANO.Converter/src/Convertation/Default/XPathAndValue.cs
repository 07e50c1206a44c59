/*
 * Pairs one product layout entry with the cell value written for it.
 */
using System;

using CYVANO.Converter.GenFormat;

namespace CYVANO.Converter.Convertation.Default
{
    class XPathAndValue
    {
        public XPathInformationItem info;
        public string value;
    }
}
