/*
 * Wraps a reportingParty element. Href reads and writes the reportingPartyReference attribute, and
 * ProductTypes mirrors the productType children, adding or removing a child whenever the list
 * changes.
 */
using System.Collections.Generic;
using System.Linq;
namespace CYVANO.Xml.Documents.Messages
{
    public class XrReportingParty : XrElement
    {
        private XrElement _reportingPartyReferenceElement;
        public XrReportingParty(XrElement element)
            : base(element)
        {
            Initialize();
        }

        public XrReportingParty(string partyHref)
            : base(XmlToolkit.rtsrep + "reportingParty")
        {
            Initialize();
            this.Href = partyHref;
        }

        private void Initialize()
        {
            _reportingPartyReferenceElement = XrElement.rtsrep(this, "reportingPartyReference");
            ProductTypes = new XrList<string>();
            // Existing productType values are loaded before the handlers are attached, so loading
            // adds no duplicate children.
            foreach (XrElement element in SelectElements("rtsrep:productType"))
            {
                ProductTypes.Add(element.AsString);
            }
            ProductTypes.Added += item =>
            {
                AddChildLast(XrElement.rtsrep("productType", item));
            };
            ProductTypes.Removed += item =>
            {
                // Removes only the first productType child with that text, so when values repeat,
                // each Remove call takes out one child.
                this.XElement.Elements().FirstOrDefault(
                    i => i.Value == item && i.Name.LocalName == "productType")?.Remove();
            };
        }

        /// <summary>
        /// Ссылка на заказчика отчетов
        /// </summary>
        public string Href
        {
            get
            {
                return _reportingPartyReferenceElement.GetAttributeValue("href");
            }
            set
            {
                _reportingPartyReferenceElement.SetAttributeValue("href", value);
            }
        }

        /// <summary>
        /// Типы продуктов
        /// </summary>
        public XrList<string> ProductTypes { get; private set; }
    }
}
