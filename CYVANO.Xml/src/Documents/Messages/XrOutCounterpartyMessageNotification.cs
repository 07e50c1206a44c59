/*
 * Outgoing message that wraps another message. Its payload is an rtsrep notification holding an
 * rtsrep-namespaced header, with the other message's root element nested inside a
 * counterpartyMessage element.
 */
using System.Xml.Linq;

namespace CYVANO.Xml.Documents.Messages
{
    public class XrOutCounterpartyMessageNotification : XrOutgoingMessage
    {
        private readonly XrIncomingMessage _counterpartyMessage;

        public XrOutCounterpartyMessageNotification(string messageId, string sentBy, string sendTo, string correlationId, XrIncomingMessage counterpartyMessage)
            : base(messageId, sentBy, sendTo, correlationId)
        {
            _counterpartyMessage = counterpartyMessage;
        }

        /// <summary>
        /// Uses the system's own code as sender, and an empty message id unless one is given.
        /// </summary>
        public XrOutCounterpartyMessageNotification(string sendTo, string correlationId, XrIncomingMessage counterpartyMessage, string messageId = "")
            : this(messageId, XmlToolkit.SystemOwnCode, sendTo, correlationId, counterpartyMessage)
        {
        }

        public override XrMessageType MessageType
        {
            get { return XrMessageType.CounterpartyMessageNotification; }
        }

        public override void Accept(IXrMessageProcessor visitor)
        {
            visitor.Handle(this);
        }

        protected override XElement GetPayload(bool registeredInformation = false)
        {
            // counterpartyMessage must not be null, since it is dereferenced here when the payload
            // is built.
            XElement counterpartyMessageAsXml = _counterpartyMessage.XDoc.Root;

            return
                new XElement(XmlToolkit.rtsrep + "counterpartyMessageNotification",
                    WriteHeader(XmlToolkit.rtsrep),
                    new XElement(XmlToolkit.rtsrep + "counterpartyMessage", counterpartyMessageAsXml));
        }
    }
}
