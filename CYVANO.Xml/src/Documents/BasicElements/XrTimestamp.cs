/*
 * Wraps one FpML timestamp element made of a type child and a value child, each read and written
 * as text through a cached lookup. The two-argument constructor starts from an empty timestamp
 * element and sets both properties, which creates the children. The one-argument form passes an
 * empty value, so a value element exists from the start.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CYVANO.Xml.Documents.Messages.Trade;

namespace CYVANO.Xml.Documents.BasicElements
{
    public class XrTimestamp : XrElement
    {
        private XrElement _typeElement;
        private XrElement _valueElement;
        private readonly List<string> _elementsOrder = new List<string>()
        {
            "type",
            "value"
        };

        public XrTimestamp(XrElement element) : base(element ?? new XElement(BuildName("timestamp", XmlToolkit.fpml))) { }

        public XrTimestamp(string type, string value) : base(new XElement(BuildName("timestamp", XmlToolkit.fpml)))
        {
            Type = type;
            Value = value;
        }

        public XrTimestamp(string type) : this(type,"")
        {
        }

        public string Type
        {
            get { return GetTypeElement()?.AsString; }
            set { GetTypeElement(true).AsString = value; }
        }

        /// <summary>
        /// Returns the cached type child or looks it up. With create true, a missing one is
        /// appended as the last child.
        /// </summary>
        private XrElement GetTypeElement(bool create = false)
        {
            if (_typeElement == null)
            {
                _typeElement = this["fpml:type"];
                if (_typeElement == null & create)
                {
                    _typeElement = fpml("type");
                    AddChildLast(_typeElement);
                }
            }
            return _typeElement;
        }

        public string Value
        {
            get { return GetValueElement()?.AsString; }
            set { GetValueElement(true).AsString = value; }
        }

        /// <summary>
        /// Null when there is no value element; parsing the text into a DateTime is left to
        /// AsDateTime.
        /// </summary>
        public DateTime? ValueAsDateTime => GetValueElement()?.AsDateTime;

        private XrElement GetValueElement(bool create = false)
        {
            if (_valueElement == null)
            {
                _valueElement = this["fpml:value"];
                if (_valueElement == null & create)
                {
                    _valueElement = fpml("value");
                    AddChildAfter(_valueElement, "fpml:name");
                }
            }
            return _valueElement;
        }

        protected override List<string> ElementsOrder => _elementsOrder;

    }
}
