/*
 * These tests run the GenFormat generator on XSD schemas and read what it writes: an Xml folder
 * holding a serialized List<XPathInformationItem> for each root element, and an Html folder with
 * one page per product. The first test runs the generator's entry point on the shipped
 * FullSchema.xml and requires output equal to the descriptions embedded in the Converter assembly.
 * The others write small schemas to check column ids and the xpath property strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CYVANO.Converter.GenFormat;
using Xunit;

namespace CYVANO.Converter.Tests
{
    // BuildXPathes keeps its state in static fields, so the tests that walk a schema share one class.
    public class GenFormatTests
    {
        static string TempDir()
        {
            // Each call gets its own folder, so runs never read each other's output. The folders
            // are not deleted.
            var dir = Path.Combine(Path.GetTempPath(), "genformat-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // Writes a schema with one root element t (the body of xsd:schema) and reads back the description of t.
        static List<XPathInformationItem> DescribeT(string schemaBody)
        {
            var dir = TempDir();
            var schema = Path.Combine(dir, "t.xml");
            // The xsd prefix is declared on the wrapper element s. The schema's target namespace
            // is FpML recordkeeping, and its single root element t has the type T that schemaBody
            // must define.
            File.WriteAllText(schema, @"<s xmlns:xsd='http://www.w3.org/2001/XMLSchema'>
<xsd:schema targetNamespace='http://www.fpml.org/FpML-5/recordkeeping'>
  <xsd:element name='t' type='T'/>
" + schemaBody + @"
</xsd:schema></s>");

            // Create takes the schema path, the root element names and the output folder, and
            // writes Xml/t.xml for the root t.
            CreateFormat.Create(schema, new List<string> { "t" }, dir);

            using (var f = File.OpenRead(Path.Combine(dir, "Xml", "t.xml")))
                return (List<XPathInformationItem>)new XmlSerializer(typeof(List<XPathInformationItem>)).Deserialize(f);
        }

        [Fact]
        public void ShippedSchemaGivesTheEmbeddedDescriptionsAndHtmlPages()
        {
            var dir = TempDir();
            var schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FullSchema.xml");

            // The arguments are the same as on the command line: schema path, comma-separated
            // roots, output folder.
            typeof(CreateFormat).Assembly.EntryPoint.Invoke(null, new object[] { new[] { schema, "fxSwap,repo", dir } });

            foreach (var product in new[] { "fxSwap", "repo" })
            {
                // The comparison is exact text equality, so any change in generator output must
                // also be made in the embedded Converter.Xml.<product>.xml resources.
                using (var shipped = new StreamReader(typeof(Converter).Assembly.GetManifestResourceStream("CYVANO.Converter.Xml." + product + ".xml")))
                    Assert.Equal(shipped.ReadToEnd(), File.ReadAllText(Path.Combine(dir, "Xml", product + ".xml")));
                Assert.True(File.Exists(Path.Combine(dir, "Html", product + ".html")));
            }
            Assert.Contains("Код продукта @ 1", File.ReadAllText(Path.Combine(dir, "Html", "fxSwap.html")));
        }

        [Fact]
        public void OptionalLeafGetsAColumnIdOnlyWhenMarkedJournal()
        {
            var items = DescribeT(@"  <xsd:complexType name='T'><xsd:sequence>
    <xsd:element name='journal' type='xsd:string' minOccurs='0'><xsd:annotation><xsd:appinfo source='JOURNAL'/></xsd:annotation></xsd:element>
    <xsd:element name='optional' type='xsd:string' minOccurs='0'/>
    <xsd:element name='required' type='xsd:string'/>
  </xsd:sequence></xsd:complexType>");
            // xmlPathLen 2 selects the direct children of t.
            var ids = items.Where(i => i.xmlPathLen == 2).ToDictionary(i => i.elementName, i => i.id);
            // Ids are given in document order. An optional leaf without the JOURNAL appinfo gets
            // -1 and takes no number, so required gets 2, not 3.
            Assert.Equal(new Dictionary<string, int> { { "journal", 1 }, { "optional", -1 }, { "required", 2 } }, ids);
        }

        [Fact]
        public void RefSiteCardinalityStaysOnTheReferencedElementAlone()
        {
            var items = DescribeT(@"  <xsd:complexType name='T'><xsd:sequence><xsd:element ref='party' maxOccurs='unbounded'/></xsd:sequence></xsd:complexType>
  <xsd:element name='party' type='Party'/>
  <xsd:complexType name='Party'><xsd:sequence><xsd:element name='partyId' type='xsd:string'/></xsd:sequence></xsd:complexType>");
            var party = items.First(i => i.elementName == "party").xpathProperty;
            var partyId = items.Single(i => i.elementName == "partyId").xpathProperty;
            // maxOccurs from the ref site appears only on party's own step.
            Assert.EndsWith("[max=unbounded][type=]", party);
            // The partyId path extends party's path with a "/fpml:name@[min=..][type=..]" step for
            // the sequence and for the leaf, and none of them repeats max=unbounded.
            Assert.Equal(party + "/fpml:sequence@[min=1][type=]/fpml:partyId@[min=1][type=string]", partyId);
        }
    }
}
