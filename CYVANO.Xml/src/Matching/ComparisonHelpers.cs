/*
 * Finds the differences between two messages that have been flattened into maps from XPath to the
 * elements found there. Keys present on both sides go to CompareSamePathElements, which compares
 * element texts. When each side has exactly one element, it also compares their attributes through
 * CompareAttributes. A key present on one side only becomes a result carrying that side's values.
 * XPath builds the slash-joined path strings while a tree is walked, and
 * XrAttributesComparisonResult collects attribute differences by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYVANO.Xml.Documents;

namespace CYVANO.Xml.Matching
{
    public static class ComparisonHelpers
    {
        /// <summary>
        /// The three key sets are lazy LINQ queries, evaluated only when enumerated below, so the
        /// dictionaries must not change during the call. Results come in a fixed order: shared
        /// paths first, then paths found only in the first message, then paths found only in the
        /// second.
        /// </summary>
        public static List<XrXpathComparisonResult> CompareXpathToValuesDictionaries(
            Dictionary<string, List<XrElement>> firstDict,
            Dictionary<string, List<XrElement>> secondDict)
        {
            // интересует 3 множества, попарно на сравнение.
            // 1) Наборы ключей совпали => сравниваются значения. 
            // 2) Ключ есть в первом словаре, но нет во втором.
            // 3) Ключа нет в первом словаре, но есть во втором.
            IEnumerable<string> match = firstDict.Keys.Intersect(secondDict.Keys);
            IEnumerable<string> firstSecondNotMatch = firstDict.Keys.Except(secondDict.Keys);
            IEnumerable<string> secondFirstNotMatch = secondDict.Keys.Except(firstDict.Keys);

            var result = new List<XrXpathComparisonResult>();

            // сравниваем совпадающие XPath
            foreach (var matchXpath in match)
            {
                // A null list stored under a shared key makes CompareSamePathElements throw
                // ArgumentNullException, which propagates out of this method.
                var comparisonResult = CompareSamePathElements(matchXpath, firstDict[matchXpath], secondDict[matchXpath]);
                if (!comparisonResult.AreEqual)
                {
                    result.Add(comparisonResult);
                }
            }

            if (firstSecondNotMatch.Any())
            {
                foreach (var missingInSecondDict in firstSecondNotMatch)
                {
                    // A path present only in the first message is reported with just
                    // FirstMessageValues filled, one string per element; the mirror case below
                    // fills only SecondMessageValues.
                    result.Add(new XrXpathComparisonResult(missingInSecondDict, ReconciliationType.Mandatory)
                    {
                        FirstMessageValues = firstDict[missingInSecondDict].Select(i => i.AsString).ToList()
                    });
                }
            }

            if (secondFirstNotMatch.Any())
            {
                foreach (var missingInFirstDict in secondFirstNotMatch)
                {
                    result.Add(new XrXpathComparisonResult(missingInFirstDict, ReconciliationType.Mandatory)
                    {
                        SecondMessageValues = secondDict[missingInFirstDict].Select(i => i.AsString).ToList(),
                    });
                }
            }

            return result;
        }

        // сравнение одинаковых xpath  
        public static XrXpathComparisonResult CompareSamePathElements(string xpath, List<XrElement> firstElements, List<XrElement> secondElements)
        {
            if (firstElements == null)
            {
                throw new ArgumentNullException(nameof(firstElements));
            }

            if (secondElements == null)
            {
                throw new ArgumentNullException(nameof(secondElements));
            }

            XrXpathComparisonResult result;

            // With exactly one element on each side, the value lists are set only when the texts
            // differ, the attributes are always compared, and a result is returned even when
            // nothing differs. Example: texts 5 and 5 with x="1" against x="2" leave both value
            // lists unset but record x as ("1","2").
            if (firstElements.Count == 1 && secondElements.Count == 1)
            {
                result = new XrXpathComparisonResult(xpath, ReconciliationType.Mandatory);

                if (firstElements[0].AsString != secondElements[0].AsString)
                {
                    result.FirstMessageValues = new List<string> { firstElements[0].AsString };
                    result.SecondMessageValues = new List<string> { secondElements[0].AsString };
                }

                result.AttributesComparisonResult = CompareAttributes(firstElements[0], secondElements[0]);

                return result;
            }
            // For any other counts, including two empty lists, attributes are ignored and only the
            // texts are compared, as multisets regardless of order.
            var firstValues = firstElements.Select(i => i.AsString).ToList();
            var secondValues = secondElements.Select(i => i.AsString).ToList();

            // The sorted lists are compared, so each value must occur as often on both sides, e.g.
            // [a,a,b] equals [a,b,a] but not [a,b,b].
            var sameValues = firstValues.OrderBy(i => i, StringComparer.Ordinal).SequenceEqual(secondValues.OrderBy(i => i, StringComparer.Ordinal));
            if (firstValues.Count == secondValues.Count && sameValues)
            {
                return new XrXpathComparisonResult(xpath, ReconciliationType.Mandatory);
            }

            // On a mismatch both complete lists are reported, not just the differing items; e.g.
            // [a,b] against [a,c] reports [a,b] and [a,c].
            result = new XrXpathComparisonResult(xpath, ReconciliationType.Mandatory)
            {
                FirstMessageValues = firstValues,
                SecondMessageValues = secondValues,
            };
            return result;
        }

        /// <summary>
        /// Attributes are matched by local name only, ignoring namespaces. A value that differs on
        /// a shared name is recorded as (first, second), and a name present on one side only gets
        /// an empty string for the missing side.
        /// </summary>
        public static XrAttributesComparisonResult CompareAttributes(XrElement e1, XrElement e2)
        {
            var result = new XrAttributesComparisonResult();

            // если у обоих элементов нет аттрибутов
            if (!e1.XElement.HasAttributes && !e2.XElement.HasAttributes)
            {
                return result;
            }

            // Имена атрибутов первого элемента
            var a1 = e1.XElement.Attributes().Select(i => i.Name.LocalName);
            // Имена атрибутов второго элемента
            var a2 = e2.XElement.Attributes().Select(i => i.Name.LocalName);

            // Имена атрибутов в пересечении (совпадающие с обоих сторон) множества имен атрибутов элементов
            var match = a1.Intersect(a2);

            // Example: first element a=1 b=2, second a=1 b=3 c=4; here b is recorded as ("2","3")
            // and a is skipped.
            foreach (var attributeName in match)
            {
                var s1 = e1.GetAttributeValue(attributeName);
                var s2 = e2.GetAttributeValue(attributeName);
                if (s1 != s2)
                {
                    result.Differences.Add(attributeName, new Tuple<string, string>(s1, s2));
                }
            }

            // Equal counts with every name shared leave nothing one-sided to report. In the
            // example the counts are 2, 3 and 2, so the code goes on and adds c as ("", "4").
            if (a1.Count() == a2.Count() &&
                a1.Count() == match.Count())
            {
                return result;
            }
            // рассматриваем отсутствующие атрибуты

            var firstSecondNotMatch = a1.Except(a2);
            var secondFirstNotMatch = a2.Except(a1);

            foreach (var name in firstSecondNotMatch)
            {
                result.Differences.Add(name, new Tuple<string, string>(e1.GetAttributeValue(name), ""));
            }
            foreach (var name in secondFirstNotMatch)
            {
                result.Differences.Add(name, new Tuple<string, string>("", e2.GetAttributeValue(name)));
            }

            return result;
        }
    }

    /// <summary>
    /// Вспомогательный класс для накопления пути узла
    /// </summary>
    public class XPath
    {
        public XPath()
        {
            Path = "";
        }

        public string Path { get; set; }

        /// <summary>
        /// The first name is stored as is and later ones are joined with a slash, so Add("a") then
        /// Add("b") gives "a/b"; no leading slash is ever added.
        /// </summary>
        public void Add(string name)
        {
            if (string.IsNullOrEmpty(Path))
            {
                Path += $"{name}";
                return;
            }

            Path += $"/{name}";
        }

        public void Add(XrElement element)
        {
            Add(element.Name);
        }

        /// <summary>
        /// Cuts the path at its last slash, undoing one Add: "a/b/c" becomes "a/b" and "a" becomes
        /// empty. Calls must pair with Add, since removing from an empty path throws.
        /// </summary>
        public void RemoveLast()
        {
            if (string.IsNullOrEmpty(Path))
            {
                throw new ArgumentException("An attempt to remove last element from an empty XPath");
            }

            int index = Path.LastIndexOf("/", StringComparison.Ordinal);

            if (index >= 0)
            {
                Path = Path.Substring(0, index);
            }
            else
            {
                Path = "";
            }
        }

        public override string ToString()
        {
            return Path;
        }

        /// <summary>
        /// Lets an XPath be passed wherever a string is expected, yielding the current path text.
        /// </summary>
        public static implicit operator string(XPath path)
        {
            return path.Path;
        }
    }

    public class XrAttributesComparisonResult
    {
        public XrAttributesComparisonResult()
        {
            Differences = new Dictionary<string, Tuple<string, string>>();
        }

        /// <summary>
        /// Если какие либо аттрибуты были отклонены, то "сообщения не равны" => false
        /// </summary>
        public bool AreEqual => !Differences.Any();

        /// <summary>
        /// Различия атрибутов
        /// </summary>
        public Dictionary<string, Tuple<string, string>> Differences { get; }
    }
}
