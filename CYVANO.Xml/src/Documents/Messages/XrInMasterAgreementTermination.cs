/*
 * Wraps the incoming master agreement termination message. Initialize locates the
 * terminationMasterAgreement block and caches its masterAgreementId, terminationDate and reason
 * elements along with isCorrection. The properties read and write those cached elements, and
 * GetPayload writes them back under masterAgreementRegistration. CompareTo relies on the base
 * comparison of the termination block and, on a match, returns a copy of this message with the
 * optionally reconciled differences removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CYVANO.Xml.Matching;
namespace CYVANO.Xml.Documents.Messages
{
    /// <summary>
    /// Представляет входящее сообщение для регистрации расторжения генерального соглашения
    /// </summary>
    public class XrInMasterAgreementTermination : XrIncomingMessage
    {
        private XrElement _terminationMasterAgreement;
        private XrElement _masterAgreementIdElement;
        private XrElement _reasonElement;
        private XrElement _isCorrectionElement;
        private XrElement _terminationDateElement;
        private List<XrElement> _reconcilingRoots;
        /// <summary>
        /// Every constructor ends with Initialize, which needs the document the base constructor
        /// has parsed or built.
        /// </summary>
        public XrInMasterAgreementTermination(string xml)
            : base(xml)
        {
            Initialize();
        }

        public XrInMasterAgreementTermination(byte[] data)
            : base(data)
        {
            Initialize();
        }

        public XrInMasterAgreementTermination(string messageId, string sentBy, string sendTo, DateTime creationDateTime, string correlationId)
            : base(messageId, sentBy, sendTo, creationDateTime, correlationId)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Falls back to a detached isCorrection element holding false, so IsCorrection can
            // always be read.
            _isCorrectionElement
                = this["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:isCorrection"]
                  ?? XrElement.fpml("isCorrection", false);
            var terminationMasterAgreement = this.TerminationMasterAgreement;
            // The three field elements are taken relative to the termination block found above.
            this._masterAgreementIdElement = XrElement.rtsrep(terminationMasterAgreement, "masterAgreementId");
            this._terminationDateElement = XrElement.rtsrep(terminationMasterAgreement, "terminationDate");
            this._reasonElement = XrElement.rtsrep(terminationMasterAgreement, "reason");
            // When the block is missing, _reconcilingRoots stays null rather than empty.
            if (terminationMasterAgreement != null)
                _reconcilingRoots = new List<XrElement>{terminationMasterAgreement};
        }

        private XrElement TerminationMasterAgreement
        {
            get
            {
                // Cached after the first successful search; the path accepts any first child of
                // the document as the message root.
                if (_terminationMasterAgreement == null)
                {
                    _terminationMasterAgreement = this["/rtsrep:signedDocument/rtsrep:document/*[1]/"
                                                       + "rtsrep:terminationMasterAgreement"];
                }
                return _terminationMasterAgreement;
            }
        }

        /// <summary>
        /// Тип сообщения
        /// </summary>
        public override XrMessageType MessageType
        {
            get
            {
                return XrMessageType.MasterAgreementTermination;
            }
        }

        /// <summary>
        /// Идентификатор генерального соглашения
        /// </summary>
        public string MasterAgreementId
        {
            get
            {
                return _masterAgreementIdElement.AsString;
            }
            set
            {
                _masterAgreementIdElement.AsString = value;
            }
        }

        /// <summary>
        /// Причина расторжения
        /// </summary>
        public string Reason
        {
            get
            {
                return _reasonElement.AsString;
            }
            set
            {
                _reasonElement.AsString = value;
            }
        }

        /// <summary>
        /// Признак того, что это корректировка регистрации расторжения
        /// </summary>
        public bool IsCorrection
        {
            get
            {
                return _isCorrectionElement.AsBool;
            }
            set
            {
                _isCorrectionElement.AsBool = value;
            }
        }

        /// <summary>
        /// Дата расторжения
        /// </summary>
        public DateTime TerminationDate
        {
            get
            {
                return _terminationDateElement.AsDate;
            }
            set
            {
                _terminationDateElement.AsDate = value;
            }
        }

        protected override List<XrElement> ReconcilingRoots
        {
            get
            {
                return _reconcilingRoots;
            }
        }

        /// <summary>
        /// Исключительно для паттерна Visitor
        /// </summary>
        /// <param name="visitor"></param>
        public override void Accept(IXrMessageProcessor visitor)
        {
            visitor.Handle(this);
        }

        /// <summary>
        /// Заполняет часть XDoc
        /// </summary>
        /// <returns></returns>
        protected override XElement GetPayload(bool registeredInformation)
        {
            // registeredInformation is ignored, so there is only one output form. terminationDate
            // is written only when it holds a value, while the id and reason are always written.
            return new XElement(XmlToolkit.rtsrep + "masterAgreementRegistration",
                WriteFpmlVersionAttribute(),

                WriteHeader(),
                WriteIsCorrection(IsCorrection),
                WriteCorrelations(),
                XrElement.rtsrep(
                    "terminationMasterAgreement",
                    this._masterAgreementIdElement.XElement,
                    this._terminationDateElement.HasValue ? this._terminationDateElement.XElement : null,
                    this._reasonElement.XElement),
                WriteParties()
                );
        }

        /// <summary>
        /// Unlike the registration message, no party blocks are rebuilt: the merged result is this
        /// message's XML minus the elements that differ only in optionally reconciled fields.
        /// </summary>
        public override XrMessageMatchingResult CompareTo(XrIncomingMessage otherMessage, IXrProcessingContext context)
        {
            if (this.GetType() != otherMessage.GetType())
                throw new ArgumentException(
                    string.Format("Unable to compare message of type {0} with message of type {1}", GetType(),
                                  otherMessage.GetType()), "otherMessage");
            var other = (XrInMasterAgreementTermination) otherMessage;
            var result = base.CompareTo(other, context);
            // An unmatched result is returned as it is, with MergedXml not set.
            if (!result.Matched)
                return result;
            var mergedXml = new XrInMasterAgreementTermination(this.ToXml());
            {
                if (result.OptionallyReconciliationElementsDifferences.Count > 0)
                {
                    var xpaths = result.OptionallyReconciliationElementsDifferences.Select(i => i.XPath).ToList();
                    foreach (var xpath in xpaths)
                    {
                        mergedXml[xpath]?.XElement.Remove();
                    }
                }
                // Parsed again so that the merged instance's cached elements point into the pruned
                // tree.
                mergedXml = new XrInMasterAgreementTermination(mergedXml.XDoc.ToString());
            }
            result.MergedXml = mergedXml;
            return result;
        }
    }
}
