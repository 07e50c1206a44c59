/*
 * Wraps a margin amount report message. The marginAmountReport element is found anywhere in the
 * document or created empty, and its id, owner and collateral children are looked up on first use
 * and cached in fields. Each helper searches only while its field is null, and when asked to
 * create it inserts the new child at a fixed place, so the order stays id, owner, collateral.
 * Getters pass create false and return null for a missing child, while setters pass true and add
 * it. GetPayload then wraps the same report element, with these edits, in a registration or
 * registry root.
 */
using static CYVANO.Xml.Documents.XrElement;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace CYVANO.Xml.Documents.Messages
{
    public class XrInMarginAmountReport : XrIncomingMessage
    {
        private XrElement _marginAmountReportElement;
        private XrElement _isCorrectionElement;
        private XrElement _portfolioOwnerElement;
        private XrElement _marginAmountReportIdElement;
        private XrElement _collateralPortfolioElement;

        public XrInMarginAmountReport(string xml) : base(xml)
        {
            Initialize();
        }

        public XrInMarginAmountReport(byte[] data) : base(data)
        {
            Initialize();
        }

        public XrInMarginAmountReport(string messageId, string sentBy, string sendTo, DateTime creationDateTime, string correlationId)
            : base(messageId, sentBy, sendTo, creationDateTime, correlationId)
        {
            Initialize();
        }

        [SuppressMessage("ReSharper", "UnusedVariable")]
        private void Initialize()
        {
            // Makes sure the report and the isCorrection elements exist before any setter runs.
            var report = MarginAmountReport;
            var isCorrection = GetIsCorrectionElement(true);
        }

        public override XrMessageType MessageType => XrMessageType.MarginAmountReport;

        public XrElement MarginAmountReport
        {
            // The // search takes the first marginAmountReport anywhere in the document. When
            // there is none, a new empty element is cached, and GetPayload writes that element.
            get { return _marginAmountReportElement ?? (_marginAmountReportElement = this["//rtsrep:marginAmountReport"] ?? rtsrep("marginAmountReport")); }
            set { _marginAmountReportElement = value; }
        }

        public bool IsCorrection
        {
            // After Initialize the element always exists, so the false fallback is reached only if
            // the field is cleared.
            get { return GetIsCorrectionElement()?.AsBool ?? false; }
            set { GetIsCorrectionElement(true).AsBool = value; }
        }

        private XrElement GetIsCorrectionElement(bool create = false)
        {
            if (_isCorrectionElement == null)
            {
                // The // path finds the first isCorrection anywhere, not only in the report; a new
                // one stays detached, and the output takes the flag through WriteIsCorrection.
                _isCorrectionElement = this["//fpml:isCorrection"];
                if (_isCorrectionElement == null & create)
                {
                    _isCorrectionElement = fpml("isCorrection");
                }
            }

            return _isCorrectionElement;
        }

        public string PortfolioOwner
        {
            get { return GetPortfolioOwnerElement()?.GetAttributeValue("href"); }
            set { GetPortfolioOwnerElement(true).SetAttributeValue("href", value); }
        }

        private XrElement GetPortfolioOwnerElement(bool create = false)
        {
            if (_portfolioOwnerElement == null)
            {
                // Unlike the other lookups there is no null check on the report, since its getter
                // never returns null.
                _portfolioOwnerElement = MarginAmountReport["rtsrep:portfolioOwnerReference"];
                // Both sides are plain bools, so & gives the same result as &&; an element is
                // created only when a setter asks.
                if (_portfolioOwnerElement == null & create)
                {
                    _portfolioOwnerElement = rtsrep("portfolioOwnerReference");
                    // The owner goes right after the report id, and the collateral portfolio
                    // after the owner.
                    MarginAmountReport.AddChildAfter(_portfolioOwnerElement, "rtsrep:marginAmountReportId");
                }
            }

            return _portfolioOwnerElement;
        }

        public string MarginAmountReportId
        {
            get { return GetMarginAmountReportIdElement()?.AsString; }
            set { GetMarginAmountReportIdElement(true).AsString = value; }
        }

        private XrElement GetMarginAmountReportIdElement(bool create = false)
        {
            if (_marginAmountReportIdElement == null && MarginAmountReport != null)
            {
                _marginAmountReportIdElement = MarginAmountReport["rtsrep:marginAmountReportId"];
                if (_marginAmountReportIdElement == null & create)
                {
                    _marginAmountReportIdElement = rtsrep("marginAmountReportId");
                    // Putting the id first lets the owner, which is anchored on the id, and the
                    // collateral, which is anchored on the owner, follow in schema order.
                    MarginAmountReport.AddChildFirst(_marginAmountReportIdElement);
                }
            }

            return _marginAmountReportIdElement;
        }

        public string CollateralPortfolio
        {
            get { return GetCollateralPortfolioElement()?.AsString; }
            set { GetCollateralPortfolioElement(true).AsString = value; }
        }

        private XrElement GetCollateralPortfolioElement(bool create = false)
        {
            if (_collateralPortfolioElement == null && MarginAmountReport != null)
            {
                _collateralPortfolioElement = MarginAmountReport["rtsrep:collateralPortfolio"];
                if (_collateralPortfolioElement == null & create)
                {
                    _collateralPortfolioElement = rtsrep("collateralPortfolio");
                    // Setting the id, then PortfolioOwner, then CollateralPortfolio gives the
                    // order id, owner, collateral.
                    MarginAmountReport.AddChildAfter(_collateralPortfolioElement, "rtsrep:portfolioOwnerReference");
                }
            }

            return _collateralPortfolioElement;
        }

        public override void Accept(IXrMessageProcessor visitor)
        {
            visitor.Handle(this);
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
            // The flag comes from the IsCorrection property, so a value set on the detached
            // element still reaches the output.
            return new XElement(XmlToolkit.rtsrep + "marginAmountReportRegistration",
                WriteFpmlVersionAttribute(),
                WriteHeader(),
                WriteIsCorrection(IsCorrection),
                WriteCorrelations(),
                MarginAmountReport?.XElement,
                WriteParties()
            );
        }

        private XElement GetPayloadForRegistry()
        {
            // The registry form writes only the registry header: no fpml version attribute,
            // isCorrection or correlations.
            return new XElement(XmlToolkit.rtsrep + "registeredMarginAmountReport",
                WriteHeaderForRegistry(),
                MarginAmountReport?.XElement,
                WriteParties()
            );
        }

        /// <summary>
        /// The getters called here pass create false, so hashing never adds elements to the report.
        /// </summary>
        public override int GetHashCode()
        {
            // Same XOR pattern as the fair value report: a missing field adds 0, and equal strings
            // in two fields cancel each other.
            return (PortfolioOwner?.GetHashCode() ?? 0)
                ^ (CollateralPortfolio?.GetHashCode() ?? 0)
                ^ (MarginAmountReportId?.GetHashCode() ?? 0);
        }
    }
}
