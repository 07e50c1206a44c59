/*
 * Wraps an fpml reportingRegime element and exposes name as a string and mandatorilyClearable as a
 * bool. Each child is looked up once through the indexer and cached. A setter creates the child
 * when it is missing, with name as the first child and mandatorilyClearable after name.
 */
using System.Xml.Linq;

namespace CYVANO.Xml.Documents.BasicElements
{
    /// <summary>
    /// Wrapper for reportingRegime: name first, then mandatorilyClearable.
    /// </summary>
    public class XrReportingRegime : XrElement
    {
        private XrElement _nameElement;
        private XrElement _mandatorilyClearableElement;

        /// <summary>
        /// A null element is replaced by a new empty reportingRegime in the fpml namespace.
        /// </summary>
        public XrReportingRegime(XrElement element) : base(element ?? new XElement(BuildName("reportingRegime", XmlToolkit.fpml))) { }

        public XrReportingRegime() : base(new XElement(BuildName("reportingRegime", XmlToolkit.fpml))) { }

        public string Name
        {
            get { return GetNameElement()?.AsString; }
            set { GetNameElement(true).AsString = value; }
        }

        private XrElement GetNameElement(bool create = false)
        {
            if (_nameElement == null)
            {
                _nameElement = this["fpml:name"];
                if (_nameElement == null & create)
                {
                    _nameElement = fpml("name");
                    // Name goes first so that mandatorilyClearable, which is anchored on name,
                    // lands after it.
                    AddChildFirst(_nameElement);
                }
            }
            return _nameElement;
        }

        /// <summary>
        /// A missing element reads as false, so an absent flag and an explicit false look the same.
        /// </summary>
        public bool MandatorilyClearable
        {
            get { return GetMandatorilyClearableElement()?.AsBool ?? false; }
            // Setting false still creates the element and writes the value, whereas an absent
            // element only reads as false.
            set { GetMandatorilyClearableElement(true).AsBool = value; }
        }

        private XrElement GetMandatorilyClearableElement(bool create = false)
        {
            if (_mandatorilyClearableElement == null)
            {
                _mandatorilyClearableElement = this["fpml:mandatorilyClearable"];
                if (_mandatorilyClearableElement == null & create)
                {
                    _mandatorilyClearableElement = fpml("mandatorilyClearable");
                    // If Name was never set, the anchor is missing and placement rests on the base
                    // class.
                    AddChildAfter(_mandatorilyClearableElement, "fpml:name");
                }
            }
            return _mandatorilyClearableElement;
        }

    }
}
