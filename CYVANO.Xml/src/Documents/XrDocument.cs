/*
 * Wraps an XDocument parsed from a string or byte array and answers XPath queries over it through
 * a cached navigator, wrapping each match in an XrElement. On load, the schema version is read
 * from the first fpml:version element or else falls back to a default, and Validate checks the
 * document against the cached schema for that version. The leaf elements under ReconcilingRoots,
 * which the base class does not supply, are grouped by reconciliation type on first access and
 * then reused. GetHashCode builds on the mandatory group, so reading the groups or the hash
 * validates the document first if that has not been done.
 */
namespace CYVANO.Xml.Documents
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.Schema;
    using System.Xml.XPath;

    using CYVANO.Xml.Matching;
    using CYVANO.Xml.Validation;
    using CYVANO.Xml.XmlSchema;

    /// <summary>
    ///     Use this abstract class to create XML document implementations
    /// </summary>
    public abstract class XrDocument : IXrSerializable
    {
        public const int INVALID_HASH_CODE = int.MaxValue;

        #region Static Properties

        /// <summary>
        /// Forwards to the shared XrLogger.Log; the constructors and SelectElements use it to
        /// record failures.
        /// </summary>
        private static XrLogger Log
        {
            get
            {
                return XrLogger.Log;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        ///     Valid XPath navigator
        /// </summary>
        private XPathNavigator _xPathNavigator;

        /// <summary>
        ///     Hash code based on elements with mandatory reconciliation type
        /// </summary>
        private int? _hash = null;

        /// <summary>
        /// Maps an element XPath to the leaf elements found at it, in visit order; null until the
        /// first grouping pass.
        /// </summary>
        private Dictionary<string, List<XrElement>> _mandatoryReconcilingElements;

        private Dictionary<string, List<XrElement>> _optionallyReconcilingElements;

        /// <summary>
        /// Filled with hidden elements and NonReconcilable leaves during grouping.
        /// </summary>
        private Dictionary<string, List<XrElement>> _notReconcilingElements;

        #endregion

        #region Constructors

        /// <summary>
        /// Null or empty text leaves XDoc null, so SelectElements returns null and Root,
        /// SignedContent and the indexer return null; the version then comes from the active
        /// configuration instead of the document.
        /// </summary>
        protected XrDocument(string xml = "")
        {
            if (string.IsNullOrEmpty(xml))
            {
                this.SchemaVersion = XmlSchemaConfiguration.Current.ActiveVersion;
                return;
            }

            try
            {
                this.XDoc = XDocument.Parse(xml);
            }
            catch (Exception ex)
            {
                // A parse failure marks the document invalid and logs it before rethrowing, so the
                // caller still sees the original exception.
                this.IsXmlValid = false;
                Log.Error(ex, "Unable to read XML");
                throw;
            }

            // Runs only after XDoc is set, because it builds the navigator from XDoc and reads the
            // version from its content.
            this.InitializeFromXDoc();
        }

        /// <summary>
        /// Unlike the string constructor, null data gives an empty XDocument rather than a null
        /// one, so queries return empty lists instead of null.
        /// </summary>
        protected XrDocument(byte[] data = null)
        {
            if (data == null)
            {
                this.XDoc = new XDocument();
                this.SchemaVersion = XmlSchemaConfiguration.Current.ActiveVersion;
                return;
            }

            try
            {
                using (var stream = new MemoryStream(data))
                {
                    this.XDoc = XDocument.Load(stream);
                }
            }
            catch (Exception ex)
            {
                this.IsXmlValid = false;
                Log.Error(ex, "Unable to read XML");
                throw;
            }

            this.InitializeFromXDoc();
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Validation errors
        /// </summary>
        public List<XrValidationError> ValidationErrors { get; set; } = new List<XrValidationError>();

        /// <summary>
        ///     Working document
        /// </summary>
        public XDocument XDoc { get; protected set; }

        /// <summary>
        ///     First root element
        /// </summary>
        public XrElement Root
        {
            get
            {
                return this["/*[1]"];
            }
        }

        /// <summary>
        ///     Document content signed by signer
        /// </summary>
        public XrElement SignedContent
        {
            get
            {
                // Goes three levels down, taking the first child of the first child of the
                // document element.
                return this["/*[1]/*[1]/*[1]"];
            }
        }

        /// <summary>
        /// The base getter throws, so a subclass must override it before the groups or the hash can
        /// be read on a valid document; an invalid document returns before this is reached.
        /// </summary>
        protected virtual List<XrElement> ReconcilingRoots
        {
            get
            {
                throw new NotSupportedException("ReconcilingRoots property is not supported on XrDocument");
            }
        }

        /// <summary>
        ///     Validation schema version
        /// </summary>
        public int SchemaVersion { get; set; }

        /// <summary>
        ///     <see langword="true" /> if document is valid; <see langword="false" /> if document
        ///     is not valid; <see langword="null" /> if validation has not yet been performed.
        /// </summary>
        public bool? IsXmlValid { get; set; }

        /// <summary>
        ///     Mandatory reconciling elements sorted by XPath
        /// </summary>
        public Dictionary<string, List<XrElement>> MandatoryReconcilingElements
        {
            get
            {
                // Builds the groups on the first read; later reads return the cached dictionaries.
                this.SortElementsByReconciliationType();
                return this._mandatoryReconcilingElements;
            }
        }

        /// <summary>
        ///     Optionally reconciling elements sorted by XPath
        /// </summary>
        public Dictionary<string, List<XrElement>> OptionallyReconcilingElements
        {
            get
            {
                this.SortElementsByReconciliationType();
                return this._optionallyReconcilingElements;
            }
        }

        private void SortElementsByReconciliationType()
        {
            // Checks only two of the three dictionaries.
            if (this._mandatoryReconcilingElements != null && this._optionallyReconcilingElements != null)
            {
                return;
            }

            // Sorting needs a validation result first; an unvalidated document is validated here,
            // which can throw if the schema version cannot be loaded. The groups are made only
            // after it, so a failed validation leaves nothing cached and the next access retries.
            if (!this.IsXmlValid.HasValue)
            {
                this.Validate();
            }

            this._mandatoryReconcilingElements = new Dictionary<string, List<XrElement>>();
            this._optionallyReconcilingElements = new Dictionary<string, List<XrElement>>();
            this._notReconcilingElements = new Dictionary<string, List<XrElement>>();

            // An invalid document keeps all three groups empty, so GetHashCode then returns its
            // seed of -1.
            if (this.IsXmlValid == false)
            {
                return;
            }

            foreach (var root in this.ReconcilingRoots)
            {
                // Each root starts from Mandatory as its inherited type, and the element's own
                // type is combined with it.
                this.SortElementByReconciliationType(root, ReconciliationType.Mandatory);
            }
        }

        private void SortElementByReconciliationType(XElement element, ReconciliationType parentReconciliationType)
        {
            var xElement = (XrElement)element;

            // Escape hidden element
            if (xElement.IsHidden)
            {
                this.PutElementInContainer(this._notReconcilingElements, xElement);
                return;
            }

            // The combined type is what the children inherit, so a parent's setting flows down to
            // every leaf under it.
            var elementReconciliationType = XrElementComparer.SumReconciliationType(
                xElement.ReconciliationType,
                parentReconciliationType);

            // Only leaves are filed; an element with children is never placed in a group itself.
            if (!xElement.HasChildren)
            {
                switch (elementReconciliationType)
                {
                    case ReconciliationType.NonReconcilable:
                        this.PutElementInContainer(this._notReconcilingElements, xElement);
                        break;
                    case ReconciliationType.Mandatory:
                        this.PutElementInContainer(this._mandatoryReconcilingElements, xElement);
                        break;
                    case ReconciliationType.Optional:
                        this.PutElementInContainer(this._optionallyReconcilingElements, xElement);
                        break;
                    // A type other than the three listed is not filed; since this branch is taken
                    // only for leaves, returning here skips nothing else.
                    default:
                        return;
                }
            }

            if (xElement.HasChildren)
            {
                foreach (var child in element.Elements())
                {
                    this.SortElementByReconciliationType(child, elementReconciliationType);
                }
            }
        }

        /// <summary>
        /// Groups elements by their XPath string, creating the list the first time that key is
        /// seen, so elements with equal XPaths share one entry in visit order.
        /// </summary>
        private void PutElementInContainer(Dictionary<string, List<XrElement>> container, XrElement element)
        {
            var xPath = element.XPath;

            List<XrElement> matchingElements;
            if (!container.TryGetValue(xPath, out matchingElements))
            {
                matchingElements = new List<XrElement>();
                container.Add(xPath, matchingElements);
            }
            matchingElements.Add(element);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the first match, or null when nothing matches or SelectElements returned null
        /// because the query failed.
        /// </summary>
        public XrElement this[string xPath]
        {
            get
            {
                var elements = this.SelectElements(xPath);
                if (elements != null && elements.Any())
                {
                    return elements[0];
                }

                return null;
            }
        }

        private void InitializeFromXDoc()
        {
            // Created once here; SelectElements creates it lazily when a constructor skipped this
            // step.
            this._xPathNavigator = this.XDoc.CreateNavigator();

            // The fpml prefix resolves through the namespace manager that SelectElements attaches
            // to each compiled query.
            var versionElement = this["(//fpml:version)[1]"];
            // A document with no version element gets XmlSchemaCache.DefaultSchemaVersion.
            this.SchemaVersion = versionElement?.AsInt ?? XmlSchemaCache.DefaultSchemaVersion;
        }

        /// <summary>
        ///     Sets element value
        /// </summary>
        /// <param name="xpath"> XPath of element </param>
        /// <param name="value"> New element vlaue </param>
        public void SetElementValue(string xpath, string value)
        {
            // Changes only the first match, and does nothing when the XPath matches nothing or the
            // query fails.
            var element = this[xpath];
            if (element != null)
            {
                element.AsString = value;
            }
        }

        /// <summary>
        ///     XPath Select
        /// </summary>
        /// <param name="xpath"> Target xpath </param>
        /// <returns> list of elements </returns>
        public IList<XrElement> SelectElements(string xpath)
        {
            if (this.XDoc == null)
            {
                // Null here means there is no document at all, which callers must tell apart from
                // an empty list meaning no match.
                return null;
            }

            if (this._xPathNavigator == null)
            {
                this._xPathNavigator = this.XDoc.CreateNavigator();
            }

            try
            {
                var compiledExpression = this._xPathNavigator.Compile(xpath);
                // Attaching the shared namespace manager lets prefixed XPath such as fpml:version
                // resolve; without it, prefixed queries would fail.
                compiledExpression.SetContext(XmlToolkit.NamespaceManager);
                var it = this._xPathNavigator.Select(compiledExpression);
                var list = new List<XrElement>();
                while (it.MoveNext())
                {
                    // Element matches are wrapped together with this document.
                    var xElement = it.Current.UnderlyingObject as XElement;
                    if (xElement != null)
                    {
                        list.Add(new XrElement(xElement, this));
                    }
                    else
                    {
                        var xAttribute = it.Current.UnderlyingObject as XAttribute;
                        if (xAttribute != null)
                        {
                            // An attribute match adds its owning element, so "//x/@id" yields the
                            // x elements. Text and other node kinds are skipped.
                            list.Add(xAttribute.Parent);
                        }
                    }
                }

                return list;
            }
            catch (Exception ex)
            {
                // Any failure, such as a malformed expression, is logged and turned into a null
                // result instead of an exception.
                Log.Error(ex, string.Format("Failed to select elements at xpath \"{0}\"", xpath));
            }

            return null;
        }

        /// <summary>
        ///     <para>
        ///         Validates document with XPathDocument
        ///         before executing query.
        ///     </para>
        ///     <para>Validation errors can be collected in <see cref="ValidationErrors" />.</para>
        /// </summary>
        public virtual void Validate()
        {
            // Uses the version set at construction or assigned later; a version with no cached
            // schema throws.
            var schema = XmlSchemaCache.GetSchema(this.SchemaVersion);

            if (schema == null)
            {
                throw new Exception(string.Format("Can't load schema version {0}", this.SchemaVersion));
            }

            // Passing true stores schema information on the validated nodes. Warnings are ignored,
            // and only errors are recorded.
            this.XDoc.Validate(schema, (sender, args) =>
                {
                    if (args.Severity == XmlSeverityType.Error)
                    {
                        this.ValidationErrors.Add(XrValidationError.CreateXml(args.Exception));
                    }
                }, true);
            // ValidationErrors is not cleared first, so errors already in the list, from an
            // earlier call or added by a caller, also make the result false.
            this.IsXmlValid = !this.ValidationErrors.Any();
        }

        /// <summary>
        ///     Creates hash code based on <para>ReconciliationType.Mandatory</para>
        ///     elements, that are part of the reconciliation.
        ///     Returns -1 If hash can't be calculated.
        /// </summary>
        /// <returns> Hash code </returns>
        public override int GetHashCode()
        {
            if (!this._hash.HasValue)
            {
                // The elements are read before the seed is kept, so a validation that throws
                // leaves no hash cached.
                var mandatoryReconcilingElements = this.MandatoryReconcilingElements;

                // The seed is -1, so a document with no mandatory leaves hashes to -1.
                this._hash = -1;

                foreach (var elementsBunch in mandatoryReconcilingElements)
                {
                    foreach (var element in elementsBunch.Value)
                    {
                        // XOR ignores order, and equal values cancel. With string hashes h1 and
                        // h2, the result is -1 ^ h1 ^ h2; two leaves with the same text leave -1
                        // unchanged.
                        this._hash = this._hash ^ element.AsString.GetHashCode();
                    }
                }
            }

            return this._hash ?? -1;
        }

        public override string ToString()
        {
            // Goes through the virtual ToXml, so an override changes both methods.
            return this.ToXml();
        }

        public virtual string ToXml()
        {
            // SaveOptions.None writes the XML indented.
            return this.XDoc.ToString(SaveOptions.None);
        }

        public virtual byte[] ToByteArray()
        {
            // The byte encoding is handled by XmlToolkit.
            return XmlToolkit.ToByteArray(this.XDoc);
        }

        #endregion
    }
}
