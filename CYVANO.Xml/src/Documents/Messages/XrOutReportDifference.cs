/*
 * Outgoing message reporting the differences found when two messages were matched. GetPayload
 * writes one rtsrep difference entry per mandatory, optional and unbound difference, in that
 * order, and then the parties. The parsing constructors rebuild MatchingResult from those entries;
 * the value constructor takes it directly. When reading back, the severity and the message text
 * are what tell the three kinds apart.
 */
using System.Xml.Linq;
using CYVANO.Xml.Matching;
using CYVANO.Xml.XmlSchema;

namespace CYVANO.Xml.Documents.Messages
{
    public class XrOutReportDifference : XrOutgoingMessage
    {
        public XrOutReportDifference(string xml):base(xml)
        {
            Initialize();
        }

        public XrOutReportDifference(byte[] data):base(data)
        {
            Initialize();
        }

        /// <summary>
        /// Does not call Initialize; both properties are set straight from the arguments.
        /// </summary>
        public XrOutReportDifference(string messageId, string sentBy, string sendTo, string correlationId,
            string counterPartyMessageId, XrMessageMatchingResult matchingResult, string inReplyToRepositoryMessageId = "", string inReplyToPartyMessageId = "")
            : base(messageId, sentBy, sendTo, correlationId, inReplyToRepositoryMessageId, inReplyToPartyMessageId)
        {
            CounterPartyMessageId = counterPartyMessageId;
            MatchingResult = matchingResult;
        }

        /// <summary>
        /// Reads back what GetPayload writes: a Warning entry is an optional difference, an Error
        /// entry with an empty message a mandatory one, and any other Error entry a difference
        /// bound to no element.
        /// </summary>
        private void Initialize()
        {
            // Null when the element is missing, because the null-conditional stops before
            // AsString.
            CounterPartyMessageId = this["//rtsrep:counterPartyMessageId"]?.AsString;
            MatchingResult = new XrMessageMatchingResult();
            // A null from SelectElements is treated as having no differences.
            foreach (var difference in SelectElements("//rtsrep:difference") ?? new XrElement[0])
            {
                var element = difference["rtsrep:element"]?.AsString;
                if (difference["rtsrep:differenceSeverity"]?.AsString == "Warning")
                    MatchingResult.AddOptionallyElementsDifference(new XrXpathComparisonResult(element, ReconciliationType.Optional));
                else if (string.IsNullOrEmpty(difference["rtsrep:message"]?.AsString))
                    MatchingResult.AddMandatoryElementsDifference(new XrXpathComparisonResult(element, ReconciliationType.Mandatory));
                else
                    MatchingResult.AddNotXpathBindedDifference(element);
            }
        }

        public override XrMessageType MessageType
        {
            get { return XrMessageType.ReportDifference; }
        }

        public string CounterPartyMessageId { get; set; }

        public XrMessageMatchingResult MatchingResult { get; set; }

        /// <summary>
        /// No processor overload takes XrOutReportDifference, so this binds to Handle(XrMessage).
        /// </summary>
        public override void Accept(IXrMessageProcessor visitor)
        {
            visitor.Handle(this);
        }

        protected override XElement GetPayload(bool registeredInformation = false)
        {

            XElement differencesElement = new XElement(XmlToolkit.rtsrep + "reportDifference",
                WriteFpmlVersionAttribute(),
                WriteHeader(),
                WriteCorrelations(), new XElement(XmlToolkit.rtsrep + "counterPartyMessageId", CounterPartyMessageId));

            // Mandatory entries are written with an empty message, which is how Initialize tells
            // them from unbound ones. Their first- and second-message values are not written, so
            // only the XPath survives a round trip.
            foreach (var difference in this.MatchingResult.MandatoryReconciliationElementsDifferences)
            {
                differencesElement.Add(CreateDifferenceElement("Error", difference));
            }

            foreach (var difference in this.MatchingResult.OptionallyReconciliationElementsDifferences)
            {
                differencesElement.Add(CreateDifferenceElement("Warning", difference));
            }

            // Unbound differences put their text in both element and message. A non-empty text
            // reads back as unbound, while an empty one reads back as mandatory, because its
            // message is empty.
            foreach (var difference in this.MatchingResult.NotXpathBindedDifferences)
            {
                differencesElement.Add(CreateDifferenceElement("Error", difference));
            }

            // The parties come after all difference entries.
            differencesElement.Add(this.WriteParties());
            return differencesElement;
        }

        private XElement CreateDifferenceElement(string differenceSeverity, XrXpathComparisonResult difference)
        {
            // differenceType is always Value; only the severity varies between entries.
            return new XElement(XmlToolkit.rtsrep + "difference", new XElement(XmlToolkit.rtsrep + "differenceType", "Value"),
                new XElement(XmlToolkit.rtsrep + "differenceSeverity", differenceSeverity), 
                new XElement(XmlToolkit.rtsrep + "element", difference.XPath),
                new XElement(XmlToolkit.rtsrep + "message", ""));
        }

        private XElement CreateDifferenceElement(string differenceSeverity, string difference)
        {
            return new XElement(XmlToolkit.rtsrep + "difference",
                new XElement(XmlToolkit.rtsrep + "differenceType", "Value"),
                new XElement(XmlToolkit.rtsrep + "differenceSeverity", differenceSeverity),
                new XElement(XmlToolkit.rtsrep + "element", difference),
                new XElement(XmlToolkit.rtsrep + "message", difference));
        }
    }
}
