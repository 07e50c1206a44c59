/*
 * Holds the records that BuildXPathes fills while walking a schema. ElementAttribute keeps the
 * cardinality, type, bilingual title and spec text, and appinfo flags, and renders them as the
 * bracketed suffix inside xpathProperty. XPathInformation is one result entry: the XML path, XSD
 * path and property path, plus an optional enumeration list. PrefixName carries the namespace
 * prefix and local name that lookups use as keys.
 */
using System;
using System.Xml.XPath;
using System.Collections.Generic;

namespace proccess_xsd_build_xpath
{
    /// <summary>
    /// Flags that GetAttributes sets from xsd:appinfo annotations on a schema node.
    /// </summary>
    public enum AppInfo
    {
        cbr,
        emir,
        lantario,
        skip,
        local_hide,
        JOURNAL
    }

    public class ElementAttribute
    {
        /// <summary>
        /// Cardinality is kept as strings so "unbounded" fits; "1" matches the XSD default when the
        /// attribute is absent.
        /// </summary>
        public string minOcc = "1";
        public string maxOcc = "1";
        public string type;
        public string typeBase;
        public Doc title = new Doc();
        public Doc spec = new Doc();
        public List<AppInfo> appinfo = new List<AppInfo>();

        /// <summary>
        /// skip and local_hide are never written into the ToString suffix, so callers can only
        /// learn them through these two tests.
        /// </summary>
        public bool IsAppInfoSkip()
        {
            return appinfo.Contains(AppInfo.skip);
        }

        public bool IsAppInfoLocalHide()
        {
            return appinfo.Contains(AppInfo.local_hide);
        }

        /// <summary>
        /// Produces the attribute suffix used inside xpathProperty. It always starts with
        /// "@[min=..]", so the emptiness check never fails. "[baseType=..]" is emitted only when
        /// typeBase is set.
        /// </summary>
        public override string ToString()
        {
            string str = "";
            str += string.Format("[min={0}]", minOcc);
            // Example: minOccurs "0", maxOccurs "unbounded", a cbr flag and type "string" give
            // "@[min=0][max=unbounded][ai=cbr][type=string]". A null type still yields "[type=]".
            if (maxOcc != "1")
                str += string.Format("[max={0}]", maxOcc);
            if (appinfo.Contains(AppInfo.cbr))
                str += string.Format("[ai={0}]", "cbr");
            if (appinfo.Contains(AppInfo.emir))
                str += string.Format("[ai={0}]", "emir");
            if (!string.IsNullOrEmpty(typeBase))
                str += string.Format("[baseType={0}]", typeBase);
            str += string.Format("[type={0}]", type);

            if(str != "")
            {
                return "@"+str;
            }

            return str;
        }
        
    }
    
    public class Doc
    {
        public string ru = "empty";
        public string en = "empty";
        /// <summary>
        /// Any language other than ru or en returns the literal "error".
        /// </summary>
        public string GetDoc(string lang)
        {
            switch (lang)
            {
                case Constants.Lang.ru:
                    return ru;
                case Constants.Lang.en:
                    return en;
                default:
                    return "error";
            }
        }
    }

    public class EnumerationItem
    {
        public string value;
        public Doc title;
        public Doc spec;
    }

    public static class Constants
    {
        public static class Lang
        {
            public const string ru = "ru";
            public const string en = "en";
            /// <summary>
            /// XPathInformation.GetDoc joins both languages for this value, but Doc.GetDoc returns
            /// "error" for it.
            /// </summary>
            public const string ruen = "ru/en";
        }
        public static class Source
        {
            public const string title = "title";
            public const string spec = "spec";
            public const string hide = "hide";
            public const string skip = "skip";
        }
    }

    public class XPathInformation
    {
        public string elementName;
        public string elementNs;
        public string elementPrefix;
        public string xpath;
        public string xpath_xsd;
        public string xpathProperty;
        /// <summary>
        /// Counts "/"-separated segments, so an empty path still counts as 1 and
        /// "fpml:trade/fpml:tradeHeader" counts as 2.
        /// </summary>
        public int xpathXsdLenth;
        public int xpathXmlLenth;
        public bool hasChildren;
        public ElementAttribute attributes = new ElementAttribute();
        /// <summary>
        /// Null for built-in types or when no simpleType definition is found; otherwise it holds
        /// one item per xsd:enumeration, possibly none.
        /// </summary>
        public List<EnumerationItem> enumsList;

        /// <summary>
        /// Any lang other than "ru" or "ru/en" falls back to English. An unknown source returns "".
        /// </summary>
        public string GetDoc(string source, string lang)
        {
            if (source == "spec")
            {
                if (lang == "ru")
                {
                    return attributes.spec.ru;

                }
                else if (lang == "ru/en")
                {
                    // Example: with only English documentation present, the result is "empty /
                    // Trade", because Doc defaults to "empty".
                    return attributes.spec.ru + " / " + attributes.spec.en;

                }
                return attributes.spec.en;
            }
            else if (source == "title")
            {
                if (lang == "ru")
                {
                    return attributes.title.ru;

                }
                else if (lang == "ru/en")
                {
                    return attributes.title.ru + " / " + attributes.title.en;
                }
                return attributes.title.en;
            }
            return "";
        }

        /// <summary>
        /// Strips separators to form a compact key. Distinct paths may collide, for example "a/bc"
        /// and "ab/c".
        /// </summary>
        public string GetNormalXpathXsd()
        {
            // Example: "fpml:trade/sequence[1]" becomes "fpmltradesequence1".
            return xpath_xsd.Replace("/", "").Replace(":", "").Replace("[", "").Replace("]", "").Replace(".", "");
        }
    }

    public struct PrefixName
    {
        /// <summary>
        /// Either a key of prefixToSchema or "xsd" for built-in types, which callers treat as
        /// leaves and never look up.
        /// </summary>
        public string prefix;
        public string name;
    }
}
