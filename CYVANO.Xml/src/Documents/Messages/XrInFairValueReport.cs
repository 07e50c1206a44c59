/*
 * Wraps a fair value report message. Its elements are found lazily through XPath and cached in
 * fields, and the setters create any element that is missing. The fairValueReport subtree is
 * written out whole, wrapped in either a registration element or a registered element. The
 * onBehalfOf party reference and the isCorrection flag are looked up anywhere in the document and
 * are written separately from the report.
 */
using static CYVANO.Xml.Documents.XrElement;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace CYVANO.Xml.Documents.Messages
{
    public class XrInFairValueReport : XrIncomingMessage
    {
        private XrElement _fairValueReportElement;
        private XrElement _fairValueReportIdElement;
        private XrElement _tradeIdElement;
        private XrElement _onBehalfOfElement;
        private XrElement _isCorrectionElement;

        public XrInFairValueReport(string xml) : base(xml)
        {
            Initialize();
        }

        public XrInFairValueReport(byte[] data) : base(data)
        {
            Initialize();
        }

        public XrInFairValueReport(string messageId, string sentBy, string sendTo, DateTime creationDateTime, string correlationId)
            : base(messageId, sentBy, sendTo, creationDateTime, correlationId)
        {
            Initialize();
        }

        /// <summary>
        /// Reading the properties forces the lazy lookups to run and cache their elements at
        /// construction. GetIsCorrectionElement(true) also creates an isCorrection element when the
        /// document has none.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedVariable")]
        private void Initialize()
        {
            var report = FairValueReport;
            var onBehalf = OnBehalfOf;
            var isCorrection = GetIsCorrectionElement(true);
        }

        public override XrMessageType MessageType => XrMessageType.FairValueReport;

        public override void Accept(IXrMessageProcessor visitor) => visitor.Handle(this);

        public XrElement FairValueReport
        {
            // The first read caches either the document's fairValueReport element or a newly built
            // empty one. Later reads return that same instance until the setter replaces it.
            get { return _fairValueReportElement ?? (_fairValueReportElement = this["//rtsrep:fairValueReport"] ?? rtsrep("fairValueReport")); }
            set { _fairValueReportElement = value; }
        }

        public string FairValueReportId
        {
            get { return GetFairValueReportIdElement()?.AsString; }
            set { GetFairValueReportIdElement(true).AsString = value; }
        }

        /// <summary>
        /// The search looks only inside FairValueReport. With create set, a missing id is inserted
        /// as the report's first child. If nothing is found and create is false, the field stays
        /// null and the next call searches again.
        /// </summary>
        private XrElement GetFairValueReportIdElement(bool create = false)
        {
            if (_fairValueReportIdElement == null && FairValueReport != null)
            {
                _fairValueReportIdElement = FairValueReport["rtsrep:fairValueReportId"];
                if (_fairValueReportIdElement == null & create)
                {
                    _fairValueReportIdElement = rtsrep("fairValueReportId");
                    FairValueReport.AddChildFirst(_fairValueReportIdElement);
                }
            }

            return _fairValueReportIdElement;
        }

        public string TradeId
        {
            get { return GetTradeIdElement()?.AsString; }
            set { GetTradeIdElement(true).AsString = value; }
        }

        /// <summary>
        /// A created tradeId is placed after fairValueReportId, which keeps the order id then trade
        /// id.
        /// </summary>
        private XrElement GetTradeIdElement(bool create = false)
        {
            if (_tradeIdElement == null && FairValueReport != null)
            {
                _tradeIdElement = FairValueReport["rtsrep:tradeId"];
                if (_tradeIdElement == null & create)
                {
                    _tradeIdElement = rtsrep("tradeId");
                    FairValueReport.AddChildAfter(_tradeIdElement, "rtsrep:fairValueReportId");
                }
            }

            return _tradeIdElement;
        }

        public string OnBehalfOf
        {
            // The party is read from the href attribute of the partyReference, not from element
            // text.
            get { return GetOnBehalfOfElement()?.GetAttributeValue("href"); }
            set { GetOnBehalfOfElement(true).SetAttributeValue("href", value); }
        }

        /// <summary>
        /// A created partyReference is not attached to the document. It appears in output only
        /// because both payload methods wrap _onBehalfOfElement in a new onBehalfOf element.
        /// </summary>
        private XrElement GetOnBehalfOfElement(bool create = false)
        {
            if (_onBehalfOfElement == null)
            {
                _onBehalfOfElement = this["//fpml:onBehalfOf/fpml:partyReference"];
                if (_onBehalfOfElement == null & create)
                {
                    _onBehalfOfElement = fpml("partyReference");
                }
            }

            return _onBehalfOfElement;
        }

        public bool IsCorrection
        {
            get { return GetIsCorrectionElement()?.AsBool ?? false; }
            set { GetIsCorrectionElement(true).AsBool = value; }
        }

        private XrElement GetIsCorrectionElement(bool create = false)
        {
            if (_isCorrectionElement == null)
            {
                // Searches the whole document and takes the first fpml:isCorrection it finds.
                _isCorrectionElement = this["//fpml:isCorrection"];
                if (_isCorrectionElement == null & create)
                {
                    _isCorrectionElement = fpml("isCorrection");
                }
            }

            return _isCorrectionElement;
        }

        protected override XElement GetPayload(bool registeredInformation)
        {
            if (registeredInformation)
            {
                return GetPayloadForRegistry();
            }

            return GetPayloadForMessage();
        }

        private XElement GetPayloadForMessage()
        {
            // The onBehalfOf wrapper is always written, and it stays empty when no partyReference
            // was found or set. isCorrection is rewritten from the IsCorrection value rather than
            // copied as an element.
            return new XElement(XmlToolkit.rtsrep + "fairValueReportRegistration",
                WriteFpmlVersionAttribute(),
                WriteHeader(),
                WriteIsCorrection(IsCorrection),
                WriteCorrelations(),
                fpml("onBehalfOf",
                    _onBehalfOfElement?.XElement),
                FairValueReport?.XElement,
                WriteParties()
            );
        }

        private XElement GetPayloadForRegistry()
        {
            return new XElement(XmlToolkit.rtsrep + "registeredFairValueReport",
                WriteHeaderForRegistry(),
                fpml("onBehalfOf",
                    _onBehalfOfElement?.XElement),
                FairValueReport?.XElement,
                WriteParties()
            );
        }

        /// <summary>
        /// XOR of the three string hashes, with null counting as 0. Equal values cancel out: if
        /// FairValueReportId equals TradeId and OnBehalfOf is null, the hash is 0.
        /// </summary>
        public override int GetHashCode()
        {
            return (FairValueReportId?.GetHashCode() ?? 0)
                   ^ (TradeId?.GetHashCode() ?? 0)
                   ^ (OnBehalfOf?.GetHashCode() ?? 0);
        }
    }
}
