/*
 * End-to-end tests that drive the public API client and the AdapterWrapper against the one
 * in-process server from TestServer, whose static members are imported. A typical test connects
 * and notes the stream's last revision. It then builds a message with Messages, signs it, posts it
 * and waits through TestServer.Post, and finally reads its own new item from the stream after the
 * noted revision. All tests share one server and its data, so items are found by revision or by
 * the posted id, never by total counts. AssertCollection bundles the checks every collection must
 * pass.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using CYVANO.PublicAPI;
using CYVANO.PublicAPI.Adapter;
using CYVANO.Xml;
using CYVANO.Xml.Documents.Messages;
using Xunit;
using static RepositoryServer.Tests.TestServer;

namespace RepositoryServer.Tests
{
    /// <summary>The HTTP jobs of CYVANO.PublicAPI and its AdapterWrapper, run against the repository server.</summary>
    public class RepositoryServerTests
    {
        [Fact]
        public async Task ConnectionReadsVersionAccountAndParties()
        {
            using (var connection = Connect())
            {
                // The version is compared through its three parts, which gives 1.0.0.
                var version = await connection.GetServerVersionAsync();
                Assert.Equal("1.0.0", $"{version.Major}.{version.Minor}.{version.Build}");
                var account = await connection.GetAccountAsync();
                Assert.Equal(new[] { "gateway", "Ivan", "Ivanovich", "Ivanov" }, new[] { account.Login, account.FirstName, account.MiddleName, account.LastName });

                var own = await connection.Parties.GetOwnPartyAsync();
                Assert.Equal("GW001", own.Identifiers.Single(i => i.Type == PartyIdentifierTypes.REP).Value);
                // Without the flag, parties come back with null Identifiers. With true, the first
                // identifier of each party carries its code, in the order GW001, CP002.
                Assert.All(await connection.Parties.GetPartiesAsync(), p => Assert.Null(p.Identifiers));
                var parties = await connection.Parties.GetPartiesAsync(true);
                Assert.Equal(new[] { "GW001", "CP002" }, parties.Select(p => p.Identifiers[0].Value));
                Assert.Equal("Counterparty Bank", (await connection.Parties.GetPartyAsync(2)).ShortNameEn);
                // The ITN lookup finds party 2, a lookup with no type still finds GW001 as party
                // 1, and an unknown code throws NotFoundException.
                Assert.Equal(2, (await connection.Parties.FindPartyAsync("7700000002", PartyIdentifierTypes.ITN)).Id);
                Assert.Equal(1, (await connection.Parties.FindPartyAsync("GW001")).Id);
                await Assert.ThrowsAsync<NotFoundException>(() => connection.Parties.FindPartyAsync("XX999"));
            }
        }

        [Fact]
        public async Task WrongPasswordIsNotAuthorized()
        {
            // The wrong password surfaces on the first authenticated call as
            // NotAuthorizedException.
            using (var connection = Connect("gateway", "wrong"))
                await Assert.ThrowsAsync<NotAuthorizedException>(() => connection.GetAccountAsync());
        }

        [Fact]
        public async Task AdapterWrapperSignsSendsAndReadsTheReply()
        {
            // The result is discarded. Connect is called only so the shared server is started and
            // the certificate imported before the adapter connects on its own.
            _ = Connect();
            using (var adapter = new AdapterWrapper(Address, "gateway", "gateway", Thumbprint, false))
            {
                Assert.True(await adapter.Initialize());
                Assert.Equal(new[] { "gateway", "GW001", "1.0.0" }, new[] { adapter.Username, adapter.PartyRepCode, adapter.ServerVersion });
                Assert.Equal(2, (await adapter.GetPartiesAsync()).Count);
                // since stays null when the outgoing stream returns no chunk, and the later read
                // then starts from null.
                var since = (await adapter.GetOutgoingMessageSinceAsync(null, 1000))?.LastRevision;

                var posted = await adapter.PostMessageAsync(adapter.CreateFileContent(Messages.MarginAmountsReport(), "report.xml"));
                Assert.Equal(IncomingMessageStatus.QUEUED, posted.Status);
                var incoming = posted;
                // Polls up to 100 times at 100 ms intervals, about ten seconds, until the message
                // leaves QUEUED.
                for (var i = 0; i < 100 && incoming.Status == IncomingMessageStatus.QUEUED; i++)
                {
                    await Task.Delay(100);
                    incoming = await adapter.GetIncomingMessageAsync(posted.Id);
                }
                Assert.Equal(IncomingMessageStatus.REGISTERED, incoming.Status);
                Assert.Contains((await adapter.GetIncomingMessageSinceAsync(posted.Revision, 1000)).Messages, m => m.Id == posted.Id);
                // The stored incoming XML still contains the signature the adapter added before
                // posting.
                Assert.Contains("signatureValue", Text(await adapter.GetIncomingXmlAsync(posted.Id)));

                // The reply is picked from the outgoing chunk after the revision noted before
                // posting, by the posted message's repository id.
                var reply = (await adapter.GetOutgoingMessageSinceAsync(since, 1000)).Messages.Single(m => m.IncomingMessageRepositoryId == posted.Id);
                Assert.Equal("Acknowledgement", (await adapter.GetOutgoingMessage(reply.Id)).MessageType);
                var acknowledgement = (XrOutAcknowledgement)XrMessageFactory.GetXrMessage(Text(await adapter.GetOutgoingXmlAsync(reply.Id)));
                // The acknowledgement's messageId equals the outgoing record id, its inReplyTo is
                // the posted message, and its SendTo is GW001.
                Assert.Equal(new[] { reply.Id, posted.Id, "GW001" }, new[] { acknowledgement.MessageId.Id, InReplyTo(acknowledgement), acknowledgement.SendTo });
            }
        }

        [Fact]
        public async Task InAndOutMessagesWithXmlPrintFormsAttachmentsListsAndStreams()
        {
            using (var connection = Connect())
            {
                // Posted with a text attachment, so AssertCollection has an attachment to find on
                // the incoming message and its first version.
                var message = await Post(connection, await Sign(connection, Messages.MarginAmountsReport()), FileContent.FromString("note.txt", "see this"));
                Assert.True(message.HasAttachment);
                await AssertCollection(connection.IncomingMessages, message.Id, m => m.Id, m => m.Revision, "marginAmountReportRegistration", "note.txt");
                // Two versions are expected: queued at posting, then registered once processed.
                Assert.Equal(new[] { IncomingMessageStatus.QUEUED, IncomingMessageStatus.REGISTERED },
                    (await connection.IncomingMessages.GetMessageHistoryListAsync(message.Id)).Select(m => m.Status).ToArray());

                // The reply is expected in the outgoing stream after the incoming message's
                // revision.
                var reply = (await connection.OutgoingMessages.Stream.GetChunkAsync(message.Revision)).Messages.Single(m => m.IncomingMessageRepositoryId == message.Id);
                Assert.Equal("GW001", reply.ReceiverId);
                // No attachment name is expected for the reply.
                await AssertCollection(connection.OutgoingMessages, reply.Id, m => m.Id, m => m.Revision, "nonpublicExecutionReportAcknowledgement", null);
                var byDate = await connection.OutgoingMessages.List.OrderByDescending(m => m.Date).GetPageAsync(0, 1000);
                // The server's page, read newest first by date, must equal a local descending sort
                // of the same page.
                Assert.Equal(byDate.OrderByDescending(m => m.Date).Select(m => m.Id), byDate.Select(m => m.Id));
            }
        }

        [Fact]
        public async Task MasterAgreementIsRegisteredAndAmended()
        {
            using (var connection = Connect())
            {
                var agreements = connection.MasterAgreements;
                // Revision noted before posting, so the chunk read afterward holds only this
                // test's agreement.
                var since = await LastRevision(agreements.Stream);
                await Post(connection, await Sign(connection, Messages.MasterAgreement()), FileContent.FromString("scan.pdf", "%PDF"));
                var agreement = (await agreements.Stream.GetChunkAsync(since)).Messages.Single();
                Assert.Equal(new[] { "GW001", "CP002", "RISDA", "2011" }, new[] { agreement.PartyA, agreement.PartyB, agreement.MasterAgreementType, agreement.MasterAgreementVersion });
                // The reporting agent comes from the reportingParty element: GW001 reports for
                // itself on product swap.
                Assert.Equal("GW001 GW001 swap", string.Join(" ", agreement.ReportingAgents.Select(a => $"{a.Party} {a.Agent} {a.Product}")));

                // Posting with the registered id and amendment set gives a second version, moving
                // the status from OPEN to AMENDED.
                var amended = await Post(connection, await Sign(connection, Messages.MasterAgreement(agreement.Id, amendment: true)));
                Assert.Equal(IncomingMessageStatus.REGISTERED, amended.Status);
                Assert.Equal(new[] { MasterAgreementStatus.OPEN, MasterAgreementStatus.AMENDED },
                    (await agreements.GetMessageHistoryListAsync(agreement.Id)).Select(a => a.Status).ToArray());
                // The first version's attachment is the scan posted at registration.
                await AssertCollection(agreements, agreement.Id, a => a.Id, a => a.Revision, "registeredMasterAgreement", "scan.pdf");
            }
        }

        [Fact]
        public async Task TradeIsRegisteredAndAmended()
        {
            using (var connection = Connect())
            {
                var trades = connection.RegisteredTrades;
                var since = await LastRevision(trades.Stream);
                await Post(connection, await Sign(connection, Messages.Trade()), FileContent.FromString("confirmation.txt", "confirmed"));
                var trade = (await trades.Stream.GetChunkAsync(since)).Messages.Single();
                // Product comes from the swap element and the UTI from the identifier with the UTI
                // scheme. Parties A and B and the local ids come from the participants'
                // identifiers.
                Assert.Equal(new[] { "swap", "UTI-1", "GW001", "CP002", "L-1", "L-2" }, new[] { trade.Product, trade.UTI, trade.PartyA, trade.PartyB }.Concat(trade.LocalTradeIds));
                Assert.Equal(TradeStatus.OPEN, trade.Status);
                Assert.Equal(new DateTime(2024, 3, 1), trade.TradeDate);

                // An amendment with the trade's repository id keeps isCorrection false and must
                // still register.
                Assert.Equal(IncomingMessageStatus.REGISTERED, (await Post(connection, await Sign(connection, Messages.Trade(trade.Id, amendment: true)))).Status);
                await AssertCollection(trades, trade.Id, t => t.Id, t => t.Revision, "registeredTrade", "confirmation.txt");
            }
        }

        [Fact]
        public async Task FairValueReportIsRegisteredForATradeAndCorrected()
        {
            using (var connection = Connect())
            {
                // A fresh trade is registered first, because the fair value report refers to it by
                // repository id.
                var since = await LastRevision(connection.RegisteredTrades.Stream);
                await Post(connection, await Sign(connection, Messages.Trade()));
                var trade = (await connection.RegisteredTrades.Stream.GetChunkAsync(since)).Messages.Single();

                var reports = connection.FairValueReports;
                since = await LastRevision(reports.Stream);
                await Post(connection, await Sign(connection, Messages.FairValueReport(trade.Id)), FileContent.FromString("values.csv", "1;2"));
                var report = (await reports.Stream.GetChunkAsync(since)).Messages.Single();
                Assert.Equal(new[] { trade.Id, "GW001" }, new[] { report.TradeId, report.Party });

                // Passing the report id sets isCorrection, so the history reads REGISTERED then
                // CORRECTED.
                await Post(connection, await Sign(connection, Messages.FairValueReport(trade.Id, report.Id)));
                Assert.Equal(new[] { FairValueReportStatus.REGISTERED, FairValueReportStatus.CORRECTED },
                    (await reports.GetMessageHistoryListAsync(report.Id)).Select(r => r.Status).ToArray());
                await AssertCollection(reports, report.Id, r => r.Id, r => r.Revision, "registeredFairValueReport", "values.csv");
            }
        }

        [Fact]
        public async Task MarginAmountsReportIsRegisteredAndCorrected()
        {
            using (var connection = Connect())
            {
                var reports = connection.MarginAmountsReports;
                var since = await LastRevision(reports.Stream);
                await Post(connection, await Sign(connection, Messages.MarginAmountsReport()), FileContent.FromString("margins.csv", "3;4"));
                var report = (await reports.Stream.GetChunkAsync(since)).Messages.Single();
                Assert.Equal(new[] { "CP-1", "GW001" }, new[] { report.Portfolio, report.Party });

                // Same correction flow as the fair value report, keyed by the margin report's id.
                await Post(connection, await Sign(connection, Messages.MarginAmountsReport(report.Id)));
                Assert.Equal(new[] { MarginAmountsReportStatus.REGISTERED, MarginAmountsReportStatus.CORRECTED },
                    (await reports.GetMessageHistoryListAsync(report.Id)).Select(r => r.Status).ToArray());
                await AssertCollection(reports, report.Id, r => r.Id, r => r.Revision, "registeredMarginAmountReport", "margins.csv");
            }
        }

        [Fact]
        public async Task MessageIsRejectedWithTheExceptionThatFits()
        {
            using (var connection = Connect("gateway", "gateway"))
            {
                // The empty body and unknown sender XX999 make the server reject the message. It
                // is still signed with the gateway account's certificate.
                var message = await Sign(connection, Messages.Message("marginAmountReportRegistration", "", sentBy: "XX999"));

                var rejected = await Post(connection, message);
                Assert.Equal(IncomingMessageStatus.REJECTED, rejected.Status);
                // The reply is read from one revision below the rejected message and picked by its
                // incoming id.
                var reply = (await connection.OutgoingMessages.Stream.GetChunkAsync(rejected.Revision - 1)).Messages.Single(m => m.IncomingMessageRepositoryId == rejected.Id);
                var exception = (XrOutException)XrMessageFactory.GetXrMessage(Text(await connection.OutgoingMessages.GetMessageXmlAsync(reply.Id)));
                // The reason carried in the exception reply is the unknown sender error.
                Assert.Equal(XrError.E_SENDER_DOESNT_EXIST, exception.Reason);
                Assert.Equal(rejected.Id, InReplyTo(exception));
            }
        }

        /// <summary>
        /// Reads the header's inReplyTo with the repository scheme by XPath and returns it as a
        /// string.
        /// </summary>
        private static string InReplyTo(XrMessage reply) =>
            reply["//fpml:header/fpml:inReplyTo[@messageIdScheme='RepositoryMessageId']"].AsString;

        private static async Task<long> LastRevision<T>(IMessageStream<T> stream)
        {
            // Reads from revision 0 with no size limit. A null chunk means an empty stream, which
            // gives revision 0.
            var chunk = await stream.GetChunkAsync(0, int.MaxValue);
            return chunk?.LastRevision ?? 0;
        }

        /// <summary>
        /// One item of a collection: read (and 304 since its revision), its XML, print form and
        /// attachment, found in the list (count, page, order) and in the stream; for collections
        /// with history, the first version with its XML, print form and attachment too.
        /// </summary>
        private static async Task AssertCollection<T>(IMessageCollection<T> collection, string id, Expression<Func<T, string>> idSelector,
            Func<T, long> revisionOf, string xmlRoot, string firstAttachment)
        {
            // List ordering needs the expression form of the selector, while results are read
            // through this compiled copy.
            var idOf = idSelector.Compile();
            var item = await collection.GetMessageAsync(id);
            var revision = revisionOf(item);
            // Asking with the item's current revision means nothing changed, which surfaces as
            // NotModifiedException. One revision lower returns the item again.
            await Assert.ThrowsAsync<NotModifiedException>(() => collection.GetMessageAsync(id, revision));
            Assert.Equal(id, idOf(await collection.GetMessageAsync(id, revision - 1)));
            await Assert.ThrowsAsync<NotFoundException>(() => collection.GetMessageAsync("NO-SUCH-ID"));

            var xml = await collection.GetMessageXmlAsync(id);
            // The leading colon matches the root name under any namespace prefix.
            Assert.Contains(":" + xmlRoot, Text(xml));
            var printForm = await collection.GetMessagePrintFormAsync(id);
            Assert.Equal(("text/html", id + ".html"), (printForm.ContentType, printForm.Name));
            Assert.Contains("<title>" + xmlRoot + "</title>", Text(printForm));

            var count = await collection.List.GetCountAsync();
            // One page sized by the count holds every item, so the order check covers them all.
            var all = await collection.List.OrderByDescending(idSelector).GetPageAsync(0, (int)count);
            // The server's descending id order must equal an ordinal string sort of the same ids.
            Assert.Equal(all.Select(idOf).OrderByDescending(i => i, StringComparer.Ordinal), all.Select(idOf));
            Assert.Contains(id, all.Select(idOf));
            // A page of size 1 starting at the last index still holds exactly one item.
            Assert.Single(await collection.List.OrderBy(idSelector).GetPageAsync((int)count - 1, 1));
            // Reading the stream from one revision below, limited to one message, returns this
            // item.
            Assert.Equal(id, idOf((await collection.Stream.GetChunkAsync(revision - 1, 1)).Messages.Single()));

            // Collections without history keep no attachment on the item itself.
            var history = collection as IHistoryMessageCollection<T>;
            if (history == null)
            {
                await Assert.ThrowsAsync<NotFoundException>(() => collection.GetMessageAttachmentAsync(id));
                return;
            }
            var versions = await history.GetMessageHistoryListAsync(id);
            // Exactly two versions are expected, and the last one carries the item's current
            // revision.
            Assert.Equal(2, versions.Count);
            Assert.Equal(revision, revisionOf(versions[1]));
            // Version 0 must be older than the current revision.
            Assert.True(revisionOf(await history.GetMessageHistoryAsync(id, 0)) < revision);
            Assert.Contains(":" + xmlRoot, Text(await history.GetMessageHistoryXmlAsync(id, 0)));
            Assert.Contains("<title>" + xmlRoot + "</title>", Text(await history.GetMessageHistoryPrintFormAsync(id, 0)));
            Assert.Equal(firstAttachment, (await history.GetMessageHistoryAttachmentAsync(id, 0)).Name);
            // Only incoming messages keep the attachment on the current item. For the other
            // collections it is found only on the first version.
            if (typeof(T) == typeof(IncomingMessage))
                Assert.Equal(firstAttachment, (await collection.GetMessageAttachmentAsync(id)).Name);
            else
                await Assert.ThrowsAsync<NotFoundException>(() => collection.GetMessageAttachmentAsync(id));
        }
    }
}
