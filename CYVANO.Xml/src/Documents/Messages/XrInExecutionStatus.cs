/*
 * Wraps an execution status report message and exposes four of its values (report id, trade id,
 * status, status date) as read/write properties. Initialize finds those elements under either the
 * registration or the registered form of the report and caches them. The cached elements then
 * serve three purposes: the base class reconciles them through ReconcilingRoots, CompareTo matches
 * them against another message, and GetPayload writes them back in the message or the registry
 * form. Each constructor calls Initialize after the base class has loaded or built the document.
 */
using static CYVANO.Xml.Documents.XrElement;
using CYVANO.Xml.Matching;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace CYVANO.Xml.Documents.Messages
{
    public class XrInExecutionStatus : XrIncomingMessage
    {
        /// <summary>
        /// Holds only the cached elements that were found in the source document. The base class
        /// reads this list through ReconcilingRoots.
        /// </summary>
        private List<XrElement> _reconcilingRoots;

        private XrElement _executionStatusReportIdElement;
        private XrElement _tradeIdElement;
        private XrElement _statusDateElement;
        private XrElement _statusElement;

        public XrInExecutionStatus(string xml) : base(xml)
        {
            Initialize();
        }

        public XrInExecutionStatus(byte[] data) : base(data)
        {
            Initialize();
        }

        public XrInExecutionStatus(string messageId, string sentBy, string sendTo, DateTime creationDateTime, string correlationId)
            : base(messageId, sentBy, sendTo, creationDateTime, correlationId)
        {
            Initialize();
        }

        private void Initialize()
        {
            var isCorrectionElement = this["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:isCorrection"];
            if (isCorrectionElement != null)
            {
                IsCorrection = isCorrectionElement.AsBool;
            }

            _reconcilingRoots = new List<XrElement>();

            // All four lookups share one parent name. If an executionStatusReportRegistration
            // element exists anywhere in the document, it is used. Otherwise the lookups go
            // through registeredExecutionStatusReport, which is the element name the registry
            // payload writes.
            var registrationPath = this["//rtsrep:executionStatusReportRegistration"] != null ? "executionStatusReportRegistration" : "registeredExecutionStatusReport";
            _executionStatusReportIdElement = this[$"//rtsrep:{registrationPath}/rtsrep:executionStatusReportId"];
            _tradeIdElement = this[$"//rtsrep:{registrationPath}/rtsrep:tradeId"];
            _statusElement = this[$"//rtsrep:{registrationPath}/rtsrep:tradeObligationStatus"];
            _statusDateElement = this[$"//rtsrep:{registrationPath}/rtsrep:statusDate"];

            // An element missing from the source is left out of reconciliation, so a document with
            // no tradeId yields a list of three. Elements created later by the setters are never
            // added here.
            if (_executionStatusReportIdElement != null) _reconcilingRoots.Add(_executionStatusReportIdElement);
            if (_tradeIdElement != null) _reconcilingRoots.Add(_tradeIdElement);
            if (_statusElement != null) _reconcilingRoots.Add(_statusElement);
            if (_statusDateElement != null) _reconcilingRoots.Add(_statusDateElement);
        }

        protected sealed override List<XrElement> ReconcilingRoots => _reconcilingRoots;

        public override XrMessageType MessageType => XrMessageType.ExecutionReport;

        public bool IsCorrection { get; set; }

        public string ExecutionStatusReportId
        {
            get { return _executionStatusReportIdElement?.AsString; }
            // When no element exists yet, the setter builds one, then calls Rebuild and then
            // BuildXDoc before returning. When the element exists, only its text is overwritten.
            set
            {
                if (_executionStatusReportIdElement == null)
                {
                    _executionStatusReportIdElement = rtsrep("executionStatusReportId", value);
                    Rebuild();
                    BuildXDoc();
                }
                else
                {
                    _executionStatusReportIdElement.AsString = value;
                }
            }
        }

        public string TradeId
        {
            get { return _tradeIdElement?.AsString; }
            set
            {
                // A newly created element is held only in the field. It reaches the output because
                // both payload methods write _tradeIdElement.
                if (_tradeIdElement == null)
                {
                    _tradeIdElement = rtsrep("tradeId", value);
                }
                else
                {
                    _tradeIdElement.AsString = value;
                }
            }
        }

        public DateTime StatusDate
        {
            // A missing element reads as DateTime.MinValue rather than null.
            get { return _statusDateElement?.AsDateTime ?? DateTime.MinValue; }
            set
            {
                if (_statusDateElement == null)
                {
                    // A new element gets only the invariant yyyy-MM-dd date text, so any time part
                    // of the value is dropped.
                    _statusDateElement = rtsrep("statusDate", value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                }
                else
                {
                    _statusDateElement.AsDate = value;
                }
            }
        }

        public string Status
        {
            get { return _statusElement?.AsString; }
            set
            {
                if (_statusElement == null)
                {
                    _statusElement = rtsrep("tradeObligationStatus", value);
                }
                else
                {
                    _statusElement.AsString = value;
                }
            }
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

        /// <summary>
        /// Both messages must be the exact same runtime type, or an ArgumentException is thrown.
        /// The base comparison runs first, and trade id, status and status date are each added as
        /// mandatory differences when unequal. The report id is not compared here.
        /// </summary>
        public override XrMessageMatchingResult CompareTo(XrIncomingMessage otherMessage, IXrProcessingContext context)
        {
            if (GetType() != otherMessage.GetType())
            {
                throw new ArgumentException($"Unable to compare message of type {GetType()} with message of type {otherMessage.GetType()}");
            }

            var other = (XrInExecutionStatus)otherMessage;
            var matchResult = base.CompareTo(other, context);

            var tradeIdRes = new XrXpathComparisonResult("/rtsrep:signedDocument/rtsrep:document/rtsrep:executionStatusReportRegistration/rtsrep:tradeId", ReconciliationType.Mandatory, TradeId, other.TradeId);
            if (TradeId != other.TradeId)
            {
                matchResult.AddMandatoryElementsDifference(tradeIdRes);
            }

            var statusRes = new XrXpathComparisonResult("/rtsrep:signedDocument/rtsrep:document/rtsrep:executionStatusReportRegistration/rtsrep:tradeObligationStatus", ReconciliationType.Mandatory, Status, other.Status);
            if (Status != other.Status)
            {
                matchResult.AddMandatoryElementsDifference(statusRes);
            }

            var statusDateRes = new XrXpathComparisonResult("/rtsrep:signedDocument/rtsrep:document/rtsrep:executionStatusReportRegistration/rtsrep:statusDate", ReconciliationType.Mandatory, StatusDate.ToString("yyyy-MM-dd"), other.StatusDate.ToString("yyyy-MM-dd"));
            // The check compares the full DateTime values, while the comparison result records
            // only their yyyy-MM-dd strings.
            if (StatusDate != other.StatusDate)
            {
                matchResult.AddMandatoryElementsDifference(statusDateRes);
            }

            if (!matchResult.Matched)
            {
                return matchResult;
            }

            // Only on a match is MergedXml set. It is a new instance parsed from this message's
            // own XML, so the merged result carries this side's content.
            matchResult.MergedXml = new XrInExecutionStatus(ToXml());
            return matchResult;
        }

        private XElement GetPayloadForMessage()
        {
            // LINQ to XML skips null content, so any field whose element is absent is simply
            // omitted. The order of children is id, trade id, status date, status.
            return new XElement(XmlToolkit.rtsrep + "executionStatusReportRegistration",
                WriteFpmlVersionAttribute(),
                WriteHeader(),
                WriteIsCorrection(IsCorrection),
                WriteCorrelations(),
                _executionStatusReportIdElement?.XElement,
                _tradeIdElement?.XElement,
                _statusDateElement?.XElement,
                _statusElement?.XElement,
                WriteParties()
            );
        }

        /// <summary>
        /// Unlike the message form, the registry form has no FpML version attribute, no
        /// isCorrection and no correlations, and it uses the registry header.
        /// </summary>
        private XElement GetPayloadForRegistry()
        {
            return new XElement(XmlToolkit.rtsrep + "registeredExecutionStatusReport",
                WriteHeaderForRegistry(),
                _executionStatusReportIdElement?.XElement,
                _tradeIdElement?.XElement,
                _statusDateElement?.XElement,
                _statusElement?.XElement,
                WriteParties()
            );
        }
    }
}
