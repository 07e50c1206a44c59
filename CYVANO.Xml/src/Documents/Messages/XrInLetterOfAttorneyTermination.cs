/*
 * Reads and builds a letter of attorney termination message. The id and the termination date sit
 * in the terminationLetterOfAttorney element under the document's first child, and GetPayload
 * writes them back inside that same wrapper. Every constructor runs Initialize before any property
 * is used, since both properties read and write through the two cached element fields. The date
 * may be absent: its getter looks it up again on each read while the field is null, and its setter
 * creates it through rtsrep.
 */
using static CYVANO.Xml.Documents.XrElement;
using System;

namespace CYVANO.Xml.Documents.Messages
{
    public class XrInLetterOfAttorneyTermination : XrIncomingMessage
    {
        private XrElement _letterOfAttorneyIdElement;
        private XrElement _terminationDateElement;

        public XrInLetterOfAttorneyTermination(string xml) : base(xml)
        {
            Initialize();
        }

        public XrInLetterOfAttorneyTermination(byte[] data) : base(data)
        {
            Initialize();
        }

        public XrInLetterOfAttorneyTermination(string messageId, string sentBy, string sendTo, DateTime creationDateTime,
            string correlationId,
            DateTime? terminationDate, string letterOfAttorneyId) : base(messageId, sentBy, sendTo, creationDateTime,
            correlationId)
        {
            // Initialize must run before these setters, because they write into the element fields
            // it fills.
            Initialize();

            // A null termination date leaves the element absent rather than writing an empty date.
            if (terminationDate.HasValue)
            {
                TerminationDate = terminationDate.Value;
            }

            LetterOfAttorneyId = letterOfAttorneyId;
        }

        public XrInLetterOfAttorneyTermination(string messageId, string sentBy, string sendTo, DateTime creationDateTime,
            string correlationId)
            : base(messageId, sentBy, sendTo, creationDateTime, correlationId)
        {
            Initialize();
        }

        private void Initialize()
        {
            var doc = this["/rtsrep:signedDocument/rtsrep:document/*[1]/rtsrep:terminationLetterOfAttorney"];
            // The id is taken through rtsrep with the wrapper, which is null when the document has
            // none, while the date below is a plain lookup that stays null when missing.
            _letterOfAttorneyIdElement = rtsrep(doc, "letterOfAttorneyId", "", false);
            _terminationDateElement = doc?["rtsrep:terminationDate"];
        }

        public override XrMessageType MessageType => XrMessageType.LetterOfAttorneyTermination;

        public string LetterOfAttorneyId
        {
            get { return _letterOfAttorneyIdElement.AsString; }
            set { _letterOfAttorneyIdElement.AsString = value; }
        }

        public DateTime? TerminationDate
        {
            get
            {
                // When it is absent this returns null and the document is searched again on the
                // next read.
                if (_terminationDateElement == null)
                {
                    // This is the same full path Initialize uses, so a date element already in the
                    // document is picked up and cached here.
                    _terminationDateElement = this[
                        "/rtsrep:signedDocument/rtsrep:document/*[1]/rtsrep:terminationLetterOfAttorney/rtsrep:terminationDate"];
                }

                return _terminationDateElement?.AsDate;
            }
            set
            {
                // Assigning null is ignored, so an existing date cannot be removed through this
                // setter.
                if (!value.HasValue) return;

                if (_terminationDateElement == null)
                {
                    var doc = this["/rtsrep:signedDocument/rtsrep:document/*[1]/rtsrep:terminationLetterOfAttorney"];
                    // The wrapper is looked up again and passed to rtsrep with false, as the id is
                    // in Initialize; the result is kept in the field that GetPayload writes.
                    _terminationDateElement = rtsrep(doc, "terminationDate", "", false);
                }

                _terminationDateElement.AsDate = value.Value;
            }
        }

        public override void Accept(IXrMessageProcessor visitor)
        {
            visitor.Handle(this);
        }

        /// <summary>
        /// registeredInformation is not read, so both forms are identical. A null element is
        /// skipped by XElement, so a message with no date gets no terminationDate child.
        /// </summary>
        protected override System.Xml.Linq.XElement GetPayload(bool registeredInformation)
        {
            // Same root name as the registration message; IsCorrection is always written false,
            // and no parties are written.
            return new System.Xml.Linq.XElement(XmlToolkit.rtsrep + "letterOfAttorneyRegistration",
                WriteFpmlVersionAttribute(),
                WriteHeader(),
                WriteIsCorrection(false),
                WriteCorrelations(),
                rtsrep("terminationLetterOfAttorney",
                    _letterOfAttorneyIdElement?.XElement,
                    _terminationDateElement?.XElement
                )
            );
        }
    }
}
