/*
 * Wraps an FpML timestamps element: an optional cleared child followed by timestamp children, each
 * picked out by the text of its type child. Every XrTimestamp property passes its own name as that
 * type text, so IncomingCalendar reads the timestamp whose type is IncomingCalendar. The shared
 * get and set helpers take the backing field by ref and fill it lazily from the XML. On set, they
 * remove the current entry before appending the new one as the last child.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CYVANO.Xml.Documents.BasicElements
{
    public class XrTimestamps : XrElement
    {
        /// <summary>
        /// Cached wrappers, one per timestamp type. Each is filled on first successful read and
        /// kept afterwards.
        /// </summary>
        private XrElement _clearedElement;
        private XrTimestamp _incomingCalendar;
        private XrTimestamp _incomingOperating;
        private XrTimestamp _registeredCalendar;
        private XrTimestamp _registeredOperating;
        private XrTimestamp _inClearingPool;
        private XrTimestamp _inPortfolio;
        private XrTimestamp _outPortfolio;
        private readonly List<string> _elementsOrder = new List<string>()
        {
            "cleared",
            "timestamp"
        };

        public XrTimestamps(XrElement element) : base(element ?? new XElement(BuildName("timestamps", XmlToolkit.fpml))) { }
        public XrTimestamps() : base(new XElement(BuildName("timestamps", XmlToolkit.fpml))) { }

        public string Cleared
        {
            get { return GetClearedElement()?.AsString; }
            set { GetClearedElement(true).AsString = value; }
        }

        private XrElement GetClearedElement(bool create = false)
        {
            if (_clearedElement == null)
            {
                _clearedElement = this["fpml:cleared"];
                XElement.XPathSelectElement("fpml:cleared", XmlToolkit.NamespaceManager);
                if (_clearedElement == null & create)
                {
                    _clearedElement = fpml("cleared");
                    // Put first, because cleared precedes the timestamp entries in ElementsOrder.
                    AddChildFirst(_clearedElement);
                }
            }
            return _clearedElement;
        }

        public XrTimestamp IncomingCalendar
        {
            get { return GetXrTimestampProperty(ref _incomingCalendar, "IncomingCalendar"); }
            set { SetXrTimestampProperty(ref _incomingCalendar, "IncomingCalendar", value); }
        }

        public XrTimestamp IncomingOperating
        {
            get { return GetXrTimestampProperty(ref _incomingOperating, "IncomingOperating"); }
            set { SetXrTimestampProperty(ref _incomingOperating, "IncomingOperating", value); }
        }

        public XrTimestamp RegisteredCalendar
        {
            get { return GetXrTimestampProperty(ref _registeredCalendar, "RegisteredCalendar"); }
            set { SetXrTimestampProperty(ref _registeredCalendar, "RegisteredCalendar", value); }
        }

        public XrTimestamp RegisteredOperating
        {
            get { return GetXrTimestampProperty(ref _registeredOperating, "RegisteredOperating"); }
            set { SetXrTimestampProperty(ref _registeredOperating, "RegisteredOperating", value); }
        }

        public XrTimestamp InClearingPool
        {
            get { return GetXrTimestampProperty(ref _inClearingPool, "InClearingPool"); }
            set { SetXrTimestampProperty(ref _inClearingPool, "InClearingPool", value); }
        }

        public XrTimestamp InPortfolio
        {
            get { return GetXrTimestampProperty(ref _inPortfolio, "InPortfolio"); }
            set { SetXrTimestampProperty(ref _inPortfolio, "InPortfolio", value); }
        }

        public XrTimestamp OutPortfolio
        {
            get { return GetXrTimestampProperty(ref _outPortfolio, "OutPortfolio"); }
            set { SetXrTimestampProperty(ref _outPortfolio, "OutPortfolio", value); }
        }

        protected override List<string> ElementsOrder => _elementsOrder;

        /// <summary>
        /// Builds an XPath such as fpml:timestamp[fpml:type='InPortfolio'] from the type name and
        /// wraps the match. When nothing matches, the field stays null and the next call queries
        /// again.
        /// </summary>
        private XrTimestamp GetXrTimestampProperty(ref XrTimestamp privateField, string type)
        {
            if (privateField == null)
            {
                var el = this[$"fpml:timestamp[fpml:type='{type}']"];
                if (el != null)
                {
                    privateField = new XrTimestamp(el);
                }
            }
            return privateField;
        }

        /// <summary>
        /// Example: setting InPortfolio when the XML already holds an InPortfolio timestamp first
        /// loads that entry, removes it, then appends the new value after every other child. The
        /// new value's own type text is not checked against the name, so a later fresh lookup by
        /// type finds it only if the two agree.
        /// </summary>
        private void SetXrTimestampProperty(ref XrTimestamp privateField, string type, XrTimestamp value)
        {
            GetXrTimestampProperty(ref privateField, type)?.XElement.Remove();
            privateField = value;
            // A null value only removes the old entry.
            AddChildLast(privateField?.XElement);
        }
    }
}
