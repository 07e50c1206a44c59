/*
 * Base for outgoing messages. The value constructor fills the header fields. WriteHeader writes
 * them with repository-scheme message ids and optional reply references. Validate builds the
 * document before the base validation runs.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using CYVANO.Xml.XmlSchema;

namespace CYVANO.Xml.Documents.Messages
{
    public abstract class XrOutgoingMessage : XrMessage
    {
        protected XrOutgoingMessage(string xml): base(xml)
        {
        }

        protected XrOutgoingMessage(byte[] data) : base(data)
        {
        }

        /// <summary>
        /// Each id string goes through the XrMessageId cast, and the schema version comes from the
        /// active configuration.
        /// </summary>
        protected XrOutgoingMessage(string messageId, string sentBy, string sendTo, string correlationId, string inReplyToRepositoryMessageId = "", string inReplyToPartyMessageId = "")
            : base("")
        {
            MessageId = (XrMessageId)messageId;
            InReplyToRepositoryMessageId = (XrMessageId)inReplyToRepositoryMessageId;
            InReplyToPartyMessageId = (XrMessageId)inReplyToPartyMessageId;
            SentBy = sentBy;
            SendTo = sendTo;
            CorrelationId = correlationId;
            SchemaVersion = XmlSchemaConfiguration.Current.ActiveVersion;
        }

        public XrMessageId InReplyToRepositoryMessageId { get; set; }

        public XrMessageId InReplyToPartyMessageId { get; set; }

        /// <summary>
        /// Binds to Handle(XrMessage), since the processor has no overload for XrOutgoingMessage.
        /// Subclasses that have their own overload override Accept.
        /// </summary>
        public override void Accept(IXrMessageProcessor visitor)
        {
            visitor.Handle(this);
        }

        protected override XElement WriteHeader(XNamespace ns = null)
        {
            // Each inReplyTo element is written only when its id is non-empty; both may appear,
            // repository id first, then the party id under the UserMessageId scheme. The timestamp
            // is the local time at the moment of writing, not CreationTimestamp, and the version
            // is the active configuration's, not SchemaVersion. So a message parsed from XML is
            // written back with both of these replaced.
            return
                new XElement((ns ?? XmlToolkit.fpml) + "header",
                    new XElement(XmlToolkit.fpml + "messageId",
                        new XAttribute("messageIdScheme", "RepositoryMessageId"), MessageId.Id),
                    string.IsNullOrEmpty(InReplyToRepositoryMessageId?.Id)
                        ? null
                        : new XElement(XmlToolkit.fpml + "inReplyTo",
                            new XAttribute("messageIdScheme", "RepositoryMessageId"), InReplyToRepositoryMessageId.Id),
                    string.IsNullOrEmpty(InReplyToPartyMessageId?.Id) ? null : new XElement(XmlToolkit.fpml + "inReplyTo",
                        new XAttribute("messageIdScheme", "UserMessageId"), InReplyToPartyMessageId.Id),
                    new XElement(XmlToolkit.fpml + "sentBy", SentBy),
                    new XElement(XmlToolkit.fpml + "sendTo", SendTo),
                    new XElement(XmlToolkit.fpml + "creationTimestamp", System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)),
                    new XElement(XmlToolkit.fpml + "implementationSpecification",
                        new XElement(XmlToolkit.fpml + "version", XmlSchemaConfiguration.Current.ActiveVersion)));
        }

        public override void Validate()
        {
            // The document is built before base.Validate runs, so validation sees what BuildXDoc
            // produced rather than the document held before this call.
            this.BuildXDoc(false);
            base.Validate();
        }
    }
}
