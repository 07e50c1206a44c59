/*
 * Holds a flat list of XrXpathComparisonResult differences for a comparison and lets callers
 * enumerate it directly. Append and Add merge results as the comparer recurses.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CYVANO.Xml.Matching
{
    [System.Diagnostics.DebuggerDisplay("{AreEqual} {Differences.Count}")]
    public class XrElementComparisonResult : IEnumerable<XrXpathComparisonResult>
    {
        public XrElementComparisonResult()
        {
            Differences = new List<XrXpathComparisonResult>();
        }

        public XrElementComparisonResult(XrXpathComparisonResult xpcr) : this()
        {
            Differences.Add(xpcr);
        }

        /// <summary>
        /// True when no difference is Mandatory, which includes the empty list; optional
        /// differences alone still count as equal.
        /// </summary>
        public bool AreEqual
        {
            get { return Differences.All(i => i.ReconciliationType != ReconciliationType.Mandatory); }
        }

        public bool HasOptionalDifferences
        {
            get { return Differences.Any(i => i.ReconciliationType != ReconciliationType.Mandatory); }
        }

        public List<XrXpathComparisonResult> Differences { get; set; }

        public IEnumerator<XrXpathComparisonResult> GetEnumerator()
        {
            return Differences.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Append(XrElementComparisonResult other)
        {
            Differences.AddRange(other.Differences);
        }

        public void Add(XrXpathComparisonResult result)
        {
            Differences.Add(result);
        }
    }
}
