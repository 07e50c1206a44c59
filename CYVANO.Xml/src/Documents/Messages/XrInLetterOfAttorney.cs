/*
 * Wraps a letter of attorney registration message, mapping its id, dates, isAll flag and two party
 * references onto properties. Initialize resolves each value's element under
 * registrationLetterOfAttorney and its nested letterOfAttorney element, and the getters and
 * setters read and write through those elements. GetPayload rebuilds the same nesting from the
 * cached elements. The full constructor calls Initialize before its setters so that the element
 * fields exist when it assigns values.
 */
using static CYVANO.Xml.Documents.XrElement;
using System;
using System.Collections.Generic;

namespace CYVANO.Xml.Documents.Messages
{
    public class XrInLetterOfAttorney : XrIncomingMessage
    {
        private XrElement _letterOfAttorneyIdElement;
        private XrElement _registrationDateElement;
        private XrElement _startDateElement;
        private XrElement _endDateElement;
        private XrElement _isAllElement;
        private XrElement _grantorElement;
        private XrElement _principalReportingAgentElement;
        private readonly List<XrElement> _reconcilingRoots = new List<XrElement>();

        public XrInLetterOfAttorney(string xml) : base(xml)
        {
            Initialize();
        }

        public XrInLetterOfAttorney(byte[] data) : base(data)
        {
            Initialize();
        }

        /// <summary>
        /// Initialize must run first, because every setter except IsCorrection writes into an
        /// element field that Initialize assigns.
        /// </summary>
        public XrInLetterOfAttorney(string messageId, string sentBy, string sendTo, DateTime creationDateTime,
            string correlationId,
            bool isCorrection, string letterOfAttorneyId, DateTime registrationDate, DateTime startDate,
            DateTime endDate, bool isAll, string grantor,
            string principal) : base(messageId, sentBy, sendTo, creationDateTime, correlationId)
        {
            Initialize();
            IsCorrection = isCorrection;
            RegistrationDate = registrationDate;
            StartDate = startDate;
            EndDate = endDate;
            IsAll = isAll;
            Grantor = grantor;
            PrincipalReportingAgent = principal;
            LetterOfAttorneyId = letterOfAttorneyId;
        }

        public XrInLetterOfAttorney(string messageId, string sentBy, string sendTo, DateTime creationDateTime,
            string correlationId)
            : base(messageId, sentBy, sendTo, creationDateTime, correlationId)
        {
            Initialize();
        }

        private void Initialize()
        {
            // IsCorrection is a plain auto property. It takes the document's value only when an
            // isCorrection element sits under the document's first child, and otherwise keeps its
            // current value, false unless already set.
            var isCorrectionElement = this["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:isCorrection"];
            if (isCorrectionElement != null)
            {
                IsCorrection = isCorrectionElement.AsBool;
            }

            var reg = this["/rtsrep:signedDocument/rtsrep:document/*[1]/rtsrep:registrationLetterOfAttorney"];

            // lofa is null when the registration element is missing.
            var lofa = reg?["rtsrep:letterOfAttorney"];

            // Registration-level fields are resolved from reg, and the letterOfAttorney fields
            // from lofa, by the same helper. Each call passes the parent, the child name and an
            // empty string, with true for the two registration children and false for the five
            // nested ones.
            _registrationDateElement = rtsrep(reg, "registrationDate", "", true);
            _letterOfAttorneyIdElement = rtsrep(reg, "letterOfAttorneyId", "", true);

            _startDateElement = rtsrep(lofa, "startDate", "", false);
            _endDateElement = rtsrep(lofa, "endDate", "", false);
            _isAllElement = rtsrep(lofa, "isAll", "", false);
            _grantorElement = rtsrep(lofa, "grantorReference", "", false);
            _principalReportingAgentElement = rtsrep(lofa, "principalReportingAgentReference", "", false);

            // The whole registrationLetterOfAttorney element is the single reconciling root,
            // rather than individual fields.
            if (reg != null) _reconcilingRoots.Add(reg);
        }

        public override XrMessageType MessageType => XrMessageType.LetterOfAttorney;

        public string LetterOfAttorneyId
        {
            get { return _letterOfAttorneyIdElement.AsString; }
            set { _letterOfAttorneyIdElement.AsString = value; }
        }

        public bool IsCorrection { get; set; }

        public DateTime RegistrationDate
        {
            get { return _registrationDateElement.AsDate; }
            set { _registrationDateElement.AsDate = value; }
        }

        public DateTime StartDate
        {
            get { return _startDateElement.AsDate; }
            set { _startDateElement.AsDate = value; }
        }

        public DateTime EndDate
        {
            get { return _endDateElement.AsDate; }
            set { _endDateElement.AsDate = value; }
        }

        public bool IsAll
        {
            get { return _isAllElement.AsBool; }
            set { _isAllElement.AsBool = value; }
        }

        /// <summary>
        /// Grantor and PrincipalReportingAgent are kept in the href attribute of their reference
        /// elements.
        /// </summary>
        public string Grantor
        {
            get { return _grantorElement.GetAttributeValue("href"); }
            set { _grantorElement.SetAttributeValue("href", value); }
        }

        public string PrincipalReportingAgent
        {
            get { return _principalReportingAgentElement.GetAttributeValue("href"); }
            set { _principalReportingAgentElement.SetAttributeValue("href", value); }
        }

        protected override List<XrElement> ReconcilingRoots => _reconcilingRoots;

        public override void Accept(IXrMessageProcessor visitor)
        {
            visitor.Handle(this);
        }

        /// <summary>
        /// registeredInformation is ignored, so both calls produce the letterOfAttorneyRegistration
        /// form. Children are written in a fixed order: id and registration date, then start date,
        /// end date, isAll, grantor and principal inside letterOfAttorney.
        /// </summary>
        protected override System.Xml.Linq.XElement GetPayload(bool registeredInformation)
        {
            return new System.Xml.Linq.XElement(XmlToolkit.rtsrep + "letterOfAttorneyRegistration",
                WriteFpmlVersionAttribute(),
                WriteHeader(),
                WriteIsCorrection(IsCorrection),
                WriteCorrelations(),
                rtsrep("registrationLetterOfAttorney",
                    _letterOfAttorneyIdElement.XElement,
                    _registrationDateElement.XElement,
                    rtsrep("letterOfAttorney",
                        _startDateElement.XElement,
                        _endDateElement.XElement,
                        _isAllElement.XElement,
                        _grantorElement.XElement,
                        _principalReportingAgentElement.XElement
                    )
                ),
                WriteParties()
            );
        }
    }
}
