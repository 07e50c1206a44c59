/*
 * These tests build a ZIP archive in memory from named CSV texts, pass it to
 * Converter.ConvertZIPStream under a chosen archive name, and check the FpML documents or the
 * ParseErrors that come back. The archive name carries its settings between '#' signs: format,
 * encoding (UTF8, CP1251), delimiter code (DC for ';', C for ',', TAB), a fifth part, and the
 * action (TRADE, TRCORR, AMEND, EXEC, EXECCORR, FV, FVCORR). Trade tables are generated by
 * TradeHeader, TradeRow and Trade from the column ids of the shipped product descriptions. Each
 * data row becomes one document, and every document must be checked against its own row.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using CYVANO.Converter.Interfaces;
using Xunit;

namespace CYVANO.Converter.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// Namespaces of the FpML recordkeeping view, of the repository extension, and of XML
        /// Schema instance, which is used to read xsi:type.
        /// </summary>
        static readonly XNamespace Fpml = "http://www.fpml.org/FpML-5/recordkeeping";
        static readonly XNamespace Rtsrep = "http://www.fpml.ru/repository";
        static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        // Dates in the CSV files are read with the current culture: the converter expects Russian dates.
        static List<XDocument> Convert(string zipName, out List<ParseError> errors, params (string name, string text)[] entries)
        {
            // The culture stays set on the test thread after this method returns.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            // The bytes are written in the encoding that the name declares, so the CP1251 case
            // checks that Cyrillic text is decoded. Any other name gets UTF-8, including the KOI8
            // case, which is refused for its name alone.
            var enc = zipName.Contains("#CP1251#") ? Encoding.GetEncoding(1251) : Encoding.UTF8;
            var ms = new MemoryStream();
            // leaveOpen is true so that ms outlives the archive. Disposing the archive writes its
            // central directory, so the using block must end before ms is rewound and read.
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var e in entries)
                    using (var s = zip.CreateEntry(e.name).Open())
                    {
                        var b = enc.GetBytes(e.text);
                        s.Write(b, 0, b.Length);
                    }
            ms.Position = 0;
            return new Converter().ConvertZIPStream(ms, zipName, out errors);
        }

        /// <summary>
        /// Cells are joined with delim and rows with CRLF, without quoting, so no cell may contain
        /// the delimiter. For example, Csv(";", {"a","b"}, {"c","d"}) gives "a;b\r\nc;d".
        /// </summary>
        static string Csv(string delim, params IEnumerable<string>[] rows) =>
            string.Join("\r\n", rows.Select(r => string.Join(delim, r)));

        // The 34 fixed columns of a trade table (36 for AMEND), then the product's column ids.
        static string[] TradeHeader(bool amend, IEnumerable<string> productIds) =>
            new[] { "#1", "#1_1", "#2", "#2_1", "#3", "#3_1", "#4", "#5", "#6", "#7", "#8", "#9", "#10" }
            .Concat(new[] { "1", "2" }.SelectMany(p => Enumerable.Range(11, 10).Select(n => "#" + n + "_" + p)))
            .Concat(amend ? new[] { "#21", "#22", "#23" } : new[] { "#23" }).Concat(productIds).ToArray();

        /// <summary>
        /// The cells line up with TradeHeader one for one: #1 is party1, #2 "P2", #3_1 "UTI1", #4
        /// and #5 "T1" and "T2", #6 the timestamp, #7 "MA1", #8 "1", and 20 blanks for
        /// #11_1..#20_2. AMEND adds #21 = 14.03.2024, which its test reads back as agreementDate,
        /// #22 = 15.03.2024, and #23 = "N".
        /// </summary>
        static string[] TradeRow(bool amend, string party1, IEnumerable<string> productValues) =>
            new[] { party1, "", "P2", "", "", "UTI1", "T1", "T2", "2024-03-15T10:00:00", "MA1", "1", "", "" }
            .Concat(Enumerable.Repeat("", 20)).Concat(amend ? new[] { "14.03.2024", "15.03.2024", "N" } : new[] { "N" })
            .Concat(productValues).ToArray();

        // Product columns by the id of the shipped format description; a date id gets a Russian date.
        static string Trade(string delim, bool amend, int lastId, int[] dateIds, string party1 = "P1") =>
            Csv(delim, TradeHeader(amend, new[] { "1" }.Concat(Enumerable.Range(1, lastId).Select(i => i.ToString()))),
                TradeRow(amend, party1, new[] { "CODE", "LINK" }.Concat(Enumerable.Range(2, lastId - 1).Select(i => dateIds.Contains(i) ? "15.03.2024" : "V " + i))),
                TradeRow(amend, party1, new[] { "CODE", "LINK" }.Concat(Enumerable.Range(2, lastId - 1).Select(i => dateIds.Contains(i) ? "16.03.2024" : "W" + i))));

        [Theory]
        [InlineData("TRADE", "DC", ";")]
        [InlineData("TRCORR", "C", ",")]
        [InlineData("AMEND", "TAB", "\t")]
        public void TradeTablesBecomeNonpublicExecutionReports(string action, string delimCode, string delim)
        {
            // amend selects the 36-column layout and the amendment wrapper that is read below.
            bool amend = action == "AMEND";
            // With lastId 31 the product headers are "1","1","2".."31". The repeated id 1 holds
            // CODE and LINK, and ids 11, 12, 26 and 27 get dates. Row 1 holds "V 2".."V 31", row 2
            // holds "W2".."W31".
            var docs = Convert("X#CSV#UTF8#" + delimCode + "#S1#" + action + ".zip", out var errors,
                ("fxSwap.csv", Trade(delim, amend, 31, new[] { 11, 12, 26, 27 })));

            Assert.Empty(errors);
            Assert.Equal(2, docs.Count);
            Assert.All(docs, d => Assert.Equal(Fpml + "nonpublicExecutionReport", d.Root.Name));
            // isCorrection is "true" only for TRCORR; TRADE and AMEND both give "false".
            Assert.All(docs, d => Assert.Equal(action == "TRCORR" ? "true" : "false", d.Root.Element(Fpml + "isCorrection").Value));
            // AMEND nests the trade one level deeper, under amendment.
            var trades = docs.Select(d => amend ? d.Root.Element(Fpml + "amendment").Element(Fpml + "trade") : d.Root.Element(Fpml + "trade")).ToList();
            // Every message numbers its own productIds: DerivativeCode first, ConnectedCode second.
            Assert.All(trades, t => Assert.Equal(new[] { "DerivativeCode", "ConnectedCode" },
                t.Element(Fpml + "fxSwap").Elements(Fpml + "productId").Select(p => (string)p.Attribute("productIdScheme"))));
            var nearLeg = trades[0].Element(Fpml + "fxSwap").Element(Fpml + "nearLeg");
            // Id 11 holds 15.03.2024 in row 1; read under ru-RU, it comes out as the ISO date
            // 2024-03-15.
            Assert.Equal("2024-03-15", nearLeg.Element(Fpml + "currency1ValueDate").Value);
            // The cell "V 2" becomes the href "V2": the space is dropped.
            Assert.Equal("V2", (string)nearLeg.Element(Fpml + "exchangedCurrency1").Element(Fpml + "payerPartyReference").Attribute("href"));
            // The second document comes from the second row, where the dates are 16.03.2024.
            Assert.Equal("2024-03-16", trades[1].Element(Fpml + "fxSwap").Element(Fpml + "farLeg").Element(Fpml + "currency2ValueDate").Value);
            if (amend)
                Assert.Equal("2024-03-14", docs[0].Root.Element(Fpml + "amendment").Element(Fpml + "agreementDate").Value);
        }

        [Theory]
        [InlineData("EXEC", "executionStatusReportRegistration", "false")]
        [InlineData("EXECCORR", "executionStatusReportRegistration", "true")]
        [InlineData("FV", "fairValueReportRegistration", "false")]
        [InlineData("FVCORR", "fairValueReportRegistration", "true")]
        public void StatusAndFairValueTablesBecomeRegistrations(string action, string root, string isCorrection)
        {
            // The cells map in order: #2 of an EXEC row comes back as statusDate, and #2 of an FV
            // row as the report's tradeId.
            string csv = action.StartsWith("EXEC")
                ? Csv(";", new[] { "#1", "#2", "#3" }, new[] { "R1", "15.03.2024", "Terminated" }, new[] { "R2", "16.03.2024", "Executed" })
                : Csv(";", new[] { "#1", "#2", "#3", "#4", "#5", "#6" }, new[] { "P1", "R1", "Model", "RUB", "100.5", "2024-03-15" }, new[] { "P1", "R2", "Model", "USD", "7", "2024-03-16" });
            var docs = Convert("X#CSV#UTF8#DC#S1#" + action + ".zip", out var errors, ("values.csv", csv));

            Assert.Empty(errors);
            Assert.Equal(2, docs.Count);
            Assert.All(docs, d => Assert.Equal(Rtsrep + root, d.Root.Name));
            Assert.All(docs, d => Assert.Equal(isCorrection, d.Root.Element(Fpml + "isCorrection").Value));
            if (action.StartsWith("EXEC"))
                Assert.Equal("2024-03-15", docs[0].Root.Element(Rtsrep + "statusDate").Value);
            else
                Assert.Equal("R2", docs[1].Root.Element(Rtsrep + "fairValueReport").Element(Rtsrep + "tradeId").Value);
        }

        [Fact]
        public void RepoTableNamedBeforeHashReadsCp1251AndMarksTypes()
        {
            // The product is the part of the entry name before '#', so "repo#1.csv" is read with
            // the repo description. party1 is Cyrillic text written in CP1251.
            var docs = Convert("X#CSV#CP1251#TAB#S1#TRADE.zip", out var errors,
                ("repo#1.csv", Trade("\t", false, 19, new[] { 6, 12, 15, 18 }, "Банк")));

            Assert.Empty(errors);
            Assert.Equal(2, docs.Count);
            // party1 from column #1 appears as the second party of the document.
            Assert.Equal("Банк", docs[0].Root.Elements(Fpml + "party").ElementAt(1).Element(Fpml + "partyId").Value);
            var repo = docs[0].Root.Element(Fpml + "trade").Element(Fpml + "repo");
            Assert.Equal("rtsrep:Repo", (string)repo.Attribute(Xsi + "type"));
            // spotLeg is in the FpML ext namespace and carries its own xsi:type.
            Assert.Equal("rtsrep:RepoTransactionLeg", (string)repo.Element((XNamespace)"http://www.fpml.org/FpML-5/ext" + "spotLeg").Attribute(Xsi + "type"));
            // The bond gets the id its instrumentId names, without spaces.
            Assert.Equal("V19", (string)repo.Element(Fpml + "bond").Attribute("id"));
            // The messageId begins with the product name, followed by '-'.
            Assert.Equal("repo", docs[0].Root.Element(Fpml + "header").Element(Fpml + "messageId").Value.Split('-')[0]);
        }

        /// <summary>
        /// Each bad name differs from a valid one in one part only. The first case keeps a valid
        /// name but sends bytes that are not a ZIP archive.
        /// </summary>
        [Theory]
        [InlineData("X#CSV#UTF8#DC#S1#TRADE.zip", false)]    // not a ZIP archive
        [InlineData("X#CSV#UTF8#DC#TRADE.zip", true)]        // five parts
        [InlineData("X#CSV#KOI8#DC#S1#TRADE.zip", true)]     // encoding
        [InlineData("X#CSV#UTF8#PIPE#S1#TRADE.zip", true)]   // delimiter
        [InlineData("X#CSV#UTF8#DC#S1#CANCEL.zip", true)]    // action
        [InlineData("X#CSV#UTF8#DC#S1#TRADE", true)]         // no extension
        public void BadArchiveOrNameIsReportedWithNullResult(string zipName, bool isZip)
        {
            List<ParseError> errors;
            // Both paths must give a null list and one error that names the archive rather than an
            // entry.
            var docs = isZip
                ? Convert(zipName, out errors, ("values.csv", "#1;#2;#3\r\nR1;15.03.2024;Executed"))
                : new Converter().ConvertZIPStream(new MemoryStream(Encoding.UTF8.GetBytes("not a zip")), zipName, out errors);

            Assert.Null(docs);
            Assert.Equal(zipName, Assert.Single(errors).FileName);
        }

        [Fact]
        public void UnknownProductIsReportedInsteadOfThrown()
        {
            // No shipped description exists for swaption. The converter gives back one error
            // naming the product and a null result instead of throwing.
            var docs = Convert("X#CSV#UTF8#DC#S1#TRADE.zip", out var errors, ("swaption.csv", Trade(";", false, 31, new int[0])));

            Assert.Null(docs);
            Assert.Contains("swaption", Assert.Single(errors).ErrorDescription);
        }

        [Fact]
        public void RaggedEntryIsReportedWhileOtherEntriesConvert()
        {
            // bad.csv has a data row one cell short of its header.
            var docs = Convert("X#CSV#UTF8#DC#S1#EXEC.zip", out var errors,
                ("bad.csv", "#1;#2;#3\r\nR1;15.03.2024"),
                ("good.csv", "#1;#2;#3\r\nR1;15.03.2024;Executed"));

            // An error in one entry does not stop the others: the result is non-null because
            // good.csv gave a document, unlike the cases where nothing converted.
            Assert.Equal("bad.csv", Assert.Single(errors).FileName);
            Assert.Single(docs);
        }
    }
}
