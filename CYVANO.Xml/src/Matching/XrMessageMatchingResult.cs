/*
 * Gathers the outcome of matching two messages into three lists: mandatory differences, optional
 * differences, and text messages that are not tied to a path. AddXpathComparisonResults sorts
 * comparer output into the first two lists by reconciliation type. The constructor creates all
 * three lists, so the properties start out non-null.
 */
using System.Collections.Generic;
using CYVANO.Xml.Documents.Messages;

namespace CYVANO.Xml.Matching
{
    public class XrMessageMatchingResult 
    {
        public XrMessageMatchingResult()
        {
            MandatoryReconciliationElementsDifferences = new List<XrXpathComparisonResult>();
            OptionallyReconciliationElementsDifferences = new List<XrXpathComparisonResult>();
            NotXpathBindedDifferences = new List<string>();
        }

        /// <summary>
        /// Optional differences do not block a match; only mandatory or non-path differences do.
        /// </summary>
        public bool Matched
        {
            get { return MandatoryReconciliationElementsDifferences.Count == 0 && NotXpathBindedDifferences.Count == 0; }
        }

        public bool HasAnyDifferences
        {
            get { return Matched && OptionallyReconciliationElementsDifferences.Count > 0; }
        }

        public List<XrXpathComparisonResult> MandatoryReconciliationElementsDifferences { get; set; }

        public List<XrXpathComparisonResult> OptionallyReconciliationElementsDifferences { get; set; }

        /// <summary>
        /// Xml document where only matched elements retained
        /// plus ranctified elements (optional, not in documents)
        /// plus bindTo and bindFrom is performed
        /// </summary>
        public XrIncomingMessage MergedXml { get; set; }

        /// <summary>
        /// Free-text differences with no XPath; any entry here makes Matched false.
        /// </summary>
        public List<string> NotXpathBindedDifferences { get; set; }


        public void AddMandatoryElementsDifference(XrXpathComparisonResult cmpResult)
        {
            MandatoryReconciliationElementsDifferences.Add(cmpResult);
        }

        /// <summary>
        /// Entries with a ReconciliationType other than Mandatory or Optional are not stored in
        /// either list.
        /// </summary>
        public void AddXpathComparisonResults(IEnumerable<XrXpathComparisonResult> cmpResult)
        {
            foreach (var crp in cmpResult)
            {
                switch (crp.ReconciliationType)
                {
                    case ReconciliationType.Mandatory:
                        MandatoryReconciliationElementsDifferences.Add(crp);
                        break;
                    case ReconciliationType.Optional:
                        OptionallyReconciliationElementsDifferences.Add(crp);
                        break;
                }
            }
        }

        public void AddMandatoryElementsDifferenceRange(IEnumerable<XrXpathComparisonResult> cmpResult)
        {
            MandatoryReconciliationElementsDifferences.AddRange(cmpResult);
        }

        public void AddOptionallyElementsDifference(XrXpathComparisonResult cmpResult)
        {
            OptionallyReconciliationElementsDifferences.Add(cmpResult);
        }

        public void AddOptionallyElementsDifferenceRange(IEnumerable<XrXpathComparisonResult> cmpResult)
        {
            OptionallyReconciliationElementsDifferences.AddRange(cmpResult);
        }

        public void AddNotXpathBindedDifference(string message)
        {
            NotXpathBindedDifferences.Add(message);
        }
    }
}
