/*
 * Wraps a nonreportingParty element whose only data is the href attribute of its partyReference
 * child. A null element, or the href constructor, starts from a new empty nonreportingParty
 * element.
 */
namespace CYVANO.Xml.Documents.Messages
{
    public class XrNonreportingParty : XrElement
    {
        private XrElement _hrefElement;

        public XrNonreportingParty(XrElement element)
            : base(element ?? XrElement.rtsrep("nonreportingParty"))
        {
            Initialize();
        }

        public XrNonreportingParty(string href)
            : base(XrElement.rtsrep("nonreportingParty"))
        {
            Initialize();
            this.Href = href;
        }

        private void Initialize()
        {
            this._hrefElement = XrElement.rtsrep(this, "partyReference");
        }

        public string Href
        {
            get
            {
                return _hrefElement.GetAttributeValue("href");
            }
            set
            {
                _hrefElement.SetAttributeValue("href", value);
            }
        }
    }
}
