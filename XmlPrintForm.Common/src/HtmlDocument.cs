/*
 * Builds an empty HTML page in memory and writes it to a file. The constructor links an html root
 * to a head, which holds the given title, and to a body. The properties return those same element
 * objects, so content a caller adds to HeadRoot or BodyRoot appears in Document. Save then writes
 * the page with a doctype, indented and without an XML declaration.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace XmlPrintForm.Common
{
    public class HtmlDocument
    {
        /// <summary>
        /// These elements are created along with the object. The constructor nests them, and the
        /// properties return these same instances.
        /// </summary>
        XElement htmlRoot = new XElement("html");
        XElement headRoot = new XElement("head");
        XElement bodyRoot = new XElement("body");

        private XDocument document;

        public XDocument Document
        {
            get { return document; }
        }

        public XElement HtmlRoot
        {
            get { return htmlRoot; }
        }

        public XElement HeadRoot
        {
            get { return headRoot; }
        }

        public XElement BodyRoot
        {
            get { return bodyRoot; }
        }

        public HtmlDocument(string title)
        {
            htmlRoot.Add(headRoot);
            htmlRoot.Add(bodyRoot);

            // The title becomes the text content of the title element, and XElement escapes
            // special characters when the page is written.
            headRoot.Add(new XElement("title", title));
                        

            // A document type named html with all three ids null is written as a bare HTML5
            // doctype ahead of the root.
            this.document =
                new XDocument(
                    new XDocumentType("html", null, null, null),
                    htmlRoot
                );
        }
        

        public void Save(string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.Indent = true;

            // File.Create overwrites any existing file. The writer sits inside the stream's using
            // block, so it is disposed and flushed before the stream closes.
            using (FileStream fs = File.Create(path))
            {
                using (XmlWriter writer = XmlWriter.Create(fs, settings))
                {
                    document.Save(writer);
                }
            }
        }
    }
}
