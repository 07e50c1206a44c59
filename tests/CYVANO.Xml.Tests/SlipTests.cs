/*
 * Unit tests for the Xr wrapper types over FpML XML. Each test builds a wrapper from a parsed
 * fragment, or from a null element, then reads or sets typed properties and checks the underlying
 * XElement. Together they show that getters never add elements, and that setters replace or remove
 * the child they map to while keeping schema order. They also show how XPath and Name render
 * elements that lie outside the FpML namespace.
 */
using System.Linq;
using CYVANO.Xml.Documents;
using CYVANO.Xml.Documents.BasicElements;
using CYVANO.Xml.Documents.Messages;
using Xunit;

namespace CYVANO.Xml.Tests
{
    public class SlipTests
    {
        [Fact]
        public void ReadingATimestamp_LeavesTheDocumentAsItWas()
        {
            // The fragment holds only an IncomingCalendar timestamp, so the RegisteredCalendar
            // getter must return null.
            var information = new XrPartyTradeInformation(XrElement.Parse(
                $"<partyTradeInformation xmlns='{Samples.Fpml}'><partyReference href='PTY01'/><timestamps>"
                + "<timestamp><type>IncomingCalendar</type><value>2024-03-01T10:00:00</value></timestamp></timestamps></partyTradeInformation>"));

            Assert.Equal("2024-03-01T10:00:00", information.Timestamps.IncomingCalendar.Value);
            Assert.Null(information.Timestamps.RegisteredCalendar);
            // Reading both typed timestamps must not have created an element for the missing type,
            // so exactly one timestamp element remains.
            Assert.Single(information.XElement.Descendants(XmlToolkit.fpml + "timestamp"));
        }

        [Fact]
        public void Setters_ReplaceTheElementTheyStandFor()
        {
            var information = new XrPartyTradeInformation(XrElement.Parse(
                $"<partyTradeInformation xmlns='{Samples.Fpml}'><partyReference href='PTY01'/><relatedParty><partyReference href='PTY02'/></relatedParty>"
                + "<timestamps><cleared>true</cleared></timestamps><reportingRegime><name>RU</name></reportingRegime></partyTradeInformation>"));

            // Each setter gets a new object while an element of that name already exists. The
            // expected child order below shows the new element takes the old one's place instead
            // of being appended.
            information.RelatedParty = new XrRelatedParty("PTY03", "Beneficiary");
            information.Timestamps = new XrTimestamps { Cleared = "false" };
            information.ReportingRegime = new XrReportingRegime { Name = "EU" };
            Assert.Equal(new[] { "partyReference", "relatedParty", "timestamps", "reportingRegime" },
                information.XElement.Elements().Select(e => e.Name.LocalName));
            // Concatenating the three read-back values checks all setters in one assertion: PTY03
            // + false + EU.
            Assert.Equal("PTY03falseEU", information.RelatedParty.Href + information.Timestamps.Cleared + information.ReportingRegime.Name);

            var timestamps = new XrTimestamps(XrElement.Parse(
                $"<timestamps xmlns='{Samples.Fpml}'><timestamp><type>InPortfolio</type><value>2024-03-01T10:00:00</value></timestamp></timestamps>"));
            // Setting a typed timestamp replaces the existing timestamp of the same type.
            // XElement.Value joins the descendant text, so the single child reads the type
            // followed directly by the new value.
            timestamps.InPortfolio = new XrTimestamp("InPortfolio", "2024-03-02T10:00:00");
            Assert.Equal("InPortfolio2024-03-02T10:00:00", Assert.Single(timestamps.XElement.Elements()).Value);

            // A null value removes the element.
            information.RelatedParty = null;
            information.Timestamps = null;
            information.ReportingRegime = null;
            timestamps.InPortfolio = null;
            // Only partyReference survives, since no setter touched it.
            Assert.Equal("partyReference", Assert.Single(information.XElement.Elements()).Name.LocalName);
            Assert.Empty(timestamps.XElement.Elements());
        }

        [Fact]
        public void MasterAgreementId_GoesRightAfterThePartyReference()
        {
            // Starting from a null element still leaves the wrapper with an XElement. The id is
            // set after a reporting party exists, so the expected order shows it is placed by
            // position, not by call order.
            var party = new XrMasterAgreementParty((XrElement)null);
            party.Href = "PTY01";
            party.ReportingParties.Add(new XrReportingParty("PTY03"));
            party.MasterAgreementId = "A1";

            Assert.Equal(new[] { "masterAgreementPartyReference", "masterAgreementId", "reportingParty" },
                party.XElement.Elements().Select(e => e.Name.LocalName));
        }

        [Fact]
        public void ElementOfAnUnknownNamespace_IsNamedByItsLocalName()
        {
            // The child element and its value lie in a second namespace with prefix x. The
            // assertions show that this prefix is dropped from XPath and Name, while the FpML root
            // keeps its fpml prefix.
            var root = XrElement.Parse($"<fpml:trade xmlns:fpml='{Samples.Fpml}'><x:extra xmlns:x='urn:other'><x:v>1</x:v></x:extra></fpml:trade>");
            var value = root.Elements.Single().Elements.Single();

            Assert.Equal("/fpml:trade/extra/v", value.XPath);
            Assert.Equal("v", value.Name);
            Assert.Equal("fpml:trade", root.Name);
        }
    }
}
