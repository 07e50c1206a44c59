/*
 * Checks that saving a titled HTML document with one body paragraph writes a doctype, the title
 * and the paragraph to disk.
 */
using System.IO;
using System.Xml.Linq;
using XmlPrintForm.Common;
using Xunit;

namespace XmlPrintForm.Tests
{
    public class HtmlDocumentTests
    {
        [Fact]
        public void SaveWritesHtmlPageWithTitleAndBody()
        {
            var html = new HtmlDocument("Format");
            html.BodyRoot.Add(new XElement("p", "text"));
            var path = Path.GetTempFileName();
            html.Save(path);
            var saved = File.ReadAllText(path);
            // Deleted before asserting, so a failed check leaves no temp file.
            File.Delete(path);

            Assert.StartsWith("<!DOCTYPE html", saved);
            Assert.Contains("<title>Format</title>", saved);
            Assert.Contains("<p>text</p>", saved);
        }
    }
}
