/*
 * Tests how two parties' reports are matched and how reply messages are built from an incoming
 * message. Each test parses sample XML through XrMessageFactory and validates it against the test
 * schemas set up in the constructor. Some tests compare two messages with CompareTo under a
 * context that grants no agent rights. Others build outgoing exceptions, acknowledgements,
 * notifications and difference reports, then parse them back. The last test sends every message
 * kind through an XrMessageProcessor subclass to check dispatch.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CYVANO.Xml.Documents;
using CYVANO.Xml.Documents.Messages;
using CYVANO.Xml.Documents.Messages.Trade;
using CYVANO.Xml.Matching;
using Xunit;

namespace CYVANO.Xml.Tests
{
    /// <summary>
    /// The shared collection name keeps this class from running in parallel with MessageTests,
    /// because both set the static XmlSchemaConfiguration.Current.
    /// </summary>
    [Collection("Schema configuration")]
    public class MatchingAndReplyTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so the test schemas are in place before
        /// each one runs.
        /// </summary>
        public MatchingAndReplyTests() => Samples.UseTestSchemas();

        /// <summary>
        /// Parses and validates a trade, and fails the test at once if the XML breaks the schema,
        /// because CompareTo refuses messages that have not been validated.
        /// </summary>
        private static XrInTrade ValidatedTrade(string xml)
        {
            var trade = (XrInTrade)XrMessageFactory.GetXrMessage(xml);
            trade.Validate();
            Assert.True(trade.IsXmlValid);
            return trade;
        }

        [Fact]
        public void CompareTo_MatchingReports_MergeBothPartiesAndDropOptionalDifferences()
        {
            // The two reports differ only in sender and in the optional comment element.
            var first = ValidatedTrade(Samples.Trade("BANK1", comment: "mine"));
            var second = ValidatedTrade(Samples.Trade("BANK2", comment: "yours"));

            // NoAgents answers false to every letter-of-attorney and reporting-agent query, so
            // each party counts as reporting for itself.
            var result = first.CompareTo(second, Samples.NoAgents);

            Assert.True(result.Matched);
            // The comment difference is listed as optional and does not stop the match, and its
            // XPath ends in a local-name() predicate rather than a prefixed name.
            Assert.EndsWith("local-name()='comment']", Assert.Single(result.OptionallyReconciliationElementsDifferences).XPath);
            var merged = Assert.IsType<XrInTrade>(result.MergedXml);
            // The merged trade keeps both parties' trade ids, T-1 and T-2, in their own slots.
            Assert.Equal(new[] { "T-1", "T-2" }, new[] { merged.Party1TradeId.TradeId, merged.Party2TradeId.TradeId });
            Assert.Equal("P-1", merged.Product.ProductId);
            // The optional comment that differed is left out of the merged product, and the
            // indexer gives null for the missing child.
            Assert.Null(merged.Product["fpml:comment"]);
        }

        [Fact]
        public void SamePathElements_WithRepeatedValues_CompareByCount()
        {
            // Wraps each value in a bare <v> element so the lists look like repeated elements
            // found at one path.
            XrElement[] Values(params string[] values) => values.Select(v => XrElement.Parse($"<v>{v}</v>")).ToArray();

            // Order is ignored but counts are not: a,a,b against b,a,a is equal, while a,a,b
            // against a,b,b has the same distinct values with different counts and so is unequal.
            Assert.True(ComparisonHelpers.CompareSamePathElements("/v", Values("a", "a", "b").ToList(), Values("b", "a", "a").ToList()).AreEqual);
            Assert.False(ComparisonHelpers.CompareSamePathElements("/v", Values("a", "a", "b").ToList(), Values("a", "b", "b").ToList()).AreEqual);
        }

        [Fact]
        public void CompareTo_ReportsMandatoryDifferences_AndRefusesUnvalidatedMessages()
        {
            // A notional of 200 against 100 gives a mandatory difference, and the note text is
            // also changed from n to m.
            var other = Samples.Trade("BANK2", notional: "200").Replace("<fpml:note>n<", "<fpml:note>m<");
            var result = ValidatedTrade(Samples.Trade()).CompareTo(ValidatedTrade(other), Samples.NoAgents);
            Assert.False(result.Matched);
            // A failed match produces no merged document.
            Assert.Null(result.MergedXml);
            var difference = Assert.Single(result.MandatoryReconciliationElementsDifferences);
            Assert.EndsWith("local-name()='notional']", difference.XPath);
            // The hidden note (appinfo "hide") differs too but is not compared.

            var notValidated = (XrInTrade)XrMessageFactory.GetXrMessage(Samples.Trade("BANK2"));
            // The second message was never validated, so CompareTo throws instead of comparing.
            Assert.Throws<ArgumentException>(() => ValidatedTrade(Samples.Trade()).CompareTo(notValidated, Samples.NoAgents));
            // An amendment that was never validated is refused in the same way.
            Assert.Throws<ArgumentException>(() => ValidatedTrade(Samples.Trade()).CompareTo(
                (XrIncomingMessage)XrMessageFactory.GetXrMessage(Samples.TradeAmendment()), Samples.NoAgents));
        }

        [Fact]
        public void CompareTo_MasterAgreements_TakeEachPartyFromItsOwnMessage()
        {
            // The second message numbers the two banks the other way round.
            var first = (XrInMasterAgreement)XrMessageFactory.GetXrMessage(Samples.MasterAgreement().Replace("PTY01", "P1").Replace("PTY02", "P2"));
            // The second message swaps the party ids, is sent by BANK2, and gives BANK2's master
            // agreement id as B2 where the first message has B1.
            var second = (XrInMasterAgreement)XrMessageFactory.GetXrMessage(Samples.MasterAgreement().Replace("PTY01", "P2").Replace("PTY02", "P1")
                .Replace("<fpml:sentBy>BANK1<", "<fpml:sentBy>BANK2<").Replace(">B1<", ">B2<"));
            // Each message must be validated before CompareTo will accept it.
            first.Validate();
            second.Validate();

            var result = first.CompareTo(second, Samples.NoAgents);

            Assert.True(result.Matched);
            var merged = (XrInMasterAgreement)result.MergedXml;
            // Party1 resolves to BANK1 with A1, and party2 resolves to BANK2 with B2, the value
            // from BANK2's own message rather than B1, and the match still holds.
            Assert.Equal(new[] { "BANK1", "A1", "BANK2", "B2" }, new[]
            {
                merged.GetParty(merged.MasterAgreementParty1.Href).PartyId, merged.MasterAgreementParty1.MasterAgreementId,
                merged.GetParty(merged.MasterAgreementParty2.Href).PartyId, merged.MasterAgreementParty2.MasterAgreementId
            });
        }

        [Fact]
        public void Replies_AreBuiltFromTheIncomingMessage()
        {
            // A notional of "ten" fails the schema, so the message carries validation errors that
            // the exception can quote.
            var invalid = (XrInTrade)XrMessageFactory.GetXrMessage(Samples.Trade(notional: "ten"));
            invalid.Validate();

            // The error info is built from the invalid message. OUT-1 becomes the message id of
            // the exception.
            var exception = new XrOutException(XrErrorInfo.E_XML_IS_NOT_VALID(invalid), invalid, "R-10", "M1", "OUT-1");
            // Round-trips the exception through ToXml and the factory, so the values checked below
            // are the ones that were serialized.
            var readException = (XrOutException)XrMessageFactory.GetXrMessage(exception.ToXml());
            Assert.Equal(XrError.E_XML_IS_NOT_VALID, readException.Reason);
            Assert.Contains("notional", readException.ErrorMessage);
            // Sender and receiver are the incoming message's receiver and sender swapped, and the
            // correlation id C1 is copied from it.
            Assert.Equal(new[] { "SPB01", "BANK1", "C1", "OUT-1" }, new[] { readException.SentBy, readException.SendTo, readException.CorrelationId, readException.MessageId.Id });

            var ack = new XrOutAcknowledgement("BANK1", invalid, "R-11", "M1", "OUT-2");
            // Reads the acknowledgement back from bytes, and the embedded original is still
            // available as a typed trade.
            var readAck = (XrOutAcknowledgement)XrMessageFactory.GetXrMessage(ack.ToByteArray());
            Assert.Equal("T-2", readAck.GetOriginalMessageT<XrInTrade>().Party2TradeId.TradeId);
            var inReplyTo = XDocument.Parse(readAck.ToXml()).Descendants(XName.Get("inReplyTo", Samples.Fpml));
            // The two inReplyTo elements hold the third and fourth constructor arguments, in that
            // order.
            Assert.Equal(new[] { "R-11", "M1" }, inReplyTo.Select(e => e.Value));

            // The notification wraps the invalid message unchanged. Its inner sentBy stays BANK1,
            // while the outer header is addressed to BANK2.
            var notification = XDocument.Parse(new XrOutCounterpartyMessageNotification("BANK2", "C1", invalid, "OUT-3").ToXml());
            var counterpartyMessage = notification.Descendants(XName.Get("counterpartyMessage", Samples.Rts)).Single();
            Assert.Equal("BANK1", counterpartyMessage.Descendants(XName.Get("sentBy", Samples.Fpml)).Single().Value);
            Assert.Equal("BANK2", notification.Descendants(XName.Get("header", Samples.Rts)).Single().Element(XName.Get("sendTo", Samples.Fpml)).Value);

            // Builds one mandatory, one optional and one non-XPath difference to check the
            // severities the report assigns.
            var matching = new XrMessageMatchingResult();
            matching.AddMandatoryElementsDifference(new XrXpathComparisonResult("/a/b", ReconciliationType.Mandatory, "1", "2"));
            matching.AddOptionallyElementsDifference(new XrXpathComparisonResult("/a/c", ReconciliationType.Optional, "x", "y"));
            matching.AddNotXpathBindedDifference("parties differ");
            var reportXml = new XrOutReportDifference("OUT-4", "SPB01", "BANK1", "C1", "M2", matching).ToXml();
            var difference = XDocument.Parse(reportXml);
            // Mandatory and non-XPath differences are written as Error and optional ones as
            // Warning, in the order they were added. Free-text differences go into the element
            // field.
            Assert.Equal(new[] { "Error /a/b", "Warning /a/c", "Error parties differ" },
                difference.Descendants(XName.Get("difference", Samples.Rts)).Select(d =>
                    d.Element(XName.Get("differenceSeverity", Samples.Rts)).Value + " " + d.Element(XName.Get("element", Samples.Rts)).Value));

            // A report read back and rebuilt (as Validate does after Rebuild) writes the same payload.
            string WithoutTime(string xml) => Regex.Replace(xml, "creationTimestamp>[^<]*<", "");
            // The report is rebuilt from its own XML text. WithoutTime removes the creation
            // timestamps so the comparison below does not depend on them.
            var readReport = new XrOutReportDifference(reportXml);
            readReport.Rebuild();
            readReport.Validate();
            Assert.True(readReport.IsXmlValid);
            // Apart from the timestamps, the rebuilt report writes the same XML it was read from.
            Assert.Equal(WithoutTime(reportXml), WithoutTime(readReport.ToXml()));
        }

        /// <summary>
        /// Maps each handled message kind to a fixed name so the test can see which overload
        /// Process picked.
        /// </summary>
        private sealed class KindNamer : XrMessageProcessor<string>
        {
            /// <summary>
            /// Passes "none" to the base constructor. None of the results checked here is "none".
            /// </summary>
            public KindNamer() : base("none") { }
            protected override string Handle(XrInTrade m) => "trade";
            protected override string Handle(XrInTradeAmendment m) => "amendment";
            protected override string Handle(XrInMasterAgreement m) => "ma";
            protected override string Handle(XrInMasterAgreementAmendment m) => "maAmendment";
            protected override string Handle(XrInMasterAgreementTermination m) => "maTermination";
            protected override string Handle(XrInLetterOfAttorney m) => "loa";
            protected override string Handle(XrInLetterOfAttorneyTermination m) => "loaTermination";
            protected override string Handle(XrInExecutionStatus m) => "execution";
            protected override string Handle(XrInFairValueReport m) => "fairValue";
            protected override string Handle(XrInMarginAmountReport m) => "margin";
            protected override string Handle(XrInRetract m) => "retract";
            protected override string Handle(XrOutException m) => "exception";
            protected override string Handle(XrOutAcknowledgement m) => "ack";
            /// <summary>
            /// The general XrMessage overload catches any kind without a handler of its own.
            /// </summary>
            protected override string Handle(XrMessage m) => "other";
        }

        [Fact]
        public void Processor_DispatchesEachKindToItsHandler()
        {
            var namer = new KindNamer();
            // One sample for each kind, in the same order as the expected names below.
            var samples = new[]
            {
                Samples.Trade(), Samples.TradeAmendment(), Samples.MasterAgreement(), Samples.MasterAgreementAmendment(),
                Samples.MasterAgreementTermination(), Samples.LetterOfAttorney(), Samples.LetterOfAttorneyTermination(),
                Samples.ExecutionStatus(), Samples.FairValue(), Samples.MarginAmount(), Samples.Retract(), Samples.Exception(), Samples.Acknowledgement()
            };
            // Process chooses the handler from the runtime type of the parsed message, not from
            // the static type XrMessage.
            Assert.Equal(
                new[] { "trade", "amendment", "ma", "maAmendment", "maTermination", "loa", "loaTermination", "execution", "fairValue", "margin", "retract", "exception", "ack" },
                samples.Select(x => namer.Process(XrMessageFactory.GetXrMessage(x))));
            // A kind with no handler of its own reaches the general one.
            Assert.Equal("other", namer.Process(new XrOutReportDifference("OUT-4", "SPB01", "BANK1", "C1", "M2", new XrMessageMatchingResult())));
        }
    }
}
