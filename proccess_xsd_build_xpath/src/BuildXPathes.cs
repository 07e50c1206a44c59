/*
 * Walks an XML Schema document that holds several xsd:schema sections and flattens it into a list
 * of XPathInformation records, one for each element, group reference, sequence or choice reached.
 * Build stores its arguments in static fields, fills the prefix and namespace maps once, and
 * selects the start nodes. ProcessNode and ProcessXsd then call each other recursively.
 * ProcessNode handles one schema particle and extends three paths: the instance path, the
 * schema-structure path and a property path carrying attribute text. ProcessXsd visits the visible
 * child particles. Type, ref, base and group names are resolved by searching the schema section
 * mapped to their prefix. All records go into one shared static list, which each Build clears and
 * copies on return.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Linq;

namespace proccess_xsd_build_xpath
{
    public class BuildXPathes
    {
        /// <summary>
        /// Maps a prefix to an XPath predicate that selects its xsd:schema section(s). It is used
        /// as "//{predicate}/..." to find named global definitions, and "fpml" matches two target
        /// namespaces through its "or".
        /// </summary>
        private static Dictionary<string, string> prefixToSchema = new Dictionary<string, string>();
        /// <summary>
        /// Maps a target namespace to the prefix written into every path step. A namespace absent
        /// here makes the dictionary indexer throw KeyNotFoundException wherever a path or lookup
        /// is formed.
        /// </summary>
        private static Dictionary<string, string> nsToPrefix = new Dictionary<string, string>();
        /// <summary>
        /// Binds the "xsd" prefix used in every query string; node names are still matched
        /// literally as "xsd:...", so the schema text must use that prefix.
        /// </summary>
        private static XmlNamespaceManager nsmanager;
        /// <summary>
        /// Accumulator shared by every recursive call; AddNewXPath is the only place that appends
        /// to it.
        /// </summary>
        private static List<XPathInformation> xpathes = new List<XPathInformation>();
        /// <summary>
        /// Navigator over the whole document; Build moves it onto the root element before
        /// StartXPath is evaluated.
        /// </summary>
        private static XPathNavigator fullSchemeNavigator;
        /// <summary>
        /// Prefix that ChangeType gives to redirected types; the value "rtsotc" selects a different
        /// redirection table.
        /// </summary>
        private static string defaultRtsPrefix;
        /// <summary>
        /// Names of substitution-group members that may replace a head element whose name contains
        /// "product".
        /// </summary>
        private static List<string> substitutionProduct;
        /// <summary>
        /// Paths at which traversal stops. Elements compare against the instance path and
        /// sequence/choice against the schema-structure path.
        /// </summary>
        private static List<string> exceptionXPathes;
        /// <summary>
        /// Guards Initialization, because a second round of Dictionary.Add with the same keys would
        /// throw ArgumentException.
        /// </summary>
        public static bool isIni = false;


        public static List<XPathInformation> Build(XmlDocument FullSchema, string DefaultRtsPrefix, string StartXPath, List<string> SubstitutionProduct, List<string> ExceptionXPathes)
        {
            // The fields are set before Initialization because the namespace manager is built from
            // this navigator's NameTable.
            fullSchemeNavigator = FullSchema.CreateNavigator();
            defaultRtsPrefix = DefaultRtsPrefix;
            substitutionProduct = SubstitutionProduct;
            exceptionXPathes = ExceptionXPathes;
            Initialization();
            // StartXPath is evaluated relative to the document's root element, not the document
            // node.
            fullSchemeNavigator.MoveToChild(XPathNodeType.Element);
            XPathNodeIterator nodes = fullSchemeNavigator.Select(StartXPath, nsmanager);
            // Clearing happens here, so records from an earlier Build are dropped before the new
            // start nodes are processed.
            xpathes.Clear();
            foreach (XPathNavigator node in nodes)
            {
                Console.WriteLine(string.Format("Proccess node: {0}", node.SelectSingleNode("@name")));
                // A failure in one start node is logged and the loop continues with the next;
                // records added before the failure stay in the list.
                try
                {
                    ProcessNode(node);
                }
                catch (System.Exception e)
                {
                    Console.WriteLine(string.Format("Exception: {0} /n {1}", e.Message, e.StackTrace));
                }
            }
            // Returns a copy, so the next Build's Clear does not empty a list the caller already
            // holds.
            return xpathes.ToList();
        }

        private static void Initialization()
        {
            if (!isIni)
            {
                // One prefix covers two target namespaces, so lookups under "fpml" search both
                // sections and return the first match in document order.
                prefixToSchema.Add("fpml", "xsd:schema[@targetNamespace='http://www.fpml.org/FpML-5/recordkeeping' or @targetNamespace='http://www.fpml.org/FpML-5/confirmation']");
                prefixToSchema.Add("fpmlext", "xsd:schema[@targetNamespace='http://www.fpml.org/FpML-5/ext']");
                prefixToSchema.Add("rtsrep", "xsd:schema[@targetNamespace='http://www.fpml.ru/repository']");
                prefixToSchema.Add("rtsotc", "xsd:schema[@targetNamespace='http://www.fpml.ru/otc-system']");
                prefixToSchema.Add("old", "xsd:schema[@targetNamespace='http://www.lantario.ru/repository/fpml-5.4']");

                nsToPrefix.Add("http://www.fpml.org/FpML-5/recordkeeping", "fpml");
                nsToPrefix.Add("http://www.fpml.org/FpML-5/confirmation", "fpml");
                nsToPrefix.Add("http://www.fpml.org/FpML-5/ext", "fpmlext");
                nsToPrefix.Add("http://www.fpml.ru/repository", "rtsrep");
                nsToPrefix.Add("http://www.fpml.ru/otc-system", "rtsotc");
                nsToPrefix.Add("http://www.lantario.ru/repository/fpml-5.4", "old");

                // Built only on the first call; later Builds reuse this manager together with the
                // NameTable of the first document.
                nsmanager = new XmlNamespaceManager(fullSchemeNavigator.NameTable);
                nsmanager.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
            }
            isIni = true;
        }

        /// <summary>
        /// Processes every visible direct child particle of node with the given paths and returns
        /// whether node has any non-hidden xsd:element descendant at any depth.
        /// </summary>
        private static bool ProcessXsd(XPathNavigator node, string xpath = "", string xpath_xsd = "", string xpath_property = "", string ref_att = "")
        {
            try
            {
                // A child is skipped only when its appinfo with source 'hide' has no child
                // elements. Hide entries that list locations are kept here and later flagged as
                // local_hide by GetAttributes.
                XPathNodeIterator nodes = node.Select("./*[name()='xsd:simpleContent' or name()='xsd:complexContent' or name()='xsd:element' or name()='xsd:sequence' or name()='xsd:group' or name()='xsd:choice' or name()='xsd:extension' or name()='xsd:attribute' ]" +
                    "[not(./xsd:annotation/xsd:appinfo[@source='hide' and not(child::*)])]", nsmanager);
                // This test is stricter than the child filter: any hide appinfo excludes an
                // element, whether or not it has children.
                var hasChildren = node.Select(".//*[name()='xsd:element']" +
                    "[not(./xsd:annotation/xsd:appinfo[@source='hide'])]", nsmanager).Count > 0;

                foreach (XPathNavigator item in nodes)
                {
                    ProcessNode(item, xpath, xpath_xsd, xpath_property, ref_att);
                }

                return hasChildren;
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Exception {0} \n {1}", e.Message, e.StackTrace);
            }
            
            // Reached only after an exception; records added by children before the failure remain
            // in the list.
            return false;
        }

        /// <summary>
        /// Appends one record and returns the property path extended by this node, so callers can
        /// pass it down to the node's children.
        /// </summary>
        private static string AddNewXPath(XPathNavigator node, string elementName, string elementNs, string xpath, string xpath_xsd, string xpath_property, string ref_att = "")
        {
            ElementAttribute attributes = GetAttributes(node, xpath);
            string newXpathProperty = xpath_property;

            if (xpath_property == "")
            {
                // For example, an element named trade in the recordkeeping namespace with an empty
                // incoming property path gives "fpml:trade" followed by the text of
                // attributes.ToString() and ref_att.
                newXpathProperty = string.Format(@"{0}:{1}{2}{3}", nsToPrefix[elementNs], elementName, attributes.ToString(), ref_att);
            }
            else
            {
                newXpathProperty += string.Format(@"/{0}:{1}{2}{3}", nsToPrefix[elementNs], elementName, attributes.ToString(), ref_att);
            }
            
            xpathes.Add(new XPathInformation()
            {
                attributes = attributes,
                elementName = elementName,
                elementPrefix = nsToPrefix[elementNs],
                elementNs = elementNs,
                xpath = xpath,
                xpath_xsd = xpath_xsd,
                xpathProperty = newXpathProperty,
                xpathXmlLenth = xpath.Split('/').Count(),
                xpathXsdLenth = xpath_xsd.Split('/').Count(),
                enumsList = GetEnumerationItemList(node)
            });
            return newXpathProperty;
        }

        /// <summary>
        /// Handles one schema node by its prefixed name, updates the paths for it, and then always
        /// falls through to ProcessXsd on the node's own children at the end.
        /// </summary>
        private static void ProcessNode(XPathNavigator node, string xpath = "", string xpath_xsd = "", string xpath_property = "", string ref_att = "")
        {
            // The prefix for this node comes from the target namespace of the enclosing
            // xsd:schema, not from the node itself.
            string elementNs = node.SelectSingleNode("ancestor::xsd:schema/@targetNamespace", nsmanager).Value;
            switch (node.Name)
            {
                case "xsd:extension":
                    var extBase = node.SelectSingleNode("@base");
                    var extPnBase = GetPrefixAndName(node, extBase.Value);
                    // A built-in base such as xsd:string has no definition to expand. Any other
                    // base has its named global definition's children processed with unchanged
                    // paths, so inherited content appears at the derived type's level.
                    if (extPnBase.prefix != "xsd")
                    ProcessXsd(node.SelectSingleNode(string.Format(@"//{0}/*[@name='{1}']", prefixToSchema[extPnBase.prefix], extPnBase.name), nsmanager), xpath, xpath_xsd, xpath_property, ref_att);
                    break;
                case "xsd:element":
                    var elementType = node.SelectSingleNode("@type");
                    if (elementType != null)
                    {
                        var elementAbstract = node.SelectSingleNode("@abstract");
                        var elementName = node.SelectSingleNode("@name");

                        // This check uses the incoming path, before this element's step is
                        // appended, so it also stops abstract heads and their substitution
                        // members.
                        if (elementName.Value == "futures" || exceptionXPathes.Contains(xpath) || elementName.Value == "formula"
                            || xpath.Contains("/fpml:basket/fpml:basketConstituent/fpml:basket/"))
                        {
                            return;
                        }
                        else if (elementAbstract != null && elementAbstract.Value == "true")
                        {
                            // An abstract head is never emitted itself. Each non-hidden
                            // substitution-group member is emitted at the same path instead. A
                            // member names the head with or without a prefix.
                            foreach (XPathNavigator itemElement
                                in node.Select(string.Format("//xsd:schema/xsd:element[@substitutionGroup='{0}' or substring-after(@substitutionGroup,':')='{0}']" +
                                "[not(./xsd:annotation/xsd:appinfo[@source='hide' and not(child::*)])]", elementName.Value), nsmanager))
                            {
                                string item_element_name = itemElement.SelectSingleNode("@name").Value;
                                // Under a head whose name contains "product", only members listed
                                // in substitutionProduct are expanded. Under any other head, every
                                // visible member is expanded.
                                if (elementName.Value.Contains("product") && substitutionProduct.Contains(item_element_name))
                                {
                                    ProcessNode(itemElement, xpath, xpath_xsd, xpath_property, ref_att);
                                }
                                else if (!elementName.Value.Contains("product"))
                                {
                                    ProcessNode(itemElement, xpath, xpath_xsd, xpath_property, ref_att);
                                }
                            }
                        }
                        else
                        {
                            // Both paths gain the same "prefix:name" step. The schema-structure
                            // path also keeps the sequence, choice and group steps that the
                            // instance path lacks.
                            xpath = ConstructXPath(xpath, elementNs, elementName.Value);
                            xpath_xsd = ConstructXPath(xpath_xsd, elementNs, elementName.Value);
                            // Checked again with the extended path, so an exception entry that
                            // names this element itself takes effect. The EndsWith test also stops
                            // the nested basket element itself, not only its descendants.
                            if (elementName.Value == "futures" || exceptionXPathes.Contains(xpath) || elementName.Value == "formula"
                                || xpath.Contains("/fpml:basket/fpml:basketConstituent/fpml:basket/") || xpath.EndsWith("/fpml:basket/fpml:basketConstituent/fpml:basket"))
                            {
                                return;
                            }
                            var pnType = GetPrefixAndName(node, elementType.Value);
                            // The resolved type may be redirected to a definition under
                            // defaultRtsPrefix before its content is searched.
                            pnType = ChangeType(pnType);
                            // From here the property path includes this element, and it is passed
                            // to the type's children.
                            xpath_property = AddNewXPath(node, elementName.Value, elementNs, xpath, xpath_xsd, xpath_property, ref_att);

                            if (pnType.prefix == "xsd")
                            {
                                // A built-in type has no named definition; the break still leads
                                // to ProcessXsd on the element's own inline children.
                                break;
                            }
                            else
                            {
                                try
                                {
                                    // ref_att is not passed on, so the type's children start with
                                    // an empty ref_att.
                                    ProcessXsd(node.SelectSingleNode(String.Format(@"//{0}/*[@name='{1}']", prefixToSchema[pnType.prefix], pnType.name), nsmanager), xpath, xpath_xsd, xpath_property);
                                }
                                catch (System.Exception e)
                                {
                                    Console.WriteLine("Exception {0} \n {1} \n {2}", e.Message, e.StackTrace, pnType.prefix);
                                }
                                break;
                            }
                        }
                    }
                    else if (node.SelectSingleNode("@ref") != null)
                    {
                        string refName = node.SelectSingleNode("@ref").Value;
                        var pnRef = GetPrefixAndName(node, refName);
                        // The referencing node carries the cardinality and annotations at the
                        // point of use. They are rendered to text here and attached to the
                        // referenced global element's record as ref_att.
                        ElementAttribute attr = GetAttributes(node, xpath);
                        // The paths are not extended here; the referenced global element's own
                        // branch appends its name.
                        ProcessNode(node.SelectSingleNode(String.Format(@"//{0}/xsd:element[@name='{1}']", prefixToSchema[pnRef.prefix], pnRef.name), nsmanager), xpath, xpath_xsd, xpath_property, attr.ToString());
                        break;
                    }
                    else if (elementType == null)
                    {
                        // An element without type or ref, such as one with an inline complexType
                        // or simpleType, is recorded by name.
                        var elementName = node.SelectSingleNode("@name");
                        if (elementName != null)
                        {
                            xpath = ConstructXPath(xpath, elementNs, elementName.Value);
                            xpath_xsd = ConstructXPath(xpath_xsd, elementNs, elementName.Value);
                            // The returned property path is discarded, so the inline children
                            // processed at the end extend the parent's property path, though their
                            // instance paths include this element.
                            AddNewXPath(node, elementName.Value, elementNs, xpath, xpath_xsd, xpath_property, ref_att);
                        }
                    }
                    break;
                case "xsd:group":
                    var groupRef = node.SelectSingleNode("@ref");
                    var groupPn = GetPrefixAndName(node, groupRef.Value);

                    
                    // A group adds no instance element, so only the schema-structure path changes.
                    // For example, a reference to fpml:PartyGroup appends "group[PartyGroup]".
                    xpath_xsd = string.Format(@"{0}/{1}[{2}]", xpath_xsd, node.LocalName, groupPn.name);
                    xpath_property = AddNewXPath(node, "group", elementNs, xpath, xpath_xsd, xpath_property, ref_att);
                    // The group definition's particles are processed with the extended paths;
                    // afterwards, the reference node's own children are processed as well.
                    ProcessXsd(node.SelectSingleNode(String.Format(@"//{0}/xsd:group[@name='{1}']", prefixToSchema[groupPn.prefix], groupPn.name), nsmanager), xpath, xpath_xsd, xpath_property, ref_att);
                    break;
                case "xsd:sequence":
                case "xsd:choice":

                    int position = GetNodePosition(node);
                    // The step is indexed by position, for example the second choice among its
                    // siblings gives "choice[2]". Inside an extension, the count continues from
                    // the base types, as computed in GetNodePosition.
                    xpath_xsd = string.Format(@"{0}/{1}[{2}]", xpath_xsd, node.LocalName, position);

                    if (exceptionXPathes.Contains(xpath_xsd))
                    {
                        return;
                    }

                    xpath_property = AddNewXPath(node, node.LocalName, elementNs, xpath, xpath_xsd, xpath_property, ref_att);
                    break;
            }

            // simpleContent, complexContent and attribute nodes have no case of their own, so they
            // only pass their children through here. ref_att is not forwarded.
            ProcessXsd(node, xpath, xpath_xsd, xpath_property);
        }

        /// <summary>
        /// Redirects certain type names to definitions in the defaultRtsPrefix schema section. When
        /// that prefix is "rtsotc", only RelatedParty is redirected.
        /// </summary>
        private static PrefixName ChangeType(PrefixName changedType)
        {
            if (defaultRtsPrefix == "rtsotc")
            {
                var changedTypeName = changedType.name;
                if (changedTypeName == "RelatedParty")
                {
                    return new PrefixName { name = "RelatedParty", prefix = defaultRtsPrefix };
                }
                return changedType;
            }
            switch (changedType.name)
            {
                case "FxAmericanExercise":
                    // For example, fpml:FxAmericanExercise with default prefix "rtsrep" becomes
                    // rtsrep:FxBermudaExercise, so a different type's content is expanded under
                    // that element.
                    return new PrefixName { name = "FxBermudaExercise", prefix = defaultRtsPrefix };
                case "FxDigitalAmericanExercise":
                    return new PrefixName { name = "FxDigitalBermudaExercise", prefix = defaultRtsPrefix };
                case "RepoTransactionLeg":
                    return new PrefixName { name = "RepoTransactionLeg", prefix = defaultRtsPrefix };
                case "Repo":
                    return new PrefixName { name = "Repo", prefix = defaultRtsPrefix };
                case "CollateralValuation":
                    return new PrefixName { name = "CollateralValuation", prefix = defaultRtsPrefix };
                case "ForwardRepoTransactionLeg":
                    return new PrefixName { name = "ForwardRepoTransactionLeg", prefix = defaultRtsPrefix };
                default:
                    return changedType;
            }
        }

        /// <summary>
        /// Splits a QName into prefix and local name. An unprefixed name takes the prefix of the
        /// target namespace of the schema section containing node.
        /// </summary>
        private static PrefixName GetPrefixAndName(XPathNavigator node, string param)
        {
            PrefixName pn = new PrefixName();
            string elementNs = node.SelectSingleNode("ancestor::xsd:schema/@targetNamespace", nsmanager).Value;
            pn.prefix = nsToPrefix[elementNs];
            if (param.Contains(':'))
            {
                // For example, "fpml:Trade" gives prefix "fpml". Unprefixed "Trade" inside the ext
                // namespace section keeps "fpmlext" with the name "Trade".
                pn.prefix = param.Split(':')[0];
            }

            pn.name = param.Replace(pn.prefix + ":", "");
            return pn;
        }

        /// <summary>
        /// Reads the cardinality defaults "1"/"1" unless the attributes are present. Appinfo flags
        /// for cbr, emir and lantario apply only when one of their xpath entries equals the current
        /// path exactly.
        /// </summary>
        private static ElementAttribute GetAttributes(XPathNavigator element, string xpath)
        {
            ElementAttribute attr = new ElementAttribute();
            foreach (XPathNavigator item in element.Select("@*[name()='minOccurs' or name()='maxOccurs']", nsmanager))
            {
                if (item.Name == "minOccurs")
                {
                    attr.minOcc = item.Value;
                }
                else if (item.Name == "maxOccurs")
                {
                    attr.maxOcc = item.Value;
                }
            }
            // Each documentation text is looked up by source and language; a missing entry leaves
            // the ElementAttribute default in place.
            XPathNavigator node = element.SelectSingleNode(string.Format("xsd:annotation/xsd:documentation[@source='{0}' and @xml:lang='{1}']",
                Constants.Source.spec, Constants.Lang.ru), nsmanager);
            if (node != null)
            {
                attr.spec.ru = node.Value;
            }
            node = element.SelectSingleNode(string.Format("xsd:annotation/xsd:documentation[@source='{0}' and @xml:lang='{1}']",
                Constants.Source.spec, Constants.Lang.en), nsmanager);
            if(node != null)
            {
                attr.spec.en = node.Value;
            }
            node = element.SelectSingleNode(string.Format("xsd:annotation/xsd:documentation[@source='{0}' and @xml:lang='{1}']",
                Constants.Source.title, Constants.Lang.ru), nsmanager);
            if (node != null)
            {
                attr.title.ru = node.Value;
            }
            node = element.SelectSingleNode(string.Format("xsd:annotation/xsd:documentation[@source='{0}' and @xml:lang='{1}']",
                Constants.Source.title, Constants.Lang.en), nsmanager);
            if (node != null)
            {
                attr.title.en = node.Value;
            }
            if (element.SelectSingleNode(string.Format(@"xsd:annotation/xsd:appinfo[@source='cbr']/*[local-name()='xpath' and .='{0}']", xpath), nsmanager) != null)
            {
                attr.appinfo.Add(AppInfo.cbr);
            }
            if (element.SelectSingleNode(string.Format(@"xsd:annotation/xsd:appinfo[@source='emir']/*[local-name()='xpath' and .='{0}']", xpath), nsmanager) != null)
            {
                attr.appinfo.Add(AppInfo.emir);
            }
            if (element.SelectSingleNode(string.Format(@"xsd:annotation/xsd:appinfo[@source='lantario']/*[local-name()='xpath' and .='{0}']", xpath), nsmanager) != null)
            {
                attr.appinfo.Add(AppInfo.lantario);
            }
            if (element.SelectSingleNode(string.Format(@"xsd:annotation/xsd:appinfo[@source='skip']", xpath), nsmanager) != null)
            {
                attr.appinfo.Add(AppInfo.skip);
            }
            if (element.SelectSingleNode(@"xsd:annotation/xsd:appinfo[@source='JOURNAL']", nsmanager) != null)
            {
                attr.appinfo.Add(AppInfo.JOURNAL);
            }
            // Here the stored entry only has to be contained in the current path. An entry
            // "fpml:trade" therefore also matches "fpml:trade/fpml:tradeHeader", unlike the exact
            // cbr, emir and lantario checks above.
            if (element.SelectSingleNode(string.Format(@"xsd:annotation/xsd:appinfo[@source='hide']/*[local-name()='locations']/*[local-name()='xpath' and contains('{0}', .)]", xpath), nsmanager) != null)
            {
                attr.appinfo.Add(AppInfo.local_hide);
            }
            string elementNs = element.SelectSingleNode("ancestor::xsd:schema/@targetNamespace", nsmanager).Value;
            var elementType = element.SelectSingleNode("@type", nsmanager);
            if (elementType != null)
            {
                // The prefix of an unprefixed type is set from the schema section containing the
                // element.
                var pn = GetPrefixAndName(element, elementType.Value);

                if (!elementType.Value.Contains(":"))
                {
                    pn.prefix = nsToPrefix[elementNs];
                }
                if (pn.prefix != "xsd")
                {
                    // Takes the first @base found at any depth under the named definition, from an
                    // extension or a restriction. For example, a restriction of xsd:string stores
                    // "string".
                    var typeExtBase = fullSchemeNavigator.SelectSingleNode(string.Format(@"//{0}/xsd:*[@name='{1}']//xsd:*/@base", prefixToSchema[pn.prefix], pn.name), nsmanager);
                    if(typeExtBase != null)
                    {
                        attr.typeBase = typeExtBase.Value.Replace(@"xsd:", "");
                    }
                }

                // Only the "xsd:" prefix is removed, so "xsd:date" becomes "date" while
                // "fpml:Party" stays as written.
                attr.type = elementType.Value.Replace(@"xsd:", "");

            }
            return attr;
        }

        /// <summary>
        /// Returns enumeration values with their spec and title texts. Built-in types, complex
        /// types and elements without enumerations give null; a restriction with no enumeration
        /// entries gives an empty list.
        /// </summary>
        private static List<EnumerationItem> GetEnumerationItemList(XPathNavigator node)
        {
            var nodeType = node.SelectSingleNode("@type");
            if (nodeType != null)
            {
                var pn = GetPrefixAndName(node, nodeType.Value);
                if (pn.prefix == "xsd")
                {
                    return null;
                }
                // Only a named simpleType qualifies; for a complexType this finds nothing and the
                // method returns null.
                XPathNavigator typeNode = node.SelectSingleNode(String.Format(@"//{0}/xsd:simpleType[@name='{1}']", prefixToSchema[pn.prefix], pn.name), nsmanager);
                if (typeNode != null)
                {
                    var items = typeNode.Select(".//xsd:enumeration", nsmanager);
                    if (items == null)
                    {
                        return null;
                    }
                    List<EnumerationItem> enumsList = new List<EnumerationItem>();
                    foreach (XPathNavigator item in items)
                    {
                        var value = item.SelectSingleNode("@value").Value;
                        // GetDocumentation searches below the enumeration node and fills in
                        // placeholder text when a language is missing.
                        enumsList.Add(new EnumerationItem { value = value, spec = GetDocumentation(item, Constants.Source.spec), title = GetDocumentation(item, Constants.Source.title) });
                    }
                    return enumsList;
                }
            }
            else
            {
                // An untyped element is checked for an inline simpleType restriction instead.
                if (node.SelectSingleNode("./xsd:simpleType/xsd:restriction", nsmanager) != null)
                {
                    var items = node.Select("./xsd:simpleType/xsd:restriction/xsd:enumeration", nsmanager);
                    if (items == null)
                    {
                        return null;
                    }
                    List<EnumerationItem> enumsList = new List<EnumerationItem>();
                    foreach (XPathNavigator item in items)
                    {
                        var value = item.SelectSingleNode("@value").Value;
                        enumsList.Add(new EnumerationItem { value = value, spec = GetDocumentation(item, Constants.Source.spec), title = GetDocumentation(item, Constants.Source.title) });
                    }
                    return enumsList;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends one "prefix:name" step. For example, "" with name "trade" gives "fpml:trade",
        /// and a second call with "tradeHeader" gives "fpml:trade/fpml:tradeHeader".
        /// </summary>
        private static string ConstructXPath(string xpath, string targetNs, string element_name)
        {
            string construct = string.Format("{0}:{1}", nsToPrefix[targetNs], element_name);
            if (xpath != "")
            {
                xpath = xpath + "/" + construct;
            }
            else
            {
                xpath += construct;
            }

            return xpath;
        }

        private static Doc GetDocumentation(XPathNavigator node, string source)
        {
            // Defaults are text made of "no", the language constant and the source, so callers
            // always receive both strings.
            string ruDoc = "no " + Constants.Lang.ru + " " + source;
            string enDoc = "no " + Constants.Lang.en + " " + source;
            // The search goes through all descendants, so the first matching documentation
            // anywhere below node is used.
            var ruSchemaDocumentation = node.SelectSingleNode(string.Format(@".//xsd:documentation[@source='{0}' and @xml:lang='{1}']", source, Constants.Lang.ru), nsmanager);
            var enSchemaDocumentation = node.SelectSingleNode(string.Format(@".//xsd:documentation[@source='{0}' and @xml:lang='{1}']", source, Constants.Lang.en), nsmanager);
            if (ruSchemaDocumentation != null)
            {
                ruDoc = ruSchemaDocumentation.Value;
            }
            if(enSchemaDocumentation != null)
            {
                enDoc = enSchemaDocumentation.Value;
            }
            return new Doc { ru = ruDoc, en = enDoc };
        }

        /// <summary>
        /// Returns the 1-based index of a sequence or choice among same-named siblings. Inside an
        /// extension, it adds the count of that particle kind in the base type chain.
        /// </summary>
        private static int GetNodePosition(XPathNavigator node)
        {
            var extNode = node.SelectSingleNode(@"parent::xsd:extension", nsmanager);

            if (extNode != null)
            {
                var extBase = extNode.SelectSingleNode("@base");
                var extPn = GetPrefixAndName(extNode, extBase.Value);
                var complexType = extNode.SelectSingleNode(string.Format("//{0}/xsd:complexType[@name='{1}']",prefixToSchema[extPn.prefix] ,extPn.name), nsmanager);

                if(complexType != null)
                {
                    // For example, a base type with one sequence and an extension whose first
                    // sequence has no preceding siblings gives 0 + 1 + 1 = 2, so it becomes
                    // "sequence[2]".
                    return node.Select(String.Format("preceding-sibling::{0}", node.Name), nsmanager).Count + 
                        TypeNodeCount(complexType, node.Name) + 1;
                }
            }

            return node.Select(String.Format("preceding-sibling::{0}", node.Name), nsmanager).Count + 1;
        }

        /// <summary>
        /// Counts all descendants named nodeName in the type, nested ones included. It then adds
        /// the same count for the base type of the first extension found, recursively along the
        /// chain.
        /// </summary>
        private static int TypeNodeCount(XPathNavigator nodeOfType, string nodeName)
        {
            var extNode = nodeOfType.SelectSingleNode(@".//xsd:extension", nsmanager);

            if (extNode != null)
            {
                var extBase = extNode.SelectSingleNode("@base");
                var extPn = GetPrefixAndName(extNode, extBase.Value);
                var complexType = extNode.SelectSingleNode(string.Format("//{0}/xsd:complexType[@name='{1}']", prefixToSchema[extPn.prefix], extPn.name), nsmanager);
                if (complexType != null)
                {
                    return nodeOfType.Select(String.Format(".//{0}", nodeName), nsmanager).Count + TypeNodeCount(complexType, nodeName);
                }
            }


            // Without an extension, or when the base is not found as a complexType, the chain ends
            // with this type's own count.
            return nodeOfType.Select(String.Format(".//{0}", nodeName), nsmanager).Count;
        }
    }
}
