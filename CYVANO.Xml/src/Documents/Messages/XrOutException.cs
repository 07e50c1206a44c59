/*
 * Outgoing exception message that carries a reason code and a text description. Initialize binds
 * two element wrappers under the reason element, and the Reason and ErrorMessage properties read
 * and write through them. Initialize must therefore run before either property is used. GetPayload
 * places both inside an fpml exception payload, after the version attribute, header and
 * correlations.
 */
using System;
using System.Diagnostics;
using System.Xml.Linq;

namespace CYVANO.Xml.Documents.Messages
{
    /// <summary>
    /// The debugger shows the reason as its number, followed by the message.
    /// </summary>
    [DebuggerDisplay("XrOutException #{((int)Reason)} {ErrorMessage}")]
    public class XrOutException : XrOutgoingMessage
    {
        private XrElement _reasonElement;
        private XrElement _errorMessageElement;

        public XrOutException(string xml): base(xml)
        {
            Initialize();
        }

        public XrOutException(byte[] data): base(data)
        {
            Initialize();
        }

        /// <summary>
        /// Initialize comes before the setters because they write into the wrappers it creates.
        /// ToXml runs once both values are set.
        /// </summary>
        public XrOutException(XrError reason, string errorMessage, string messageId, string sentBy, string sendTo, string correlationId, string inReplyToRepositoryMessageId = "", string inReplyToPartyMessageId = "")
            : base(messageId, sentBy, sendTo, correlationId, inReplyToRepositoryMessageId, inReplyToPartyMessageId)
        {
            this.Initialize();
            Reason = reason;
            ErrorMessage = errorMessage;
            this.ToXml();
        }

        public XrOutException(XrErrorInfo error, string messageId, string sentBy, string sendTo, string correlationId, string inReplyToRepositoryMessageId = "", string inReplyToPartyMessageId = "")
            : base(messageId, sentBy, sendTo, correlationId, inReplyToRepositoryMessageId, inReplyToPartyMessageId)
        {
            this.Initialize();
            Reason = error.ReasonCode;
            ErrorMessage = error.ErrorMessage;
            this.ToXml();
        }

        /// <summary>
        /// Builds a reply to inReplyTo, sent under the system's own code. It is addressed to the
        /// original sender and carries that message's correlation id.
        /// </summary>
        public XrOutException(XrError reason, string errorMessage, XrMessage inReplyTo, string inReplyToRepositoryMessageId = "", string inReplyToPartyMessageId = "",string messageId ="")
            : this(reason, errorMessage, messageId, XmlToolkit.SystemOwnCode, inReplyTo.SentBy, inReplyTo.CorrelationId, inReplyToRepositoryMessageId, inReplyToPartyMessageId)
        {
            this.ToXml();
        }

        public XrOutException(XrErrorInfo error, XrMessage inReplyTo, string inReplyToRepositoryMessageId = "", string inReplyToPartyMessageId = "", string messageId = "")
            : this(error.ReasonCode, error.ErrorMessage, messageId, XmlToolkit.SystemOwnCode, inReplyTo.SentBy, inReplyTo.CorrelationId, inReplyToRepositoryMessageId, inReplyToPartyMessageId)
        {
            this.ToXml();
        }

        private void Initialize()
        {
            XrElement reasonElement = this["//fpml:reason"];
            _reasonElement = XrElement.fpml(reasonElement, "reasonCode", string.Empty, false);
            _errorMessageElement = XrElement.fpml(reasonElement, "description", string.Empty, false);
        }

        public override XrMessageType MessageType
        {
            get { return XrMessageType.Exception; }
        }

        /// <summary>
        /// Stored as the integer text of the enum; for example, the value 3 is written as "3".
        /// Enum.TryParse accepts numeric text, so it reads back as the same value, even when that
        /// number is not a defined member. Text that fails to parse yields the zero value of
        /// XrError, because TryParse's return value is ignored.
        /// </summary>
        public XrError Reason
        {
            get
            {
                XrError error;
                Enum.TryParse(_reasonElement.AsString, out error);
                return error;
            }
            set
            {
                _reasonElement.AsString = "" + (int)value;
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessageElement.AsString; }
            set { _errorMessageElement.AsString = value; }
        }

        public override void Accept(IXrMessageProcessor visitor)
        {
            visitor.Handle(this);
        }

        protected override XElement GetPayload(bool registeredInformation = false)
        {
            return new XElement(XmlToolkit.fpml + "nonpublicExecutionReportException", WriteFpmlVersionAttribute(), WriteHeader(), WriteCorrelations(),
                new XElement(XmlToolkit.fpml + "reason", _reasonElement.XElement, _errorMessageElement.XElement)
                );
        }
    }
}
