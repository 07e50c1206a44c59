using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;
using CYVANO.Xml.Extensions;
using CYVANO.Xml.Matching;

namespace CYVANO.Xml.Documents
{
	/// <summary>
	///     Wrapper for XElement
	/// <example>
	///	<code>
	/// var xrElement = (XrElement)xElement;
	/// 	</code>
	///	</example>
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("{LocalName}|{AsString}")]
	public class XrElement : IXrSerializable
	{
		#region Fields

		protected XElement xElement;

		// ReSharper disable once InconsistentNaming
		private readonly XrDocument owner;

		protected bool _changed; //for future use
		private IXmlSchemaInfo _xmlSchemaInfo;
		private ReconciliationType? _reconciliationType;
		private bool? _isHidden;
		private bool boolValue;
		private DateTime dateTimeValue = DateTime.MinValue;
		private int intValue;
		private string _xpath;
		private string _xpathWithoutPrefixes;

		private readonly Dictionary<string, bool> _reconciliationRequiredForDifferentRegulations = new Dictionary<string, bool>();
		private readonly string[] _regulationsAppinfoSource = { "cbr", "rts" };
		private XPathNavigator XPathNavigator { get; set; }

		private static XrLogger Log { get { return XrLogger.Log; } }

		#endregion

		#region Cons

		public XrElement(XElement element)
		{
			xElement = element;
		}

		public XrElement(XElement element, XrDocument owner) : this(element) { this.owner = owner; }

		public XrElement(XName name, string value) : this(new XElement(name, value)) { }

		public XrElement(XName name) : this(new XElement(name)) { }

		protected XrElement(XrElement element) : this(element.XElement, element.owner) { }

		#endregion

		#region Properties
		public virtual XElement XElement { get { return xElement; } }

		public XrElement Parent
		{
			get
			{
				return XElement.Parent == null
					? null : new XrElement(XElement.Parent);
			}
		}

		public bool HasValue { get { return !string.IsNullOrEmpty(xElement.Value); } }
		public bool HasChildren { get { return xElement.HasElements; } }

		public string LocalName { get { return XElement.Name.LocalName; } }

		public string Name { get { return XElement.NameWithNsPrefix(); } }

		/// <summary>
		/// Reads or updates "as-is" Element value from doucment tree
		/// </summary>

		public virtual string AsString
		{
			get
			{
				if (xElement == null) return null;
				return xElement.Value;
			}
			set { if (xElement != null) xElement.Value = value; }
		}

		public virtual DateTime AsDate{
			get
			{
				// AsDate and AsDateTime share one cached value. The text is parsed only while the
				// cache still holds DateTime.MinValue, so later edits through AsString are not
				// seen once a date has been read. A failed parse leaves MinValue, and the next
				// read tries again.
				if (dateTimeValue == DateTime.MinValue)
					DateTime.TryParse(xElement.Value, out dateTimeValue);
				return dateTimeValue;
			}
			set
			{
				dateTimeValue = value;
				// This writes only the date part in xsd:date form, so a time of day set here is
				// dropped from the XML but kept in the cache.
				XElement.Value = dateTimeValue.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			}
		}

		public virtual DateTime AsDateTime
		{
			get
			{
				if (dateTimeValue == DateTime.MinValue)
					DateTime.TryParse(xElement.Value, out dateTimeValue);
				return dateTimeValue;
			}
			set
			{
				dateTimeValue = value;
				// The round-trip "O" format keeps the time, the fractional seconds and the offset
				// or kind, so reading it back gives the same instant.
				XElement.Value = dateTimeValue.ToString("O");
			}
		}

		public bool AsBool
		{
			get
			{
				// If parsing fails, boolValue becomes false. bool.TryParse ignores case, so "True"
				// and "true" both read as true.
				bool.TryParse(AsString, out boolValue);
				return boolValue;
			}
			set
			{
				boolValue = value;
				// This writes lowercase because xsd:boolean only accepts "true" and "false", while
				// bool.ToString gives "True".
				XElement.Value = boolValue.ToString().ToLower();
			}
		}

		public int AsInt
		{
			get
			{
				// Text that is empty or not a number reads as 0, so a missing value cannot be told
				// apart from a real zero.
				int.TryParse(AsString, out intValue);
				return intValue;
			}
			set
			{
				intValue = value;
				XElement.Value = intValue.ToString();
			}
		}

		public IEnumerable<XrElement> Elements { get { return XElement.Elements().Select(element => new XrElement(element)); } }

		/// <summary>
		/// Returns a loaded XmlSchemaInfo that contains information from the validation,
		///	or null if the validator could not infer any information</summary>
		/// <returns>XmlSchemaInfo returns information about the XML schema type of an element or attribute after validation</returns>
		public IXmlSchemaInfo SchemaInfo
		{
			get
			{
				if (_xmlSchemaInfo == null)
				{
					// The schema info is cached on first use. It stays null until the document has
					// been validated with schema info attached, so every schema-based property
					// falls back to its default until then.
					_xmlSchemaInfo = xElement.GetSchemaInfo();
				}
				return _xmlSchemaInfo;
			}
		}

		private XmlSchemaGroup ParentXmlSchemaGroup
		{
			get
			{
				if (SchemaInfo == null) return null;
				// This walks up the schema tree to the nearest enclosing xsd:group. An element
				// declared straight in a complexType gives null.
				var parent = SchemaInfo.SchemaElement?.Parent;
				while (parent != null)
				{
					var group = parent as XmlSchemaGroup;
					if (group != null) return group;
					parent = parent.Parent;
				}
				return null;
			}
		}

		/// <summary>
		/// 
		/// For most FpML elements, minOccurs is set to 0 and its occurrence is specified by the context.
		/// You should not assume that an element is mandatory and that minOccurs=0 actually implies
		/// that the element is optional.
		/// The occurrence of an element should be determined as follows:
		/// context
		/// minOccurs
		///maxOccurs
		///Element Occurrence
		///Comments
		/// compoundX, complexType, group
		///1
		///1
		///Mandatory
		///In a choice substitution group, one element of the chosen substitution group
		///(or its corresponding substituting element) must be present
		///compoundX, complexType, group
		///0
		///1
		///Optional
		///To identify Mandatory elements, make sure to check that:
		/// parent complexType or group has minOccurs=1
		///parent substitution group has minOccurs=1 (in a choice substitution group).
		/// Default is 1            
		///</summary>
		public int MinOccurs
		{
			get
			{
				var minOccurs = SchemaInfo?.SchemaElement?.MinOccurs;
				if (!minOccurs.HasValue)
				{
					// Without schema info the element counts as mandatory.
					return 1;
				}
				return (int)minOccurs.Value;
			}
		}

		/// <summary>
		/// Capped to int.MaxValue, since its meaningles to have a element repeated 2^32
		/// </summary>
		public int MaxOccurs
		{
			get
			{
				var maxOccurs = SchemaInfo?.SchemaElement?.MaxOccurs;
				if (!maxOccurs.HasValue)
				{
					return 1;
				}
				// XmlSchemaParticle reports maxOccurs="unbounded" as Decimal.MaxValue, which would
				// overflow the int cast.
				if (maxOccurs.Value == Decimal.MaxValue) return int.MaxValue;
				return (int)maxOccurs.Value;
			}
		}

		/// <summary>
		/// Hidden feature/element are excluded from comparison but included in grid schema
		/// </summary>
		public bool IsHidden
		{
			get
			{
				if (!_isHidden.HasValue)
				{
					_isHidden = false;

					// The result is cached for the life of this wrapper, so moving the element
					// later does not re-evaluate it.
					var hideAppinfo = GetAppInfo("hide");
					// no appInfo implies show
					if (hideAppinfo == null)
					{
						_isHidden = false; //default
					}
					// appInfo with xpath hides the element only where the xpath matches
					else if (hideAppinfo.Markup != null && hideAppinfo.Markup.Any())
					{
						foreach (var markAppInfo in hideAppinfo.Markup)
						{
							//element hidden if one of the appinfo childs is named "xpath" and its value is found in current xelement xpath
							if (markAppInfo.Name == "xpath" && XPath.Contains(markAppInfo.InnerText)) _isHidden = true;
						}
					}
					// with appinfo without xpath element should be hidden in every regulation
					else
					{
						_isHidden = true;
					}
				}
				return _isHidden.Value;
			}
		}

		public ReconciliationType ReconciliationType
		{
			get
			{
				if (!_reconciliationType.HasValue)
				{
					// This is evaluated once and cached. It depends on MinOccurs, on the appinfo
					// for each source in _regulationsAppinfoSource, and on the parent's schema.
					_reconciliationType = ReconciliationType.NonReconcilable; //default (attributes, averaging, ...)
					if (MinOccurs > 0)
					{
						_reconciliationType = ReconciliationType.Mandatory;
					}
					else
					{
						foreach (var source in _regulationsAppinfoSource)
						{
							var reconcilable = GetAppInfo(source);
							// no appInfo implies not reconciled for this regulation
							if (reconcilable == null)
							{
								// A source is only ever set to true by a matching xpath. If its
								// appinfo has no xpath children, or none of them match, it is left
								// unset, and that counts as false in the Any below.
								_reconciliationRequiredForDifferentRegulations[source] = false;
							}
							else if (reconcilable.Markup != null && reconcilable.Markup.Any())
							{
								foreach (var markAppInfo in reconcilable.Markup)
								{
									//element reconciled for this regulation if one of the appinfo childs is named "xpath" and its value is found in current xelement xpath
									if (markAppInfo.Name == "xpath" && XPath.Contains(markAppInfo.InnerText))
										_reconciliationRequiredForDifferentRegulations[source] = true;
								}
							}
						}
						_reconciliationType = _reconciliationRequiredForDifferentRegulations.Any(i => i.Value)
							? ReconciliationType.Optional : ReconciliationType.NonReconcilable;
					}

					// if the element is laying within an xsd:group and
					// if the parent complexType has the element wrapped in a choice then minOccurs is still "1" 
					// it means exactly one element from the choice group must appear in xml
					var group = ParentXmlSchemaGroup;
					if (group != null && XElement.Parent != null)
					{
						var parentSchemaInfo = XElement.Parent.GetSchemaInfo();
						if (parentSchemaInfo != null)
						{
							var parentSchemaElement = parentSchemaInfo.SchemaElement;
							// Only complex types derived by extension are examined. A parent with
							// a plain sequence or choice keeps the result above.
							var parentComplexType = parentSchemaElement.ElementSchemaType as XmlSchemaComplexType;
							var parentComplexContent = parentComplexType?.ContentModel as XmlSchemaComplexContent;
							var extension = parentComplexContent?.Content as XmlSchemaComplexContentExtension;
							if (extension != null)
							{
								var groupRefs = FindChildGroupRefs(extension.Particle);
								if (groupRefs.Any())
								{
									// The group ref is matched on local name only, and the first
									// matching ref wins.
									var groupRef = groupRefs.FirstOrDefault(i => i.RefName.Name == group.Name);
									if (groupRef != null && groupRef.MinOccurs == 0)
									{
										_reconciliationType = ReconciliationType.Optional;
									}
								}
							}
						}
					}
				}

				return _reconciliationType.Value;
			}
		}

		private IEnumerable<XmlSchemaGroupRef> FindChildGroupRefs(XmlSchemaParticle particle)
		{
			// This collects group refs found at any depth inside nested sequences and choices.
			// Items that are not particles arrive as null and add nothing.
			var result = new List<XmlSchemaGroupRef>();
			var xmlSchemaGroupRef = particle as XmlSchemaGroupRef;
			if (xmlSchemaGroupRef != null)
			{
				result.Add(xmlSchemaGroupRef);
			}
			var sequence = particle as XmlSchemaSequence;
			if (sequence != null)
			{
				foreach (var child in sequence.Items)
				{
					var childXGRefs = FindChildGroupRefs(child as XmlSchemaParticle);
					if (childXGRefs.Any())
					{
						result.AddRange(childXGRefs);
					}
				}
			}
			var choice = particle as XmlSchemaChoice;
			if (choice != null)
			{
				foreach (var child in choice.Items)
				{
					var childXGRefs = FindChildGroupRefs(child as XmlSchemaParticle);
					if (childXGRefs.Any())
					{
						result.AddRange(childXGRefs);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Element xpath
		/// XmlToolkit.NamespaceManager will have to be able to resolve  the prefixes in the XPath Expression returned (see method <see cref="XrElement.SelectElements" />
		/// </summary>
		public string XPath
		{
			get
			{
				// The XPath is built once and cached. It goes from this element up to the root, so
				// it reflects where the element sat on first access. The namespace-declaration,
				// fpmlVersion and actualBuild attributes are left out so the path does not depend
				// on them. All other attributes become an and-joined predicate; for example, an
				// element with id="t1" gives /fpml:trade[@id='t1'].
				if (string.IsNullOrEmpty(_xpath))
				{
					var builder = new StringBuilder();
					var current = xElement;
					while (current != null)
					{
						var name = current.NameWithNsPrefix();
						if (current.HasAttributes)
						{
							var predicateAttributes = (from a in current.Attributes()
													   where
														a.Name.Namespace != XNamespace.Xmlns &&
														a.Name.LocalName != "xmlns" && a.Name.LocalName != "fpmlVersion" && a.Name.LocalName != "actualBuild"
													   select a).ToArray();
							if (predicateAttributes.Any())
							{
								var attribs = new StringBuilder();
								attribs.Append("[");
								for (var i = 0; i < predicateAttributes.Length; i++)
								{
									var attribute = predicateAttributes[i];

									// Only the xsi namespace keeps a prefix on an attribute. Other
									// namespaced attributes are written by local name alone.
									attribs.AppendFormat("@{0}{1}='{2}'",
										(attribute.Name.Namespace.NamespaceName == "http://www.w3.org/2001/XMLSchema-instance" ? "xsi:" : ""),
										attribute.Name.LocalName, attribute.Value
									);
									if (i != predicateAttributes.Length - 1)
									{
										attribs.Append(" and ");
									}
								}
								attribs.Append("]");
								name += attribs;
							}
						}
						// Each step is prepended, so the root ends up first.
						builder.Insert(0, "/" + name);
						current = current.Parent;
					}

					_xpath = builder.ToString();
				}
				return _xpath;
			}
		}

		public string XPathWithoutPrefixes
		{
			get
			{
				if (string.IsNullOrEmpty(_xpathWithoutPrefixes))
				{
					var builder = new StringBuilder();
					var current = xElement;
					while (current != null)
					{
						// This is the same build as XPath, but each step is named with
						// NamespaceWithName instead of the prefix, so it does not rely on
						// XmlToolkit.NamespaceManager to resolve prefixes.
						var name = current.NamespaceWithName();
						if (current.HasAttributes)
						{
							var predicateAttributes = (from a in current.Attributes()
													   where
														a.Name.Namespace != XNamespace.Xmlns &&
														a.Name.LocalName != "xmlns" && a.Name.LocalName != "fpmlVersion"
														&& a.Name.LocalName != "actualBuild"
													   select a).ToArray();
							if (predicateAttributes.Any())
							{
								var attribs = new StringBuilder();
								attribs.Append("[");
								for (var i = 0; i < predicateAttributes.Length; i++)
								{
									var attribute = predicateAttributes[i];

									attribs.AppendFormat("@{0}{1}='{2}'",
										(attribute.Name.Namespace.NamespaceName == "http://www.w3.org/2001/XMLSchema-instance" ? "xsi:" : ""),
										attribute.Name.LocalName, attribute.Value
									);
									if (i != predicateAttributes.Length - 1)
									{
										attribs.Append(" and ");
									}
								}
								attribs.Append("]");
								name += attribs;
							}
						}
						builder.Insert(0, "/" + name);
						current = current.Parent;
					}

					_xpathWithoutPrefixes = builder.ToString();
				}
				return _xpathWithoutPrefixes;
			}
		}

		#endregion

		#region Conversion Operators

		[System.Diagnostics.DebuggerStepThrough]
		public static implicit operator XElement(XrElement xrElement)
		{
			return xrElement.xElement;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public static implicit operator XrElement(XElement xElement)
		{
			return new XrElement(xElement);
		}

		#endregion

		#region Private

		private XrElement GetOrAddFpmlChildElement(string localName, string xpath = "", bool insertAtFirstPlace = false)
		{
			return GetOrAddChildElement(XmlToolkit.fpml, localName, xpath, insertAtFirstPlace);
		}

		private XrElement GetOrAddRtsChildElement(string localName, string xpath = "", bool insertAtFirstPlace = false)
		{
			return GetOrAddChildElement(XmlToolkit.rtsrep, localName, xpath, insertAtFirstPlace);
		}

		private XrElement GetOrAddChildElement(XNamespace ns, string localName, string xpath = "", bool insertAtFirstPlace = false)
		{
			// An xpath, when given, takes priority over the namespace and local name for the
			// lookup.
			var element = string.IsNullOrEmpty(xpath) ? this[ns + localName] : this[xpath];
			if (element == null)
			{
				element = new XElement(ns + localName, "");
				if (string.IsNullOrEmpty(xpath))
				{
					// A new child goes through AddChild*, so the ElementsOrder of this type is
					// applied straight away.
					if (insertAtFirstPlace) AddChildFirst(element);
					else AddChildLast(element);
				}
			}
			return element;
		}

		private void ExtractValueElementsIntoDictionary(XrElement element, Dictionary<string, List<XrElement>> container)
		{
			if (!element.HasChildren)
			{
				// Only leaf elements are collected. Parent elements are walked but never stored,
				// so only leaf values take part in a comparison.
				PutElementInContainer(element, container);
				return;
			}
			if (element.HasChildren)
			{
				foreach (var child in element.XElement.Elements())
				{
					ExtractValueElementsIntoDictionary(child, container);
				}
			}
		}

		private void PutElementInContainer(XrElement element, Dictionary<string, List<XrElement>> container)
		{
			// Leaves are keyed by their full XPath. Repeated siblings with the same name and
			// attributes share one key and are listed in document order.
			var key = element.XPath;
			List<XrElement> elementsAtXPath;
			if (!container.TryGetValue(key, out elementsAtXPath))
			{
				elementsAtXPath = new List<XrElement>();
				container.Add(key, elementsAtXPath);
			}
			elementsAtXPath.Add(element);
		}

		private XmlSchemaAppInfo GetAppInfo(string source)
		{
			var schemaInfo = SchemaInfo;
			if (schemaInfo == null) return null;
			var el = schemaInfo.SchemaElement;
			if (el == null) return null;
			var a = el.Annotation;
			if (a == null) return null;
			var annotations = a.Items;
			if (annotations == null) return null;
			// The source must match exactly, and only the first appinfo with that source is used.
			return annotations.OfType<XmlSchemaAppInfo>().FirstOrDefault(i => i.Source == source);
		}


		/// <summary>
		/// Writes element as XML string
		/// </summary>
		/// <returns></returns>
		public string ToXml()
		{
			return XElement.ToString(SaveOptions.DisableFormatting);
		}

		#endregion

		#region Public

		/// <summary>
		/// XrElement.This["xpath"];
		/// </summary>
		/// <param name="xPath">xPath</param>
		/// <returns>XrElement</returns>
		public XrElement this[string xPath]
		{
			get
			{
				// This returns null both when nothing matches and when the xpath is invalid;
				// SelectElements logs the error and gives null.
				var elements = SelectElements(xPath);

				// Only returns first element
				if (elements != null && elements.Any()) return elements[0];

				return null;
			}
		}

		/// <summary>
		///  XrElement.This[XNmae.Get("fpml:hh")];
		/// </summary>
		/// <param name="xName">XName</param>
		/// <returns>first XrElement</returns>
		public XrElement this[XName xName]
		{
			get
			{
				// The prefix comes from XmlToolkit, so the namespace must be one it knows for the
				// lookup to resolve.
				return this[$"{XmlToolkit.GetPrefixForNamespace(xName.NamespaceName)}:{xName.LocalName}"];
			}
		}


		public byte[] ToByteArray()
		{
			using (var stream = new MemoryStream())
			{
				using (var wrt = XmlWriter.Create(stream))
				{
					XElement.WriteTo(wrt);
					wrt.Flush();
					// The writer is flushed before the buffer is copied, because
					// MemoryStream.ToArray only holds what has been written so far.
					return stream.ToArray();
				}
			}
		}

		public static XrElement Parse(string xml)
		{
			return new XrElement(XElement.Parse(xml));
		}

		public string GetAttributeValue(string name)
		{
			var attr = XElement.Attribute(name);
			return attr != null ? attr.Value : string.Empty;
		}

		public void SetAttributeValue(string name, string value)
		{
			var attr = XElement.Attribute(name);
			if (attr == null)
			{
				XElement.Add(new XAttribute(name, value));
				return;
			}
			attr.Value = value;
		}

		public void RemoveAttributeValue(string name)
		{
			var attr = XElement.Attribute(name);
			if (attr != null) attr.Remove();
		}


		/// <summary>
		/// Selects elemenets from ths instance matching the specified xpath
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public IList<XrElement> SelectElements(string xpath)
		{
			if (XElement == null) return null;

			try
			{
				// The navigator is created once per wrapper and reused for every selection on it.
				if (XPathNavigator == null)
				{
					//IMPORTANT we must calculate NameTable from the element we are selecting against (not from ourr provided Namescpace Manager) 
					//so the performance does not suffer and execution speeds is same as for XElement.XPathSelectElements()
					XPathNavigator = XElement.CreateNavigator(XmlToolkit.NamespaceManager.NameTable);
				}

				var expr = XPathNavigator.Compile(xpath);
				// The compiled expression needs the shared namespace manager to resolve prefixes
				// such as "fpml:".
				expr.SetContext(XmlToolkit.NamespaceManager);

				var nodes = XPathNavigator.Select(expr);
				var results = new List<XrElement>();
				while (nodes.MoveNext())
				{
					var elem = nodes.Current.UnderlyingObject as XElement;
					if (elem != null)
					{
						results.Add(new XrElement(elem, owner));
						continue;
					}

					var attr = nodes.Current.UnderlyingObject as XAttribute;
					// When the xpath selects an attribute, the element that owns it is returned,
					// so "@id" gives this element rather than the attribute. That element is
					// wrapped without the owner.
					if (attr != null)
						results.Add(attr.Parent);
				}

				return results;
			}
			catch (Exception exception)
			{
				Log.Error(exception, $"Failed to select elements at xpath \"{xpath}\"");
			}
			return null;
		}


		public void AddChildFirst(XElement child)
		{
			XElement.AddFirst(child);
			ReorderChildElements();
		}

		protected void AddChildLast(XElement child)
		{
			XElement.Add(child);
			ReorderChildElements();
		}

		/// <summary>
		/// adds child, optionally wrapped in newly created parent elements, after the last child with the specified name
		/// </summary>
		/// <param name="newChild"></param>
		/// <param name="preceedingElementName">child to add after ex. "conf:controlledVocabularyElementAliases"</param>
		/// <param name="parents">XElement to add node to. ex. conf:controlledVocabularyElementGroup</param>
		public void AddChildAfter(XElement newChild, string preceedingElementName, params string[] parents)
		{
			XElement lastAddedParent = null;
			// If no parents are given, the child itself is inserted. Otherwise the outermost new
			// wrapper is inserted and the child goes in the innermost one.
			XElement rootParent = newChild;
			foreach (var parentNode in parents)
			{
				var xPar = parentNode.ToXName();
				if (lastAddedParent == null)
				{
					lastAddedParent = new XElement(xPar);
					rootParent = lastAddedParent;
				}
				else
				{
					var temp = new XElement(xPar);
					lastAddedParent.Add(temp);
					lastAddedParent = temp;
				}
			}

			lastAddedParent?.Add(newChild);

			var preceedingXName = preceedingElementName.ToXName();

			// The new node goes after the last sibling with that name. If there is none, it is
			// appended. In both cases the children are then reordered.
			var preceedingXElement = XElement.Elements().LastOrDefault(i => i.Name == preceedingXName);
			if (preceedingXElement != null)
			{
				preceedingXElement.AddAfterSelf(rootParent);
				ReorderChildElements();
				return;
			}

			AddChildLast(rootParent);

			ReorderChildElements();
		}

		/// <summary>
		/// Derived class overrides by specyfing list ex.:
		/// 
		///  protected override List<string> ElementsOrder { get { return new List<string>{ "a", "b" } ;}}
		/// </summary>

		// ReSharper disable once VirtualMemberNeverOverriden.Global
		protected virtual List<string> ElementsOrder { get { return null; } }

		protected void ReorderChildElements()
		{
			// The order is only enforced when a subclass supplies ElementsOrder with at least two
			// names and this element has at least two children.
			if (ElementsOrder == null) return;
			var order = new string[ElementsOrder.Count];
			if (ElementsOrder != null) ElementsOrder.CopyTo(order);
			if (order.Length <= 1) return;
			if (!XElement.HasElements) return;
			if (XElement.Elements().Count() <= 1) return;
			var elementsNames = XElement.Elements().Select(i => i.Name.LocalName).ToArray();
			// Intersect keeps the ElementsOrder sequence and drops duplicate names, so it lists
			// the names present here in their required order.
			var intersection = order.Intersect(elementsNames).ToArray();
			var architecturalOrder = true;
			var i2 = intersection.GetEnumerator();
			i2.MoveNext();

			foreach (var elementName in elementsNames)
			{
				// Names missing from ElementsOrder have no place in it and are not checked.
				if (!intersection.Contains(elementName)) continue;
				// Siblings with the same name next to each other match the current entry, so
				// repeated elements keep their place.
				if (i2.Current != null && i2.Current.ToString() == elementName) continue;
				var found = false;
				while (i2.MoveNext())
				{
					if (i2.Current.ToString() == elementName)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					architecturalOrder = false;
					break;
				}
			}
			// The children are left untouched when their names already appear in the order given
			// by the intersection.
			if (architecturalOrder) return;

			var elements = XElement.Elements().ToArray();
			foreach (var element in elements)
			{
				element.Remove();
			}
			foreach (var name in intersection)
			{
				// ReSharper disable once AccessToModifiedClosure
				foreach (var element in elements.Where(i => i.Name.LocalName == name))
				{
					// Each re-add calls ReorderChildElements again. This ends because the elements
					// come back in intersection order, so every check passes.
					AddChildLast(element);
				}
			}
			// Children whose names are missing from ElementsOrder go back last, in their order.
			foreach (var element in elements.Where(i => !intersection.Contains(i.Name.LocalName)))
			{
				AddChildLast(element);
			}
		}

		public XrElementComparisonResult CompareTo(XrElement other)
		{
			var ownValues = new Dictionary<string, List<XrElement>>();
			// Both sides are reduced to leaf XPaths mapped to their values. This makes the
			// comparison follow paths and does not depend on sibling order between different
			// paths.
			ExtractValueElementsIntoDictionary(this, ownValues);

			var otherValues = new Dictionary<string, List<XrElement>>();
			ExtractValueElementsIntoDictionary(other, otherValues);

		
			return new XrElementComparisonResult
			{
				Differences = ComparisonHelpers.CompareXpathToValuesDictionaries(ownValues, otherValues)
			};
		}

		#endregion

		#region Static

		protected static XElement WriteNotEmpty(XrElement element, params string[] parents)
		{
			// An element with no text gives null, so nothing is written for it.
			if (string.IsNullOrEmpty(element.AsString)) return null;
			if (!parents.Any()) return element.XElement;

			XElement lastAddedParent = null;
			XElement rootParent = null;
			foreach (var parentNode in parents)
			{
				var xPar = parentNode.ToXName();
				if (lastAddedParent == null)
				{
					lastAddedParent = new XElement(xPar);
					rootParent = lastAddedParent;
				}
				else
				{
					var temp = new XElement(xPar);
					lastAddedParent.Add(temp);
					lastAddedParent = temp;
				}
			}
			// The element is placed inside the innermost of the newly created parents. The
			// outermost one is returned; for example, parents "a","b" give <a><b>element</b></a>.
			lastAddedParent.Add(element.XElement);

			return rootParent;
		}

		public static XElement fpml(string elementLocalName, params object[] value)
		{
			return new XElement(XmlToolkit.fpml + elementLocalName, value);
		}

		public static XElement fpml(string elementLocalName)
		{
			return new XElement(XmlToolkit.fpml + elementLocalName, "");
		}

		public static XrElement fpml(XrElement parent, string localName, string xpath = "", bool insertAtFirstPlace = false)
		{
			// Without a parent, this gives a new element that is not attached to any tree.
			return parent?.GetOrAddFpmlChildElement(localName, xpath, insertAtFirstPlace) ?? fpml(localName);
		}

        public static XrElement rtsrep(XrElement parent, string localName, string xpath = "", bool insertAtFirstPlace = false)
        {
            return parent?.GetOrAddRtsChildElement(localName, xpath, insertAtFirstPlace) ?? rtsrep(localName);
        }

        public static XElement rtsrep(string elementLocalName, params object[] value)
        {
            return new XElement(XmlToolkit.rtsrep + elementLocalName, value);
        }

        public static XElement rtsrep(string elementLocalName)
        {
            return new XElement(XmlToolkit.rtsrep + elementLocalName, "");
        }


        protected static XName BuildName(string localElementName, XNamespace ns)
		{
			var nspace = ns ?? XmlToolkit.fpml;
			// An empty name falls back to "party", and a null namespace falls back to FpML.
			var name = string.IsNullOrEmpty(localElementName) ? "party" : localElementName;
			return nspace + name;
		}

		#endregion

		#region object overrides

		/// <summary>
		/// Hashing child elements
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// XOR makes the hash independent of the order of children and attributes. Two
			// identical children cancel each other out.
			var hash = -1;

			hash ^= LocalName.GetHashCode();

			var attributes = GetHashableAttributes();
			if (attributes != null && attributes.Any())
			{
				foreach (var attribute in attributes)
				{
					hash ^= attribute.Name.LocalName.GetHashCode();
					hash ^= attribute.Value.GetHashCode();
				}
			}

			if (!HasChildren)
			{
				var value = AsString;
				if (!string.IsNullOrEmpty(value))
				{
					// The local name is XORed in again together with the value, so a leaf's name
					// and value both affect the hash.
					hash ^= (value.GetHashCode() ^ LocalName.GetHashCode());
				}
				return hash;
			}

			foreach (var element in Elements)
			{
				hash ^= element.GetHashCode();
			}

			return hash;
		}

		protected IEnumerable<XAttribute> GetHashableAttributes()
		{
			if (XElement.HasAttributes)
			{
				// partyRoleScheme and namespace declarations are left out, so elements that differ
				// only in these hash the same.
				return XElement.Attributes().Where(i =>
						i.Name.Namespace != XNamespace.Xmlns &&
						i.Name.LocalName != "xmlns" &&
						i.Name.LocalName != "partyRoleScheme"
					);
			}
			return null;
		}

		#endregion
	}
}
