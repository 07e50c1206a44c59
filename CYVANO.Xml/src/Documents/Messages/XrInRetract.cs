/*
 * Represents a retraction message with no fields of its own. Its payload is an fpml
 * nonpublicExecutionReportRetracted element holding only the fpml version attribute, header,
 * correlations and parties.
 */
using System;
using System.Xml.Linq;
namespace CYVANO.Xml.Documents.Messages
{
    public class XrInRetract : XrIncomingMessage
    {
        public XrInRetract(string xml)
            : base(xml)
        {
        }
        public XrInRetract(byte[] data)
            : base(data)
        {
        }

        public XrInRetract(string messageId, string sentBy, string sendTo, DateTime creationDateTime, string correlationId)
            : base(messageId, sentBy, sendTo, creationDateTime, correlationId)
        {
        }

        public override XrMessageType MessageType
        {
            get
            {
                return XrMessageType.Retract;
            }
        }

        public override void Accept(IXrMessageProcessor visitor)
        {
            visitor.Handle(this);
        }

        protected override XElement GetPayload(bool registeredInformation)
        {
            // The registeredInformation flag is ignored, and unlike the other messages no
            // isCorrection flag is written.
            return new XElement(XmlToolkit.fpml + "nonpublicExecutionReportRetracted",
                WriteFpmlVersionAttribute(),

                WriteHeader(),
                WriteCorrelations(),
                WriteParties()
                );
        }
    }
}
