/*
 * End-to-end tests run the gateway's Service against a repository ApiServer started in-process,
 * each test on its own port so they can run side by side. Gateway builds a TestGateway, adds a
 * user with the test certificate and points every service URL at that port. It then creates the
 * three message models and waits for their InitAsync. Start builds the Service, hands it to the
 * window and the sent and received models, and starts it. Tests drop files or drafts and use
 * WaitFor on files, rows or dispatcher-side model state, because the service works on its own
 * threads and reports through the window's dispatcher.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using CYVANO.Gateway.Data.ConfigDb;
using CYVANO.Gateway.Data.MessagesDb;
using CYVANO.Gateway.Interfaces;
using CYVANO.Gateway.Models;
using CYVANO.Gateway.Tests;
using CYVANO.PublicAPI.Tests;
using LinqToDB;
using RepositoryServer;
using Xunit;

namespace CYVANO.Gateway.ServiceTests
{
    /// <summary>
    /// The Service as ServiceWindow runs it, against the repository server stand-in started by each
    /// test on its own port, on databases made by CYVANO.Gateway.Data.Manage's commands.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// The window's side of one running service: its models, built and handed the service as
        /// ServiceWindow does.
        /// </summary>
        private sealed class Gateway : IDisposable
        {
            public TestGateway Window { get; }
            public ServiceStatusModel Status { get; } = new ServiceStatusModel();
            public SentMessagesModel Sent { get; }
            public ReceivedMessagesModel Received { get; }
            public DraftMessagesModel Drafts { get; }
            /// <summary>
            /// Service stays null until Start, so Dispose has to check it.
            /// </summary>
            public Service Service { get; private set; }

            /// <summary>
            /// beforeStart runs after the window's Start and folder settings but before the models
            /// load, so drafts or counters it sets are seen at InitAsync.
            /// </summary>
            public Gateway(int port, Action<TestGateway> beforeStart = null)
            {
                Window = new TestGateway();
                using (var db = new ConfigDbTools(Window.ConfigDbConnectionString, false).Create())
                {
                    var userId = db.InsertWithInt32Identity(new User { Username = "gateway", Password = "gateway", CertThumbprint = TestCertificate.Thumbprint });
                    // With no Where, every Application row gets the new user.
                    db.Application.Set(a => a.UserId, userId).Update();
                    // Every ServiceUrls row is rewritten, so whichever URL type the settings pick
                    // leads to the local server.
                    db.ServiceUrls.Set(u => u.Url, $"http://localhost:{port}/").Update();
                }
                // Start runs on the existing files after the user and URL changes above, so the
                // settings built from them see both.
                Window.Start();
                Window.Settings.OutFolder = Folder("out");
                Window.Settings.ErrorFolder = Folder("error");
                // One-second polling keeps the WaitFor loops short.
                Window.Settings.PollingRateSec = 1;
                beforeStart?.Invoke(Window);

                Sent = new SentMessagesModel(Window.MessagesDbTools, Window.Settings, Window);
                Received = new ReceivedMessagesModel(Window.MessagesDbTools, Window.Settings, Window);
                Drafts = new DraftMessagesModel(Window.MessagesDbTools, Window.Settings, Window);
                // The three lists load at the same time; WaitAll blocks until all are filled, so a
                // test never sees a half-loaded model.
                Task.WaitAll(Sent.InitAsync(), Received.InitAsync(), Drafts.InitAsync());
            }

            /// <summary>
            /// CreateDirectory returns the existing directory when it is already there, so Folder
            /// both makes a folder and gives its full path.
            /// </summary>
            public string Folder(string name) => Directory.CreateDirectory(Path.Combine(Window.Folder, name)).FullName;

            public void Start()
            {
                // Drafts gets no SetService call; it reaches the service through Window.Service,
                // which is set here.
                Window.Service = Service = new Service(Status, Window.Settings, Sent, Received, Drafts, Window);
                Sent.SetService(Service);
                Received.SetService(Service);
                Service.Start();
            }

            /// <summary>
            /// Reads on the dispatcher after what the service has queued there (Mono's
            /// Dispatcher.Invoke from another thread does not return); a test resumed by a model's
            /// task may already run on it.
            /// </summary>
            public T OnDispatcher<T>(Func<T> get)
            {
                // If the caller already runs on the dispatcher, get runs directly; queuing it and
                // blocking on Result there would never finish.
                if (Window.CurrentDispatcher.CheckAccess())
                {
                    return get();
                }

                var done = new TaskCompletionSource<T>();
                // The item goes behind what is already queued at Normal priority, and the calling
                // thread blocks on the result.
                Window.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => done.SetResult(get())));
                return done.Task.Result;
            }

            public string[] Messages(ServiceMessageType type) =>
                OnDispatcher(() => Window.ServiceMessages.Messages.Where(m => m.Type == type).Select(m => m.Text).ToArray());

            /// <summary>
            /// Each call opens a new context, so it sees the rows committed at the moment of the
            /// call.
            /// </summary>
            public T[] Rows<T>(Func<MessagesDb, IQueryable<T>> table)
            {
                using (var db = Window.MessagesDbTools.Create())
                {
                    return table(db).ToArray();
                }
            }

            public void Dispose()
            {
                Service?.Stop();
                Window.Dispose();
            }
        }

        /// <summary>
        /// Reading Thumbprint runs TestCertificate's setup; the value is discarded.
        /// </summary>
        public ServiceTests()
        {
            // The certificate goes into the store before anything opens one.
            _ = TestCertificate.Thumbprint;
        }

        /// <summary>
        /// The account string repeats the Gateway user's name, password and certificate thumbprint
        /// (spaces removed), with party GW001, so the service's requests match that account.
        /// </summary>
        private static ApiServer StartServer(int port) =>
            Program.Start(new[] { port.ToString(), "--party", "GW001", "--account", "gateway:gateway:GW001:" + TestCertificate.Thumbprint.Replace(" ", "") });

        /// <summary>
        /// Up to 300 checks 100 ms apart, about 30 seconds. The final assert checks again, so a
        /// timeout fails the test.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }

            Assert.True(condition());
        }

        /// <summary>A new trade with a UTI, from GW001 unless another sender is given.</summary>
        private static string Trade(string messageId, string sentBy = "GW001") =>
            "<fpml:nonpublicExecutionReport xmlns:fpml='http://www.fpml.org/FpML-5/recordkeeping' xmlns:rtsrep='http://www.fpml.ru/repository' fpmlVersion='5-7'>"
            + $"<fpml:header><fpml:messageId messageIdScheme='UserMessageId'>{messageId}</fpml:messageId><fpml:sentBy>{sentBy}</fpml:sentBy>"
            + "<fpml:sendTo>SPB01</fpml:sendTo><fpml:creationTimestamp>2024-03-01T10:00:00</fpml:creationTimestamp></fpml:header>"
            + "<fpml:isCorrection>false</fpml:isCorrection><fpml:correlationId correlationIdScheme=''>C1</fpml:correlationId><fpml:asOfDate>2024-03-01</fpml:asOfDate>"
            + "<fpml:trade><fpml:tradeHeader><fpml:partyTradeIdentifier><fpml:partyReference href='SPB01'/><fpml:tradeId tradeIdScheme='UTI'>UTI-1</fpml:tradeId></fpml:partyTradeIdentifier>"
            + "<fpml:partyTradeIdentifier><fpml:partyReference href='GW001'/><fpml:tradeId>L-1</fpml:tradeId></fpml:partyTradeIdentifier>"
            + "<fpml:tradeDate>2024-03-01</fpml:tradeDate></fpml:tradeHeader><fpml:swap><fpml:productType>IRS</fpml:productType></fpml:swap></fpml:trade>"
            + "<fpml:party id='GW001'><fpml:partyId>GW001</fpml:partyId></fpml:party></fpml:nonpublicExecutionReport>";

        /// <summary>
        /// 32 hex digits, new each call, so the server never sees a message id twice.
        /// </summary>
        private static string NewId() => Guid.NewGuid().ToString("N");

        [Fact]
        public void StartPostsEachOutgoingFileRecordsItAndMovesItToSentOrError()
        {
            using (StartServer(18120))
            using (var gateway = new Gateway(18120))
            {
                var messageId = NewId();
                File.WriteAllText(Path.Combine(gateway.Folder("out"), "trade.xml"), Trade(messageId));
                // The second file is not well-formed XML, so it must end in the error folder.
                File.WriteAllText(Path.Combine(gateway.Folder("out"), "bad.xml"), "<trade");

                gateway.Start();

                // SentFolder is never set by Gateway, so it is read from the settings; the error
                // folder is the one Folder created.
                WaitFor(() => File.Exists(Path.Combine(gateway.Window.Settings.SentFolder, "trade.xml")) && File.Exists(Path.Combine(gateway.Folder("error"), "bad.xml")));
                // An empty out folder means both files were taken, one way or the other.
                Assert.Empty(Directory.GetFiles(gateway.Folder("out")));

                var sent = gateway.Rows(db => db.SentMessages).Single();
                // The trade's messageId becomes the sent row's UserId, and its UTI tradeId becomes
                // UTI.
                Assert.Equal(messageId, sent.UserId);
                Assert.Equal("UTI-1", sent.UTI);
                // The dispatcher-side list must show the same RepositoryId as the database row.
                Assert.Equal(new[] { sent.RepositoryId }, gateway.OnDispatcher(() => gateway.Sent.Messages.Select(m => m.RepositoryId).ToArray()));
                Assert.Contains(gateway.Messages(ServiceMessageType.Error), m => m.StartsWith("bad.xml was not sent"));
            }
        }

        [Fact]
        public void PollingUpdatesStatusesAndSavesRepliesLinkedToTheirSentMessages()
        {
            using (StartServer(18121))
            using (var gateway = new Gateway(18121))
            {
                File.WriteAllText(Path.Combine(gateway.Folder("out"), "1.xml"), Trade(NewId()));
                // sentBy XX999 is not the configured party GW001, so this trade gets rejected.
                File.WriteAllText(Path.Combine(gateway.Folder("out"), "2.xml"), Trade(NewId(), "XX999"));

                gateway.Start();

                // Both rows having a linked reply and a status other than QUEUED shows polling
                // handled both streams.
                WaitFor(() => gateway.Rows(db => db.SentMessages.Where(m => m.ReceivedMessageId != null && m.CurrentStatus != SentMessageStatus.QUEUED)).Length == 2);
                var sent = gateway.Rows(db => db.SentMessages.OrderBy(m => m.Id));
                var received = sent.Select(s => gateway.Rows(db => db.ReceivedMessages.Where(r => r.Id == s.ReceivedMessageId)).Single()).ToArray();

                // In Id order, the GW001 trade is REGISTERED and the XX999 one REJECTED.
                Assert.Equal(new[] { SentMessageStatus.REGISTERED, SentMessageStatus.REJECTED }, sent.Select(m => m.CurrentStatus).ToArray());
                Assert.Equal("Trade", sent[0].Type);
                Assert.Equal(new[] { ReceivedMessageType.Acknowledgement, ReceivedMessageType.Exception }, received.Select(m => m.Type).ToArray());
                Assert.Equal(MessageContentType.Trade, received[0].ContentType);
                // The rejection details name the wrong sender.
                Assert.Contains("XX999", received[1].Details);
                // Each reply's SentMessageId points back at the row whose ReceivedMessageId points
                // to it.
                Assert.Equal(sent.Select(m => (long?)m.Id), received.Select(m => m.SentMessageId));
                // Each reply is written as RepositoryId.xml in InFolder, and the file's content
                // includes signedDocument.
                Assert.All(received, m => Assert.Contains("signedDocument", File.ReadAllText(Path.Combine(gateway.Window.Settings.InFolder, m.RepositoryId + ".xml"))));
                WaitFor(() => gateway.OnDispatcher(() => gateway.Received.Messages.Count) == 2
                    && gateway.OnDispatcher(() => gateway.Sent.Messages.All(m => m.ReceivedMessageId != null)));

                // A new ServiceModel reads the config database, so this checks the revision
                // counters were saved and not only held in memory.
                var saved = new ServiceModel(new ConfigDbTools(gateway.Window.ConfigDbConnectionString, false));
                Assert.True(saved.LastReceivedRevisionOfSentMessage > 0);
                Assert.True(saved.LastReceivedRevisionOfReceivedMessage > 0);
            }
        }

        [Fact]
        public void StopEndsPollingAndReportsTheServiceStopped()
        {
            using (StartServer(18122))
            using (var gateway = new Gateway(18122))
            {
                gateway.Start();
                WaitFor(() => gateway.OnDispatcher(() => gateway.Status.IsRunning));

                gateway.Service.Stop();
                // The file is written after Stop; two one-second polling intervals later it must
                // still be in the out folder.
                File.WriteAllText(Path.Combine(gateway.Folder("out"), "late.xml"), Trade(NewId()));
                Thread.Sleep(2000);

                Assert.False(gateway.Service.IsRunning);
                Assert.False(gateway.OnDispatcher(() => gateway.Status.IsRunning));
                Assert.Contains("Service stopped.", gateway.Messages(ServiceMessageType.Info));
                Assert.True(File.Exists(Path.Combine(gateway.Folder("out"), "late.xml")));
            }
        }

        [Fact]
        public async Task GetAllMessagesOnFreshDatabasesReadsBothStreamsAgain()
        {
            using (StartServer(18123))
            {
                long sentRevision, receivedRevision;
                string[] sent, received;

                using (var first = new Gateway(18123))
                {
                    File.WriteAllText(Path.Combine(first.Folder("out"), "1.xml"), Trade(NewId()));
                    first.Start();
                    // Waiting for a REGISTERED row with a linked reply means both streams were
                    // read once.
                    WaitFor(() => first.Rows(db => db.SentMessages.Where(m => m.ReceivedMessageId != null && m.CurrentStatus == SentMessageStatus.REGISTERED)).Length == 1);
                    first.Service.Stop();
                    // Each row is flattened to a string that includes its links, so the second run
                    // can be compared field for field.
                    sent = first.Rows(db => db.SentMessages).Select(m => m.RepositoryId + m.CurrentStatus + m.ReceivedMessageId).ToArray();
                    received = first.Rows(db => db.ReceivedMessages).Select(m => m.RepositoryId + m.Type + m.ContentType + m.SentMessageId).ToArray();
                    sentRevision = first.Window.Settings.LastReceivedRevisionOfSentMessage;
                    receivedRevision = first.Window.Settings.LastReceivedRevisionOfReceivedMessage;
                }

                // New databases with the counters already past everything: polling reads nothing.
                using (var second = new Gateway(18123, window =>
                {
                    window.Settings.LastReceivedRevisionOfSentMessage = sentRevision;
                    window.Settings.LastReceivedRevisionOfReceivedMessage = receivedRevision;
                }))
                {
                    second.Start();
                    // One finished poll with an empty table shows the copied counters made polling
                    // skip the old messages.
                    WaitFor(() => second.OnDispatcher(() => second.Status.LastPollDateTime != null));
                    Assert.Empty(second.Rows(db => db.SentMessages));

                    // GetAllMessages reads both streams again even though the counters are already
                    // past them.
                    await second.Sent.GetAllMessages();
                    await second.Received.GetAllMessages();

                    Assert.Equal(sent, second.Rows(db => db.SentMessages).Select(m => m.RepositoryId + m.CurrentStatus + m.ReceivedMessageId));
                    Assert.Equal(received, second.Rows(db => db.ReceivedMessages).Select(m => m.RepositoryId + m.Type + m.ContentType + m.SentMessageId));
                    // The received list holds the one reply reloaded by GetAllMessages.
                    Assert.Equal(1, second.OnDispatcher(() => second.Received.Messages.Count));
                }
            }
        }

        [Fact]
        public async Task SendSelectedPostsTheCheckedUnsentDraftsThroughTheRunningService()
        {
            using (StartServer(18124))
            using (var gateway = new Gateway(18124, window =>
            {
                // The drafts are inserted before the models load, so DraftMessagesModel lists
                // them. A fresh suffix on each message id keeps the server from seeing repeats.
                using (var db = window.MessagesDbTools.Create())
                {
                    foreach (var id in new[] { "checked", "unchecked" })
                    {
                        db.Insert(new Data.MessagesDb.DraftMessage { FileName = id + ".xml", PacketName = "P", DateTime = DateTime.Now, UserId = id, Type = "Trade", ValidationErrors = "", XmlContent = Trade(id + NewId()), IsSent = YesNoEnum.No });
                    }
                }
            }))
            {
                gateway.Start();
                // Only the checked, unsent draft may be posted.
                gateway.Drafts.Messages.Single(m => m.UserId == "checked").IsChecked = true;

                await gateway.Drafts.PostMessages();

                // Ordered by UserId, checked comes before unchecked; only the checked one turns
                // Yes.
                Assert.Equal(new[] { "checked" + YesNoEnum.Yes, "unchecked" + YesNoEnum.No }, gateway.Rows(db => db.DraftMessages.OrderBy(m => m.UserId)).Select(m => m.UserId + m.IsSent));
                Assert.StartsWith("checked", gateway.Rows(db => db.SentMessages).Single().UserId);
            }
        }

        [Fact]
        public async Task DownloadOfSentAndReceivedXmlAsksTheServiceForFilesNotInTheFolder()
        {
            using (StartServer(18125))
            using (var gateway = new Gateway(18125))
            {
                var messageId = NewId();
                File.WriteAllText(Path.Combine(gateway.Folder("out"), "1.xml"), Trade(messageId));
                gateway.Start();
                WaitFor(() => gateway.OnDispatcher(() => gateway.Received.Messages.Count) == 1);
                var reply = Path.Combine(gateway.Window.Settings.InFolder, gateway.Received.Messages[0].RepositoryId + ".xml");
                var text = File.ReadAllText(reply);
                // Deleting the saved reply makes the download fetch it from the service.
                File.Delete(reply);

                // Checking changes items owned by the dispatcher, so it runs there; the 0 only
                // gives OnDispatcher a value to return.
                gateway.OnDispatcher(() =>
                {
                    gateway.Sent.CheckCurrentItems(true);
                    gateway.Received.CheckCurrentItems(true);
                    return 0;
                });
                await gateway.Sent.DownloadXmlSelectedMessages();
                await gateway.Received.DownloadXmlSelectedMessages();

                Assert.Contains(messageId, File.ReadAllText(Path.Combine(gateway.Window.Settings.SentFolder, gateway.Sent.Messages[0].RepositoryId + ".xml")));
                // Both texts are compared without a leading byte order mark, so only the content
                // must match.
                Assert.Equal(text.TrimStart('\uFEFF'), File.ReadAllText(reply).TrimStart('\uFEFF'));
            }
        }
    }
}
