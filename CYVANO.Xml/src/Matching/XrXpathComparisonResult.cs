/*
 * Records one difference at a path given without namespace prefixes. It lists the values found in
 * the first and second message, and optionally an attribute comparison, along with how strictly
 * that difference counts.
 */
using System.Collections.Generic;
using System.Linq;

namespace CYVANO.Xml.Matching
{
    [System.Diagnostics.DebuggerDisplay("{AreEqual} {ReconciliationType} {XPath}")]
    public class XrXpathComparisonResult
    {
        public XrXpathComparisonResult(string xpath, ReconciliationType rt)
        {
            XPath = xpath;
            ReconciliationType = rt;
            FirstMessageValues = new List<string>();
            SecondMessageValues = new List<string>();
        }

        /// <summary>
        /// Each list gets exactly one entry, even a null one, so AreEqual is false for results
        /// built this way.
        /// </summary>
        public XrXpathComparisonResult(string xpath, ReconciliationType rt, string value1, string value2)
        {
            XPath = xpath;
            ReconciliationType = rt;
            FirstMessageValues = new List<string> { value1 };
            SecondMessageValues = new List<string> { value2 };
        }


        /// <summary>
        /// Null and empty value lists count the same. A missing attribute comparison counts as
        /// equal, so an entry with no values and no attribute result reads as equal.
        /// </summary>
        public bool AreEqual
        {
            get
            {
                return (FirstMessageValues == null || !FirstMessageValues.Any()) &&
                       (SecondMessageValues == null || !SecondMessageValues.Any()) &&
                       (AttributesComparisonResult == null || AttributesComparisonResult.AreEqual);
            }
        }

        public ReconciliationType ReconciliationType { get; set; }

        /// <summary>
        /// Xpath string WITHOUT namespaces prefixes
        /// </summary>
        public string XPath { get; set; }

        public List<string> FirstMessageValues { get; set; }
        public List<string> SecondMessageValues { get; set; }
        public XrAttributesComparisonResult AttributesComparisonResult { get; set; }
    }
}
