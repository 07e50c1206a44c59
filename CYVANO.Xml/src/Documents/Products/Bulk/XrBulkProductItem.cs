
/*
 * Wraps one bulk product item, splitting its children into the localTradeId element and a payload
 * chosen by an XPath that excludes that id.
 */
namespace CYVANO.Xml.Documents.Products.Bulk
{
    public class XrBulkProductItem : XrElement
    {
        private XrElement _localTradeIdElement;

        public XrBulkProductItem(XrElement element) : base(element)
        {
            Initialize(element);
        }

        private void Initialize(XrElement element)
        {
            _localTradeIdElement = element?["rtsrep:localTradeId"];
            // Payload is the child the indexer returns for any element not named
            // rtsrep:localTradeId.
            Payload = element?["*[name()!='rtsrep:localTradeId']"];
        }

        public string LocalTradeId
        {
            get { return _localTradeIdElement?.AsString; }
            set
            {
                if (_localTradeIdElement == null)
                {
                    // A new id is inserted as this item's first child.
                    _localTradeIdElement = rtsrep("localTradeId", value);
                    AddChildFirst(_localTradeIdElement);
                }
                else
                {
                    _localTradeIdElement.AsString = value;
                }
            }
        }

        public XrElement Payload { get; set; }
    }
}
