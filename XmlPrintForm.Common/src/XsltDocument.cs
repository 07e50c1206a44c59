/*
 * Builds XSLT 1.0 stylesheets as LINQ to XML trees and saves them to files. XsltDocument creates
 * an xsl:stylesheet root that declares the xsl prefix and three FpML-related prefixes, so match
 * and select strings in added templates can use those prefixes. XsltElement, an XElement subclass,
 * has helpers that create xsl:* children and append them to itself, returning the new element when
 * more content is expected. The static Get and Create methods only build detached elements, which
 * the caller must add.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace XmlPrintForm.Common
{
    public class XsltDocument
    {
        /// <summary>
        /// This field is static so that the static factory methods can build XSLT names without an
        /// instance.
        /// </summary>
        private static XNamespace xsl = "http://www.w3.org/1999/XSL/Transform";
        private XNamespace fpml = "http://www.fpml.org/FpML-5/recordkeeping";
        private XNamespace fpmlext = "http://www.fpml.org/FpML-5/ext";
        private XNamespace rtsrep = "http://www.fpml.ru/repository";
        /// <summary>
        /// Callers can read this namespace through Xsi, but the constructor declares no prefix for
        /// it.
        /// </summary>
        private XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";

        private XDocument document;
        /// <summary>
        /// This is the same object added to document, so templates added through it or through
        /// AddXslt methods are included by Save.
        /// </summary>
        private XsltElement xsltRoot;

        public XNamespace Xsl
        {
            get { return xsl; }
        }

        public XNamespace Fpml
        {
            get { return fpml; }
        }

        public XNamespace Fpmlext
        {
            get { return fpmlext; }
        }

        public XNamespace Rtsrep
        {
            get { return rtsrep; }
        }

        public XNamespace Xsi
        {
            get { return xsi; }
        }

        public XDocument Document
        {
            get { return document; }
        }

        public XsltElement XsltRoot
        {
            get { return xsltRoot; }
        }

        public XsltDocument()
        {
            // The xmlns attributes fix the prefixes used when the stylesheet is written, and they
            // let XPath strings inside it resolve fpml:, fpmlext: and rtsrep: during the
            // transform.
            xsltRoot = new XsltElement(xsl + "stylesheet",
                        new XAttribute(XNamespace.Xmlns + "xsl", xsl.NamespaceName),
                        new XAttribute(XNamespace.Xmlns + "fpml", fpml.NamespaceName),
                        new XAttribute(XNamespace.Xmlns + "fpmlext", fpmlext.NamespaceName),
                        new XAttribute(XNamespace.Xmlns + "rtsrep", rtsrep.NamespaceName),
                        new XAttribute("version", "1.0")
                    );

            this.document = new XDocument();
            this.document.Add(xsltRoot);
        }

        public void Save(string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.Indent = true;

            // As in HtmlDocument.Save, the target file is overwritten and the writer is disposed
            // before the stream.
            using (FileStream fs = File.Create(path))
            {
                using (XmlWriter writer = XmlWriter.Create(fs, settings))
                {
                    document.Save(writer);
                }
            }
        }

        /// <summary>
        /// With the default empty Mode no mode attribute is written. For example, ("fpml:trade",
        /// "detail") gives xsl:template match="fpml:trade" mode="detail".
        /// </summary>
        public XsltElement AddXsltMatchTemplate(string Match, string Mode = "")
        {
            XsltElement x = null;

            if (Mode != "")
            {
                x = new XsltElement(xsl + "template",
                    new XAttribute("match", Match),
                    new XAttribute("mode", Mode)
                );
            }
            else
            {
                x = new XsltElement(xsl + "template",
                    new XAttribute("match", Match)
                );
            }

            // The template is appended after existing children, so templates appear in the order
            // they are added.
            this.xsltRoot.Add(x);

            return x;
        }

        /// <summary>
        /// A template added here can be invoked by the call-template element from
        /// GetXsltCallTemplates with the same name.
        /// </summary>
        public XsltElement AddXsltNameTemplate(string Name)
        {
            XsltElement x = new XsltElement(xsl + "template",
                    new XAttribute("name", Name)
                );

            this.xsltRoot.Add(x);

            return x;
        }

        /// <summary>
        /// The element returned is not attached to any tree, and an empty Mode omits the mode
        /// attribute.
        /// </summary>
        public static XsltElement GetXsltApplyTemplates(string Select, string Mode = "")
        {
            if (Mode != "")
            {
                return new XsltElement(xsl + "apply-templates",
                    new XAttribute("select", Select),
                    new XAttribute("mode", Mode)
                );
            }

            return new XsltElement(xsl + "apply-templates",
                new XAttribute("select", Select)
            );
        }

        public static XsltElement GetXsltCallTemplates(string Name)
        {
            return new XsltElement(xsl + "call-template",
                new XAttribute("name", Name)
            );
        }

        public static XsltElement GetXsltValueOf(string Select)
        {
            return new XsltElement(xsl + "value-of",
                new XAttribute("select", Select)
            );
        }

        /// <summary>
        /// The value comes from the select expression, so the variable has no child content.
        /// </summary>
        public static XsltElement CreateXsltVariable(string Name, string Select)
        {
            return new XsltElement(xsl + "variable",
                new XAttribute("name", Name),
                new XAttribute("select", Select)
            );
        }
    }

    /// <summary>
    /// Each helper appends the new xsl:* element as a child of this element.
    /// </summary>
    public class XsltElement : XElement
    {
        /// <summary>
        /// This per-instance field holds the same XSLT namespace URI as XsltDocument's static
        /// field.
        /// </summary>
        XNamespace xsl = "http://www.w3.org/1999/XSL/Transform";

        public XsltElement(XName name) : base(name) {}
        public XsltElement(XName name, params object[] content) : base(name, content) { }

        /// <summary>
        /// XSLT allows xsl:template only at the top level, so the output is valid only when this is
        /// the stylesheet root.
        /// </summary>
        public XsltElement AddXsltMatchTemplate(string Match, string Mode = "")
        {
            XsltElement x = null;

            if (Mode != "")
            {
                x = new XsltElement(xsl + "template",
                    new XAttribute("match", Match),
                    new XAttribute("mode", Mode)
                );
            }
            else
            {
                x = new XsltElement(xsl + "template",
                    new XAttribute("match", Match)
                );
            }

            this.Add(x);

            return x;
        }

        public XsltElement AddXsltTemplateWithName(string Name)
        {
            XsltElement x = null;

            x = new XsltElement(xsl + "template",
                new XAttribute("name", Name)                
            );

            this.Add(x);

            return x;
        }

        /// <summary>
        /// XSLT requires xsl:param to precede the template's other content, so call this before
        /// adding body elements. It returns nothing, so the call can't be chained.
        /// </summary>
        public void AddXsltTemplateParam(string Name)
        {
            XsltElement x = null;

            x = new XsltElement(xsl + "param", new XAttribute("name", Name));                

            this.Add(x);
        }

        /// <summary>
        /// XSLT accepts xsl:with-param inside call-template or apply-templates, so call this on an
        /// element returned by those helpers.
        /// </summary>
        public void AddXsltWithParam(string Name, string Select)
        {
            XsltElement x = null;

            x = new XsltElement(xsl + "with-param",  new XAttribute("name", Name), new XAttribute("select", Select)); 

            this.Add(x);
        }

        public XsltElement AddXsltNameTemplate(string Name)
        {
            XsltElement x = new XsltElement(xsl + "template",
                    new XAttribute("name", Name)
                );

            this.Add(x);

            return x;
        }

        /// <summary>
        /// The new apply-templates element is returned so that with-param children can be added to
        /// it.
        /// </summary>
        public XsltElement AddXsltApplyTemplates(string Select)
        {
            XsltElement x = new XsltElement(xsl + "apply-templates",
                new XAttribute("select", Select)
            );

            this.Add(x);

            return x;
        }
    }
}
