/*
 * Common base that fills the shared header fields, writes them out as an fpml-namespaced header,
 * and compares two instances by their parties. CompareTo is the matching entry point. It hands the
 * work to CompareParties, which pairs the parties of both messages by XPath and collects field
 * differences for pairs present on both sides. Parties found on one side only are recorded with
 * their values under that side. Every difference produced here is classed as mandatory.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using CYVANO.Xml.Documents.BasicElements;
using CYVANO.Xml.XmlSchema;
using CYVANO.Xml.Matching;

namespace CYVANO.Xml.Documents.Messages
{
    public abstract class XrIncomingMessage : XrMessage, IXrMatchableMessage<XrIncomingMessage>
    {
        protected XrIncomingMessage(string xml) : base(xml)
        {
        }

        protected XrIncomingMessage(byte[] data) : base(data)
        {
        }

        /// <summary>
        /// Builds a message from values instead of XML. The schema version is not passed in; it is
        /// read from the active configuration at construction, so messages built under different
        /// configurations carry different versions.
        /// </summary>
        protected XrIncomingMessage(string messageId, string sentBy, string sendTo,
            System.DateTime creationDateTime, string correlationId)
            : base(creationDateTime)
        {
            MessageId = (XrMessageId)messageId;
            SentBy = sentBy;
            SendTo = sendTo;
            CorrelationId = correlationId;
            SchemaVersion = XmlSchemaConfiguration.Current.ActiveVersion;
        }

        /// <summary>
        /// Here `this` is typed as XrIncomingMessage, and IXrMessageProcessor has no overload for
        /// that type, so the call binds to Handle(XrMessage). A subclass must override Accept to
        /// reach a more specific overload.
        /// </summary>
        public override void Accept(IXrMessageProcessor visitor)
        {
            visitor.Handle(this);
        }

        /// <summary>
        /// The header element takes the given namespace (fpml when null), while its children always
        /// stay in fpml. The messageIdScheme attribute is passed as null, and so left out, when
        /// MessageId.Attribute is null or empty. The timestamp is written as year-month-day, T,
        /// hour:minute:second in the invariant culture, with no fraction or offset.
        /// </summary>
        protected override XElement WriteHeader(XNamespace ns = null)
        {
            return
                new XElement((ns ?? XmlToolkit.fpml) + "header",
                new XElement(XmlToolkit.fpml + "messageId", !string.IsNullOrEmpty(this.MessageId.Attribute) ? new XAttribute("messageIdScheme", this.MessageId.Attribute) : null, this.MessageId.Id),
                    new XElement(XmlToolkit.fpml + "sentBy", SentBy),
                    new XElement(XmlToolkit.fpml + "sendTo", SendTo),
                    new XElement(XmlToolkit.fpml + "creationTimestamp",
                        CreationTimestamp.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)),
                    new XElement(XmlToolkit.fpml + "implementationSpecification",
                        new XElement(XmlToolkit.fpml + "version", SchemaVersion)));
        }

        /// <summary>
        /// Registry form of the header. The outer elements are in rtsrep and the version is in
        /// fpml, and only the implementation specification is written: no ids, addresses or
        /// timestamp.
        /// </summary>
        protected XElement WriteHeaderForRegistry()
        {
            return
                new XElement(XmlToolkit.rtsrep + "header",
                new XElement(XmlToolkit.rtsrep + "implementationSpecification",
                new XElement(XmlToolkit.fpml + "version", SchemaVersion)));
        }

        /// <summary>
        /// Starts from an empty result and fills only its mandatory list, from the party
        /// comparison. Overrides can call this base to keep the party differences and then add
        /// their own.
        /// </summary>
        public virtual XrMessageMatchingResult CompareTo(XrIncomingMessage otherMessage, IXrProcessingContext context)
        {
            XrMessageMatchingResult xrMessageMatchingResult = new XrMessageMatchingResult();
            xrMessageMatchingResult.MandatoryReconciliationElementsDifferences.AddRange(CompareParties(otherMessage));

            return xrMessageMatchingResult;
        }

        private List<XrXpathComparisonResult> CompareParties(XrIncomingMessage other)
        {
            List<XrXpathComparisonResult> comparisonResults = new List<XrXpathComparisonResult>();

            // Only parties whose Id has exactly five characters take part in matching. All others
            // are ignored on both sides.
            System.Func<XrParty, bool> filter = i => i.Id.Length == 5;
                
            // Keyed by XPath, so two kept parties with the same XPath make ToDictionary throw
            // ArgumentException.
            Dictionary<string, XrParty> thisParties = Parties
                .Where(i => filter(i))
                .ToDictionary(i => i.XPath, i => i);
            
            Dictionary<string, XrParty> otherParties = other.Parties
                .Where(i => filter(i))
                .ToDictionary(i => i.XPath, i => i);

            string[] commonXpaths = thisParties.Keys.Intersect(otherParties.Keys).ToArray();

            foreach (string xPathKey in commonXpaths)
            {
                XrElementComparisonResult xrElementComparisonResult =thisParties[xPathKey].CompareTo(otherParties[xPathKey]);
                if (!xrElementComparisonResult.AreEqual)
                {
                    comparisonResults.AddRange(xrElementComparisonResult.Differences);
                }
            }

            // True when either side holds an XPath the other lacks. Example: this side {A, B},
            // other side {B, C}. Both counts are 2, but only B is common, so 2 != 1 and the
            // unmatched parties A and C get reported.
            if ((thisParties.Count != otherParties.Count)||
                (thisParties.Count != commonXpaths.Count()))
            {
                IEnumerable<string> thisUniqueXpaths = thisParties.Keys.Except(otherParties.Keys);
                IEnumerable<string> otherUniqueXpaths = otherParties.Keys.Except(thisParties.Keys);

                // Reports each unmatched XPath as a mandatory difference. Its Id, PartyId and
                // PartyName go into the first-message list for this side, or the second-message
                // list for the other side. The opposite list is left as the result was created.
                System.Action<IEnumerable<string>, Dictionary<string, XrParty>, System.Func<XrXpathComparisonResult, List<string>>> process =
                    (uniquePaths, elements, containerSelector) =>
                    {
                        foreach (string uniquePath in uniquePaths)
                        {
                            XrParty uniqueElement = elements[uniquePath];
                            XrXpathComparisonResult unmatchedPartyResult =
                                new XrXpathComparisonResult(uniquePath, ReconciliationType.Mandatory);
                            containerSelector(unmatchedPartyResult).Add(uniqueElement.Id);
                            containerSelector(unmatchedPartyResult).Add(uniqueElement.PartyId);
                            containerSelector(unmatchedPartyResult).Add(uniqueElement.PartyName);
                            comparisonResults.Add(unmatchedPartyResult);
                        }
                    };

                process(thisUniqueXpaths, thisParties, comparisonResult => comparisonResult.FirstMessageValues);
                process(otherUniqueXpaths, otherParties, comparisonResult => comparisonResult.SecondMessageValues);
            }

            // Empty when every kept party pairs up and compares equal.
            return comparisonResults;
        }
    }
}
