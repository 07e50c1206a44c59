/*
 * Wraps one masterAgreementParty element. It exposes the party reference href and the optional
 * masterAgreementId for that side, and keeps a ReportingParties list whose Added and Removed
 * events keep the element's reportingParty children in step.
 */
using System.Collections.Generic;
namespace CYVANO.Xml.Documents.Messages
{
    public class XrMasterAgreementParty : XrElement
    {
        /// <summary>
        /// Идентификатор генерального соглашения в учетной системе сообщителя
        /// </summary>
        private XrElement _masterAgreementIdElement;
        /// <summary>
        /// Ссылка на сторону
        /// </summary>
        private XrElement _masterAgreementPartyReferenceElement;
        /// <summary>
        /// A null element is replaced by a new, empty masterAgreementParty element.
        /// </summary>
        public XrMasterAgreementParty(XrElement element)
            : base(element ?? XrElement.rtsrep("masterAgreementParty"))
        {
            Initialize();
        }

        public XrMasterAgreementParty(string href, string masterAgreementId = "")
            : base(XrElement.rtsrep("masterAgreementParty"))
        {
            // The default empty id still makes the setter create a masterAgreementId element, so
            // an instance built this way always writes one.
            Initialize();
            Href = href;
            MasterAgreementId = masterAgreementId;
        }

        private void Initialize()
        {
            _masterAgreementPartyReferenceElement = XrElement.rtsrep(this, "masterAgreementPartyReference");
            _masterAgreementIdElement = this["rtsrep:masterAgreementId"];
            ReportingParties = new XrList<XrReportingParty>();
            // Existing reportingParty children are loaded before the event handlers are attached,
            // so these first Adds do not append the same children again.
            foreach (var element in SelectElements("rtsrep:reportingParty"))
            {
                ReportingParties.Add(new XrReportingParty(element));
            }
            ReportingParties.Added += item =>
                {
                    this.AddChildLast(item);
                };
            ReportingParties.Removed += item =>
                {
                    item.XElement.Remove();
                };
        }

        public string MasterAgreementId
        {
            get
            {
                return _masterAgreementIdElement?.AsString;
            }
            set
            {
                // A missing id element is created and placed after masterAgreementPartyReference;
                // null is stored as an empty string.
                if (_masterAgreementIdElement == null)
                {
                    _masterAgreementIdElement = XrElement.rtsrep("masterAgreementId");
                    AddChildAfter(_masterAgreementIdElement, "rtsrep:masterAgreementPartyReference");
                }
                _masterAgreementIdElement.AsString = value ?? "";
            }
        }

        public string Href
        {
            get
            {
                return _masterAgreementPartyReferenceElement.GetAttributeValue("href");
            }
            set
            {
                _masterAgreementPartyReferenceElement.SetAttributeValue("href", value);
            }
        }

        /// <summary>
        /// Заказчики отчетов
        /// </summary>
        public XrList<XrReportingParty> ReportingParties { get; set; }
    }
}
