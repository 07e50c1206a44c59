/*
 * Compares two schema-validated XrElement trees and collects each difference as an
 * XrXpathComparisonResult tagged Mandatory or Optional. Compare starts at the roots, and
 * CompareTwoElements and ProcessChildren then recurse into each other. Children are grouped by
 * name. A pair of single same-name children is compared directly. Larger same-name groups are
 * paired up by CompareSameNameElementsSets, and names found on one side only are reported as
 * one-sided values. The _xpath field holds the path of the element being visited, so every Add
 * must be matched by a RemoveLast on each return path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CYVANO.Xml.Documents;
using CYVANO.Xml.Extensions;

namespace CYVANO.Xml.Matching
{
    public class XrElementComparer
    {
        /// <summary>
        /// The two roots are fixed at construction, so each Compare call re-walks the same pair of
        /// trees.
        /// </summary>
        private readonly XrElement _root1, _root2;
        private XrElementComparisonResult _result = new XrElementComparisonResult();
        /// <summary>
        /// A path stack shared by the whole recursion; the sets pass reads it to label leftover
        /// elements.
        /// </summary>
        private readonly XPath _xpath;

        /// <summary>
        /// Both roots must carry SchemaInfo; otherwise construction throws before any state is set.
        /// </summary>
        public XrElementComparer(XrElement root1, XrElement root2)
        {
            if (root1.SchemaInfo == null || root2.SchemaInfo == null)
            {
                throw new ArgumentException(
                    "An attempt was made to comprate two XrElements with lacking SchemaInfo (elements are not valid)");
            }
            _xpath = new XPath();
            
            _root1 = root1;
            _root2 = root2;
        }

        public static XrElementComparer Create(XrElement root1, XrElement root2)
        {
            return new XrElementComparer(root1, root2);
        }

        /// <summary>
        /// The roots start as Mandatory, and each call replaces _result with a fresh walk.
        /// </summary>
        public XrElementComparisonResult Compare()
        {
            _result = CompareTwoElements(_root1, _root2, ReconciliationType.Mandatory);
            return _result;
        }

        /// <summary>
        /// Greedy pairing: each pass finds the first el1/el2 pair whose comparison yields no
        /// differences, removes both, and rescans from the start. It stops when a full pass finds
        /// no pair. For example, with sets {A,B} and {B,C}, B pairs with B, and A and C become one
        /// difference.
        /// </summary>
        private XrElementComparisonResult CompareSameNameElementsSets(
            IEnumerable<XrElement> set1,
            IEnumerable<XrElement> set2,
            ReconciliationType parentReconciliationType)
        {
            XrElementComparisonResult result = new XrElementComparisonResult();

            List<XrElement> selectedSet1 = new List<XrElement>(set1);
            List<XrElement> selectedSet2 = new List<XrElement>(set2);

            
            bool anyEqual = true;
            while (anyEqual)
            {
                anyEqual = false;
                foreach (XrElement el1 in selectedSet1)
                {
                    foreach (XrElement el2 in selectedSet2)
                    {
                        XrElementComparisonResult elementResult =
                            CompareTwoElements(el1, el2, parentReconciliationType);
                        // Together these two checks mean the pair produced no differences at all,
                        // so a pair that differs only in optional fields stays unmatched.
                        if (elementResult.AreEqual && !elementResult.HasOptionalDifferences)
                        {
                            anyEqual = true;
                            result.Append(elementResult);
                            // Both lists are changed inside their own foreach loops, so the breaks
                            // that follow are required to leave each loop before it iterates
                            // again.
                            selectedSet2.Remove(el2); // removing matched element
                            break;
                        }
                    }
                    if (anyEqual)
                    {
                        selectedSet1.Remove(el1); // removing matched element
                        break;
                    }
                }
            }
            // All unmatched elements from both sides are reported as one entry at the current
            // path, with the parent's reconciliation type.
            if (selectedSet1.Count > 0 || selectedSet2.Count > 0)
            {

                result.Append(new XrElementComparisonResult(
                    new XrXpathComparisonResult(_xpath, parentReconciliationType)
                    {
                        FirstMessageValues = ConvertElementsToStrings(selectedSet1),
                        SecondMessageValues = ConvertElementsToStrings(selectedSet2)                      
                    }));
            }

            return result;
        }


        private Dictionary<int, List<XrElement>> SortoutByHashes(IEnumerable<XrElement> elements)
        {
            Dictionary<int, List<XrElement>> result = new Dictionary<int, List<XrElement>>();
            foreach (XrElement element in elements)
            {
                int hash = element.GetHashCode();
                List<XrElement> lst;
                if (!result.TryGetValue(hash, out lst))
                {
                    lst = new List<XrElement>();
                    result[hash] = lst;
                }
                lst.Add(element);
            }
            return result;
        }

        /// <summary>
        /// Returns an empty result for a hidden or matching element. A leaf pair with unequal hash
        /// or text gives one difference holding both elements' XML. Otherwise the children are
        /// compared.
        /// </summary>
        private XrElementComparisonResult CompareTwoElements(
            XrElement element1,
            XrElement element2,
            ReconciliationType parentReconciliationType)
        {
            XrElementComparisonResult result = new XrElementComparisonResult();

            // Only element1's own type is used. For example, an optional element1 under a
            // mandatory parent gives Optional, whatever element2 declares.
            ReconciliationType reconType =
                element1.ReconciliationType == ReconciliationType.Optional || //this element is optional
                parentReconciliationType == ReconciliationType.Optional //parent is optional
                    ? ReconciliationType.Optional
                    : ReconciliationType.Mandatory;

            // Only element1 is checked, and this happens before the path push, so no RemoveLast is
            // needed here.
            if (element1.IsHidden)
            {
                return result;
            }

            _xpath.Add(element1);
            // An element with children paired with a leaf still goes down to ProcessChildren.
            if (!element1.HasChildren && !element2.HasChildren)
            {
                // Leaves are compared by XrElement hash and by text, so two different values
                // whose hashes collide still count as a difference.
                if (element1.GetHashCode() == element2.GetHashCode() && element1.AsString == element2.AsString)
                {//match
                    _xpath.RemoveLast();
                    return result;
                }
               
                result.Add(new XrXpathComparisonResult(element1.XPathWithoutPrefixes, reconType, element1.XElement.ToString(), element2.XElement.ToString()));
                _xpath.RemoveLast();
                return result;
            }

            // if there are children - go down...
            result.Append(ProcessChildren(element1, element2, reconType));
            _xpath.RemoveLast();
            return result;
        }

        /// <summary>
        /// Groups each side's children by name. Common names are compared one-to-one or as sets,
        /// and names present on one side only are each reported once, with that side's values.
        /// </summary>
        private XrElementComparisonResult ProcessChildren(XrElement element1, XrElement element2,
            ReconciliationType parentReconciliationType)
        {
            XrElementComparisonResult result = new XrElementComparisonResult();

            var sameNameElements1 = sortOutSameNameElements(element1.Elements);
            var sameNameElements2 = sortOutSameNameElements(element2.Elements);


            var commonNames = sameNameElements1.Keys.Intersect(sameNameElements2.Keys).ToArray();
            {
                foreach (string commonName in commonNames)
                {
                    IList<XrElement> l1 = sameNameElements1[commonName];
                    IList<XrElement> l2 = sameNameElements2[commonName];
                    if (l1.Count == 1 && l2.Count == 1)
                    {
                        result.Append(CompareTwoElements(l1[0], l2[0], parentReconciliationType));
                    }
                    else
                    {
                        result.Append(CompareSameNameElementsSets(l1, l2, parentReconciliationType));
                    }
                }
            }

            // This is true when either side has a name the other lacks. For example, names {a,b}
            // against {a,c} give one common name, so both b and c get reported.
            if (sameNameElements1.Count != sameNameElements2.Count
                || commonNames.Length != sameNameElements1.Count
                || commonNames.Length != sameNameElements2.Count)
            {
                Action<Dictionary<string, IList<XrElement>>, System.Action<XrXpathComparisonResult, List<string>>>
                addExclusives =
                    (sameNameElements, setter) =>
                    {
                        var extraNodes = sameNameElements.Keys.Except(commonNames);
                        foreach (string key in extraNodes)
                        {
                            // The path is taken from the first element of the group, but every
                            // element of that name is listed as a value.
                            XrElement n = sameNameElements[key][0];
                            _xpath.Add(n);
                            XrXpathComparisonResult res = new XrXpathComparisonResult(n.XPathWithoutPrefixes,
                                SumReconciliationType(n.ReconciliationType, parentReconciliationType));
                            setter(res, ConvertElementsToStrings(sameNameElements[key]));
                            result.Add(res);
                            _xpath.RemoveLast();
                        }
                    };

                addExclusives(sameNameElements1, (i, _) => { i.FirstMessageValues = _; });
                addExclusives(sameNameElements2, (i, _) => { i.SecondMessageValues = _; });
            }

            return result;
        }

        /// <summary>
        /// Optional wins: the result is Mandatory only when both the element and its parent are
        /// Mandatory.
        /// </summary>
        public static ReconciliationType SumReconciliationType(ReconciliationType elementsOwnReconciliationType,
            ReconciliationType parentElementReconciliationType)
        {
            if (elementsOwnReconciliationType == ReconciliationType.Optional)
                return ReconciliationType.Optional;
            return parentElementReconciliationType == ReconciliationType.Optional
                ? ReconciliationType.Optional
                : ReconciliationType.Mandatory;
        }

        private Dictionary<string, IList<XrElement>> sortOutSameNameElements(IEnumerable<XrElement> elements)
        {
            Dictionary<string, IList<XrElement>> result = new Dictionary<string, IList<XrElement>>();
            foreach (XrElement element in elements)
            {
                IList<XrElement> children;
                if (!result.TryGetValue(element.Name, out children))
                {
                    children = new List<XrElement>();
                    result[element.Name] = children;
                }
                children.Add(element);
            }
            return result;
        }

        /// <summary>
        /// Returns null, not an empty list, for null or empty input;
        /// XrXpathComparisonResult.AreEqual treats both the same.
        /// </summary>
        public static List<string> ConvertElementsToStrings(IEnumerable<XrElement> elements)
        {
            if (elements == null) return null;

            var list = elements.Select(element => element.ToXml()).ToList();

            if (list.Count == 0)
                return null;

            return list;
        }

        private void AssertEqual(XElement e1, XElement e2)
        {
            if (e1 != e2) throw new Exception("Elements are not equal");
        }
    }
}
