/*
 * Acknowledgements come about in two ways: parsed from XML or bytes, where Initialize finds the
 * embedded message by path, or built from identifiers and a document element stored as is.
 * GetPayload writes the fpml acknowledgement root with the version attribute, the outgoing header
 * and the correlations, then the embedded element. GetOriginalMessageT turns that stored element
 * back into a typed incoming message by serialising it and parsing the text with the matching
 * type's string constructor. Accept sends the visitor to its overload for this type.
 */
using System;
using System.Xml.Linq;
using CYVANO.Xml.Documents.Messages.Trade;

namespace CYVANO.Xml.Documents.Messages
{
    /// <summary>
    /// Acknowledgement returned to a party, embedding the message it confirms.
    /// </summary>
    public class XrOutAcknowledgement : XrOutgoingMessage
    {
        /// <summary>
        /// The parsing constructors set this through Initialize and the building constructor sets
        /// it directly; GetPayload and GetOriginalMessageT both read its XElement.
        /// </summary>
        public XrElement OriginalMessage;

        /// <summary>
        /// Initialize must run here, or OriginalMessage stays null and GetPayload would throw when
        /// it reads OriginalMessage.XElement.
        /// </summary>
        public XrOutAcknowledgement(string xml) : base(xml)
        {
            Initialize();
        }

        public XrOutAcknowledgement(byte[] data) : base(data)
        {
            Initialize();
        }

        /// <summary>
        /// The supplied element is kept as the embedded message; Initialize is not called because
        /// no parsed document exists to search yet.
        /// </summary>
        public XrOutAcknowledgement(string messageId, string sentBy, string sendTo, string correlationId, XrElement document,
            string inReplyToRepositoryMessageId = "", string inReplyToPartyMessageId = "")
            : base(messageId, sentBy, sendTo, correlationId, inReplyToRepositoryMessageId, inReplyToPartyMessageId)
        {
            OriginalMessage = document;
        }

        /// <summary>
        /// Replies from this system's own code and reuses the correlation id and root element of
        /// the acknowledged message.
        /// </summary>
        public XrOutAcknowledgement(string sendTo, XrMessage inReplyTo, string inReplyToRepositoryMessageId = "", string inReplyToPartyMessageId = "", string messageId = "")
            : this(messageId, XmlToolkit.SystemOwnCode, sendTo, inReplyTo.CorrelationId, inReplyTo.Doc.Root, inReplyToRepositoryMessageId, inReplyToPartyMessageId)
        {
        }

        /// <summary>
        /// Called only by the two parsing constructors, after the base has loaded the document.
        /// </summary>
        private void Initialize()
        {
            // The acknowledged message is read from the first child of originalMessage inside the
            // first document element of the signed envelope.
            OriginalMessage = this["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:originalMessage/*[1]"];
        }

        /// <summary>
        /// The type is fixed by the class and is not read from the document.
        /// </summary>
        public override XrMessageType MessageType
        {
            get { return XrMessageType.Acknowledgement; }
        }

        /// <summary>
        /// Rebuilds the embedded message as the requested type by reparsing its XML; only seven
        /// incoming types are supported.
        /// </summary>
        public T GetOriginalMessageT<T>() where T : XrMessage
        {
            // The checks test exact type equality, so a subclass of a listed type fails every
            // branch; for T = XrInTrade the first check fails, the second matches, and the element
            // text is parsed into a new XrInTrade separate from this document.
            if (typeof (T) == typeof (XrInTradeAmendment))
            {
                return new XrInTradeAmendment(this.OriginalMessage.XElement.ToString()) as T;
            }
            else
            {
                if (typeof (T) == typeof (XrInTrade))
                {
                    return new XrInTrade(this.OriginalMessage.XElement.ToString()) as T;
                }
                else
                {
                    if (typeof (T) == typeof (XrInExecutionStatus))
                    {
                        return new XrInExecutionStatus(this.OriginalMessage.XElement.ToString()) as T;
                    }
                    else
                    {
                        if (typeof (T) == typeof (XrInFairValueReport))
                        {
                            return new XrInFairValueReport(this.OriginalMessage.XElement.ToString()) as T;
                        }
                        else
                        {
                            if (typeof (T) == typeof (XrInLetterOfAttorney))
                            {
                                return new XrInLetterOfAttorney(this.OriginalMessage.XElement.ToString()) as T;
                            }
                            else
                            {
                                if (typeof (T) == typeof (XrInLetterOfAttorneyTermination))
                                {
                                    return new XrInLetterOfAttorneyTermination(this.OriginalMessage.XElement.ToString()) as T;
                                }
                                else
                                {
                                    if (typeof (T) == typeof (XrInMarginAmountReport))
                                    {
                                        return new XrInMarginAmountReport(this.OriginalMessage.XElement.ToString()) as T;
                                    }
                                    else
                                    {
                                        // Any other requested type throws, even one derived from
                                        // XrMessage.
                                        throw new ArgumentException();
                                    }
                                }
                            }
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This override is needed because the static type of this selects the visitor's
        /// XrOutAcknowledgement overload rather than the base class one.
        /// </summary>
        public override void Accept(IXrMessageProcessor visitor)
        {
            visitor.Handle(this);
        }

        /// <summary>
        /// The header comes from XrOutgoingMessage.WriteHeader, so this message's own id carries
        /// the RepositoryMessageId scheme and any inReplyTo ids follow it.
        /// </summary>
        protected override XElement GetPayload(bool registeredInformation = false)
        {
            // The original message is copied whole inside originalMessage.
            return new XElement(XmlToolkit.fpml + "nonpublicExecutionReportAcknowledgement",
                WriteFpmlVersionAttribute(),
                WriteHeader(), WriteCorrelations(),
                new XElement(XmlToolkit.fpml + "originalMessage", OriginalMessage.XElement)
                );
        }
    }
}
