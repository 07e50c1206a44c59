/*
 * Tests how single messages parse, serialize, validate, canonicalize and carry signatures. The
 * factory test walks a table of sample XML, expected class, reader lambda and expected value.
 * Other tests build messages in code, round-trip them through ToXml and ToByteArray, and inspect
 * the registry form from ToMergedXml. Ordering tests check where typed setters and AddChildAfter
 * put new children. Schema configuration is shared static state: the constructor sets it before
 * each test, and the test that clears it puts it back.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CYVANO.Xml.Documents;
using CYVANO.Xml.Documents.BasicElements;
using CYVANO.Xml.Documents.Messages;
using CYVANO.Xml.Documents.Messages.Trade;
using CYVANO.Xml.Documents.Products.Bulk;
using CYVANO.Xml.XmlSchema;
using Xunit;

namespace CYVANO.Xml.Tests
{
    /// <summary>
    /// Shares a collection with MatchingAndReplyTests so tests that change the static schema
    /// configuration never run at the same time.
    /// </summary>
    [Collection("Schema configuration")]
    public class MessageTests
    {
        /// <summary>
        /// Installs the test schema configuration before each test, since xUnit creates a new
        /// instance per test.
        /// </summary>
        public MessageTests() => Samples.UseTestSchemas();

        [Fact]
        public void Factory_ParsesEachMessageKindIntoItsClass()
        {
            // Each case concatenates several properties into one value, so a single Assert.Equal
            // checks them all.
            var cases = new (string Xml, Type Type, Func<XrMessage, object> Read, object Expected)[]
            {
                (Samples.Trade(), typeof(XrInTrade), m => ((XrInTrade)m).Party2TradeId.TradeId + ((XrInTrade)m).Product.LocalName + ((XrInTrade)m).MasterAgreementId, "T-2swapMA-1"),
                (Samples.TradeAmendment(), typeof(XrInTradeAmendment), m => ((XrInTradeAmendment)m).AgreementDate, new DateTime(2024, 3, 5)),
                (Samples.MasterAgreement(), typeof(XrInMasterAgreement), m => ((XrInMasterAgreement)m).MasterAgreementType + ((XrInMasterAgreement)m).MasterAgreementParty1.ReportingParties.Single().ProductTypes.Single(), "RISDAswap"),
                (Samples.MasterAgreementAmendment(), typeof(XrInMasterAgreementAmendment), m => ((XrInMasterAgreementAmendment)m).AgreementDate, new DateTime(2024, 2, 1)),
                (Samples.MasterAgreementTermination(), typeof(XrInMasterAgreementTermination), m => ((XrInMasterAgreementTermination)m).Reason, XrInMasterAgreementTerminationReason.Closed),
                (Samples.LetterOfAttorney(), typeof(XrInLetterOfAttorney), m => ((XrInLetterOfAttorney)m).PrincipalReportingAgent + ((XrInLetterOfAttorney)m).EndDate.Year, "PTY022025"),
                (Samples.LetterOfAttorneyTermination(), typeof(XrInLetterOfAttorneyTermination), m => ((XrInLetterOfAttorneyTermination)m).TerminationDate, (DateTime?)new DateTime(2024, 6, 30)),
                (Samples.ExecutionStatus(), typeof(XrInExecutionStatus), m => ((XrInExecutionStatus)m).Status + ((XrInExecutionStatus)m).StatusDate.Day, "Executed2"),
                (Samples.FairValue(), typeof(XrInFairValueReport), m => ((XrInFairValueReport)m).FairValueReportId + ((XrInFairValueReport)m).OnBehalfOf, "FV-1PTY01"),
                (Samples.MarginAmount(), typeof(XrInMarginAmountReport), m => ((XrInMarginAmountReport)m).CollateralPortfolio + ((XrInMarginAmountReport)m).PortfolioOwner, "CP-1PTY01"),
                (Samples.Retract(), typeof(XrInRetract), m => m.Parties.Count, 3),
                (Samples.Exception(), typeof(XrOutException), m => ((XrOutException)m).Reason, XrError.E_XML_IS_NOT_VALID),
                (Samples.Acknowledgement(), typeof(XrOutAcknowledgement), m => ((XrOutAcknowledgement)m).GetOriginalMessageT<XrInExecutionStatus>().ExecutionStatusReportId, "ES-1"),
            };
            foreach (var c in cases)
            {
                var message = XrMessageFactory.GetXrMessage(c.Xml);
                Assert.IsType(c.Type, message);
                Assert.Equal(c.Expected, c.Read(message));
                // Every sample carries correlation id C1, including the kinds that set it outside
                // Flags.
                Assert.Equal("C1", message.CorrelationId);
            }
            // A message to this system of a kind it does not know gives null.
            Assert.Null(XrMessageFactory.GetXrMessage(Samples.Message("somethingElse", "")));
        }

        [Fact]
        public void MessageBuiltInCode_SerializesAndReadsBack()
        {
            // The constructor takes the message id, sender, receiver, creation time and
            // correlation id.
            var built = new XrInExecutionStatus("M5", "BANK1", "SPB01", new DateTime(2024, 3, 1, 10, 0, 0), "C5")
            {
                TradeId = "T-9", Status = "Executed", StatusDate = new DateTime(2024, 3, 2)
            };
            // Adds the party so it can be looked up by id after the round trip.
            built.AddParty(new XrParty("PTY01", "BANK1", "Bank one"));
            built.ExecutionStatusReportId = "ES-9";

            var fromXml = (XrInExecutionStatus)XrMessageFactory.GetXrMessage(built.ToXml());
            Assert.Equal(new[] { "M5", "T-9", "Executed", "ES-9", "BANK1" },
                new[] { fromXml.MessageId.Id, fromXml.TradeId, fromXml.Status, fromXml.ExecutionStatusReportId, fromXml.GetParty("PTY01").PartyId });
            // The round-tripped message reports version 1, which equals the test configuration's
            // ActiveVersion.
            Assert.Equal(1, fromXml.SchemaVersion);

            var fromBytes = (XrInExecutionStatus)XrMessageFactory.GetXrMessage(built.ToByteArray());
            Assert.Equal(new DateTime(2024, 3, 2), fromBytes.StatusDate);

            // ToMergedXml wraps the payload as a registry record: the document element holds a
            // single registeredExecutionStatusReport child.
            var registry = XDocument.Parse(built.ToMergedXml());
            var payload = registry.Root.Element(XName.Get("document", Samples.Rts)).Elements().Single();
            Assert.Equal(XName.Get("registeredExecutionStatusReport", Samples.Rts), payload.Name);
            Assert.Equal("T-9", payload.Element(XName.Get("tradeId", Samples.Rts)).Value);
        }

        [Fact]
        public void BuiltPayload_KeepsTheFieldsOfTheMessage()
        {
            // The termination date is written in ISO form in the merged output.
            var loaTermination = XDocument.Parse(XrMessageFactory.GetXrMessage(Samples.LetterOfAttorneyTermination()).ToMergedXml());
            Assert.Equal("2024-06-30", loaTermination.Descendants(XName.Get("terminationDate", Samples.Rts)).Single().Value);

            // Setting isCorrection to true in the input carries through to the merged output.
            var correction = XrMessageFactory.GetXrMessage(Samples.MasterAgreementTermination().Replace("<fpml:isCorrection>false<", "<fpml:isCorrection>true<"));
            Assert.Equal("true", XDocument.Parse(correction.ToMergedXml()).Descendants(XName.Get("isCorrection", Samples.Fpml)).Single().Value);

            // The product's own effectiveDate is not the amendment's.
            var amendment = (XrInTradeAmendment)XrMessageFactory.GetXrMessage(Samples.TradeAmendment()
                .Replace("</fpml:swap>", "<fpml:effectiveDate>2024-01-01</fpml:effectiveDate></fpml:swap>")
                .Replace("</fpml:agreementDate>", "</fpml:agreementDate><fpml:effectiveDate>2024-03-06</fpml:effectiveDate>"));
            Assert.Equal(new DateTime(2024, 3, 6), amendment.EffectiveDate);

            var margin = new XrInMarginAmountReport("M6", "BANK1", "SPB01", new DateTime(2024, 3, 1, 10, 0, 0), "C6")
            {
                MarginAmountReportId = "MR-6", PortfolioOwner = "PTY01", CollateralPortfolio = "CP-6"
            };
            // PortfolioOwner is written as a portfolioOwnerReference element, and the three
            // children appear in this order.
            Assert.Equal(new[] { "marginAmountReportId", "portfolioOwnerReference", "collateralPortfolio" },
                margin.MarginAmountReport.XElement.Elements().Select(e => e.Name.LocalName));
        }

        [Fact]
        public void MergedOutput_LeavesThePlainOutputAsItWas()
        {
            var built = new XrInExecutionStatus("M5", "BANK1", "SPB01", new DateTime(2024, 3, 1, 10, 0, 0), "C5") { TradeId = "T-9" };
            built.ExecutionStatusReportId = "ES-9";
            // Serializes once before producing the merged forms, so any change those calls leave
            // in the document would show up below.
            var plain = built.ToXml();

            built.ToMergedXml();
            // ToMergedXml must not alter the document that ToXml serializes.
            Assert.Equal(plain, built.ToXml());
            built.ToMergedByteArray();
            // The same holds for ToMergedByteArray.
            Assert.Equal(plain, built.ToXml());
        }

        [Fact]
        public void WithoutTheSchemaSection_TheDefaultVersionIsActive()
        {
            // Keeps the configured instance so the finally block can restore it for the tests that
            // follow.
            var configured = XmlSchemaConfiguration.Current;
            XmlSchemaConfiguration.Current = null;
            try
            {
                // With Current cleared, reading it gives a default configuration whose
                // ActiveVersion is 1.
                Assert.Equal(1, XmlSchemaConfiguration.Current.ActiveVersion);
            }
            finally
            {
                XmlSchemaConfiguration.Current = configured;
            }
        }

        [Fact]
        public void BulkProduct_HoldsOnlyItsOwnItems()
        {
            // Builds a bulkProduct with one productItem for each local trade id given. With no ids
            // it builds an empty bulkProduct.
            string Bulk(params string[] ids) => "<rtsrep:bulkProduct>"
                + string.Concat(ids.Select(id => $"<rtsrep:productItem><rtsrep:localTradeId>{id}</rtsrep:localTradeId></rtsrep:productItem>")) + "</rtsrep:bulkProduct>";

            // Replaces the swap with a bulk product holding items A and B, so the factory must
            // create XrBulkProduct for the product.
            var trade = (XrInTrade)XrMessageFactory.GetXrMessage(Regex.Replace(Samples.Trade(), "<fpml:swap>.*</fpml:swap>", Bulk("A", "B")));
            var bulk = Assert.IsType<XrBulkProduct>(trade.Product);
            Assert.Equal(new[] { "A", "B" }, bulk.BulkProductItems.Select(i => i.LocalTradeId));
            // A bulk product has no productId element, and ProductId gives an empty string.
            Assert.Equal("", bulk.ProductId);

            // Two sibling bulk products: each counts only its own items, 0 and 1, and not items
            // from the other one.
            var two = XrElement.Parse($"<list xmlns:rtsrep='{Samples.Rts}'>{Bulk()}{Bulk("C")}</list>");
            Assert.Equal(new[] { 0, 1 }, two.Elements.Select(e => new XrBulkProduct(e).BulkProductItems.Count));
        }

        [Fact]
        public void ElementsOrder_KeepsTheChildrenItDoesNotName()
        {
            // In the input, isAccountingHedge comes before reportingRegime.
            var information = new XrPartyTradeInformation(XrElement.Parse($"<partyTradeInformation xmlns='{Samples.Fpml}'><partyReference href='PTY01'/>"
                + "<isAccountingHedge>false</isAccountingHedge><reportingRegime><name>RU</name></reportingRegime></partyTradeInformation>"));
            information.CollateralizationType = "Full";
            // After the setter, collateralizationType sits after partyReference, and
            // isAccountingHedge is kept but moved after the children the order places.
            Assert.Equal(new[] { "partyReference", "collateralizationType", "reportingRegime", "isAccountingHedge" },
                information.XElement.Elements().Select(e => e.Name.LocalName));
        }

        [Fact]
        public void ElementsOrder_LeavesAloneChildrenItDoesNotName()
        {
            // FpML's own timestamps, none of which ElementsOrder names.
            var timestamps = new XrTimestamps(XrElement.Parse($"<timestamps xmlns='{Samples.Fpml}'><orderEntered>2024-03-01T09:00:00</orderEntered></timestamps>"));
            // When the order names none of the children, the new child goes directly after the one
            // given.
            timestamps.AddChildAfter(XrElement.fpml("orderSubmitted", "2024-03-01T09:01:00"), "fpml:orderEntered");
            Assert.Equal(new[] { "orderEntered", "orderSubmitted" }, timestamps.XElement.Elements().Select(e => e.Name.LocalName));
        }

        [Fact]
        public void Validate_UsesTheSchemasOfTheMessageVersion()
        {
            var valid = (XrInTrade)XrMessageFactory.GetXrMessage(Samples.Trade());
            valid.Validate();
            Assert.True(valid.IsXmlValid);
            // With no agents and the settlement categories present, the non-product checks return
            // no errors.
            Assert.Empty(valid.ValidateNonProductTradeParameters(Samples.NoAgents));

            var invalid = (XrInTrade)XrMessageFactory.GetXrMessage(Samples.Trade(notional: "ten"));
            invalid.Validate();
            Assert.False(invalid.IsXmlValid);
            // The only schema error names the notional element.
            Assert.Contains("notional", Assert.Single(invalid.ValidationErrors).Message);

            // Non-product checks: the repository's settlement categories are required.
            var noSettlement = (XrInTrade)XrMessageFactory.GetXrMessage(Samples.Trade(settlement: false));
            // Leaving out both settlement categories gives exactly these two messages, method
            // first.
            Assert.Equal(new[] { "Settlement method is not set", "Settlement type is not set" },
                noSettlement.ValidateNonProductTradeParameters(Samples.NoAgents).Select(e => e.Message));

            // A version with no schema folder cannot be validated.
            var otherVersion = (XrInTrade)XrMessageFactory.GetXrMessage(Samples.Trade().Replace("<fpml:version>1<", "<fpml:version>7<"));
            // Validate throws a plain Exception, not a subclass, with this exact message.
            Assert.Equal("Can't load schema version 7", Assert.Throws<Exception>(() => otherVersion.Validate()).Message);
        }

        [Fact]
        public void Canonicalize_RrIgnoresPrefixes_C14nKeepsThem_DigestHashesCanonicalBytes()
        {
            var message = XrMessageFactory.GetXrMessage(Samples.ExecutionStatus());
            // The same document with the fpml prefix renamed to f. Only prefixes change, not
            // namespaces.
            var reprefixed = message.ToXml().Replace("fpml:", "f:").Replace("xmlns:fpml", "xmlns:f");

            var rr = message.CanonicalizeXml(XrDocumentCanonicalizerAlgorithm.RR);
            // RR output is the same whatever prefixes are used, and it is also the default
            // algorithm when none is given.
            Assert.Equal(rr, XrDocumentCanonicalizer.CanonicalizeXml(reprefixed, XrDocumentCanonicalizerAlgorithm.RR));
            Assert.Equal(rr, message.CanonicalizeXml());
            // RR writes an XML declaration and a default namespace on signedDocument. A leading
            // byte order mark, if present, is removed before comparing.
            Assert.StartsWith($"<?xml version=\"1.0\" encoding=\"utf-8\"?><signedDocument xmlns=\"{Samples.Rts}\">", Encoding.UTF8.GetString(rr).TrimStart('\uFEFF'));

            var c14n = message.CanonicalizeXml(XrDocumentCanonicalizerAlgorithm.C14N);
            // C14N keeps prefixes, so the renamed copy canonicalizes differently, and its output
            // starts with the rtsrep prefix.
            Assert.NotEqual(c14n, XrDocumentCanonicalizer.CanonicalizeXml(reprefixed, XrDocumentCanonicalizerAlgorithm.C14N));
            Assert.StartsWith("<rtsrep:signedDocument", Encoding.UTF8.GetString(c14n));

            using (var sha = SHA256.Create())
            {
                // The digest is the hash of the RR bytes, whether computed from the message object
                // or from the XML string.
                var expected = sha.ComputeHash(rr);
                Assert.Equal(expected, message.ComputeDigest(sha, XrDocumentCanonicalizerAlgorithm.RR));
                Assert.Equal(expected, XrDocumentCanonicalizer.ComputeDigest(reprefixed, sha, XrDocumentCanonicalizerAlgorithm.RR));
            }
        }

        [Fact]
        public void Signature_AppendedIntoDocument_IsReadBack()
        {
            var message = XrMessageFactory.GetXrMessage(Samples.ExecutionStatus());
            // The signature values are opaque strings. The signer's party is created in the rtsrep
            // namespace with element name "party".
            var signature = new XrSignature
            {
                Time = "2024-03-01T10:00:01", Certificate = "Q0VSVA==", SignatureValue = "U0lH", Login = "user1",
                Party = new XrParty("S1", "BANK1", "Signer", "party", XmlToolkit.rtsrep)
            };
            // Writes the signature into the message's own document, so the next ToXml includes it.
            signature.AppendIntoDocument(message.Doc);

            var signed = XrMessageFactory.GetXrMessage(message.ToXml());
            Assert.Equal(new[] { "U0lH", "Q0VSVA==", "user1", "BANK1" },
                new[] { signed.Signature.SignatureValue, signed.Signature.Certificate, signed.Signature.Login, signed.Signature.Party.PartyId });
            // The signatory's party is not one of the message parties.
            Assert.Equal(3, signed.Parties.Count);
        }
    }
}
