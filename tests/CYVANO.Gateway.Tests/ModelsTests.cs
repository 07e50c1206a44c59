/*
 * Tests exercise the message-list models and ServiceModel on a TestGateway's databases without a
 * running service. Rows are seeded with AddDraft, AddSent and AddReceived, and a model loads them
 * with InitAsync. The tests then drive filters, checks, downloads, copy, delete and posting,
 * comparing the visible list from Shown with the database. Where a service is needed, a
 * TestService records what it was asked in Posted and Fetched. Errors reads the gateway's service
 * messages, where the models report failures instead of throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CYVANO.Gateway.Data.ConfigDb;
using CYVANO.Gateway.Data.MessagesDb;
using CYVANO.Gateway.Interfaces;
using CYVANO.Gateway.Models;
using LinqToDB;
using Xunit;

namespace CYVANO.Gateway.Tests
{
    public class ModelsTests
    {
        /// <summary>
        /// A fixed time of day makes the date-filter boundaries exact.
        /// </summary>
        private static readonly DateTime Day1 = new DateTime(2024, 1, 1, 10, 0, 0);

        /// <summary>
        /// The Shown overloads list the visible items in display order: UserId for drafts,
        /// RepositoryId for sent and received.
        /// </summary>
        private static string[] Shown(DraftMessagesModel model) => model.Messages.Select(m => m.UserId).ToArray();

        private static string[] Shown(SentMessagesModel model) => model.Messages.Select(m => m.RepositoryId).ToArray();

        private static string[] Shown(ReceivedMessagesModel model) => model.Messages.Select(m => m.RepositoryId).ToArray();

        private static string[] Errors(TestGateway gateway) =>
            gateway.ServiceMessages.Messages.Where(m => m.Type == ServiceMessageType.Error).Select(m => m.Text).ToArray();

        [Fact]
        public async Task StartUpCreatesTheSettingsRowOnceAndLoadsTheThreeLists()
        {
            using (var gateway = new TestGateway())
            {
                // These are the defaults of the settings row the gateway's first start created.
                Assert.Equal(10025, gateway.Settings.LocalHostPort);
                Assert.Equal("https://service.example", gateway.Settings.ServiceUrl);

                gateway.AddDraft("d1", Day1, YesNoEnum.No);
                gateway.AddSent("R-1", Day1, SentMessageStatus.REGISTERED);
                gateway.AddReceived("O-1", Day1, ReceivedMessageType.Acknowledgement, MessageContentType.Trade);

                // A second start upgrades the existing files and reuses the Application row.
                gateway.Start();

                using (var db = new ConfigDbTools(gateway.ConfigDbConnectionString, false).Create())
                {
                    // The second start must reuse the existing Application row, not add another.
                    Assert.Equal(1, db.Application.Count());
                }

                var sent = new SentMessagesModel(gateway.MessagesDbTools, gateway.Settings, gateway);
                await sent.InitAsync();
                var received = new ReceivedMessagesModel(gateway.MessagesDbTools, gateway.Settings, gateway);
                await received.InitAsync();
                var drafts = new DraftMessagesModel(gateway.MessagesDbTools, gateway.Settings, gateway);
                await drafts.InitAsync();

                // Each list loads the row added before the second start, so the upgrade kept the
                // data.
                Assert.Equal(new[] { "R-1" }, Shown(sent));
                Assert.Equal(new[] { "O-1" }, Shown(received));
                Assert.Equal(new[] { "d1" }, Shown(drafts));
            }
        }

        [Fact]
        public void SettingsSavedByUpdateAreReadBackWithTheUser()
        {
            using (var gateway = new TestGateway())
            {
                var settings = gateway.Settings;
                settings.LocalHostPort = 10100;
                settings.OutFolder = "/gw/out";
                settings.InFolder = "/gw/in";
                settings.SentFolder = "/gw/sent";
                settings.ErrorFolder = "/gw/error";
                settings.DraftFolder = "/gw/draft";
                settings.LastReceivedRevisionOfSentMessage = 42;
                settings.LastReceivedRevisionOfReceivedMessage = 7;
                // Update writes the settings to the config database; the user is attached
                // separately below, and a new ServiceModel reads both back.
                settings.Update();

                var configDbTools = new ConfigDbTools(gateway.ConfigDbConnectionString, false);

                using (var db = configDbTools.Create())
                {
                    var userId = db.InsertWithInt32Identity(new User { Username = "login", Password = "secret", CertThumbprint = "AB12" });
                    db.Application.Set(a => a.UserId, userId).Update();
                }

                var again = new ServiceModel(configDbTools);

                Assert.Equal(10100, again.LocalHostPort);
                Assert.Equal(new[] { "/gw/out", "/gw/in", "/gw/sent", "/gw/error", "/gw/draft" },
                    new[] { again.OutFolder, again.InFolder, again.SentFolder, again.ErrorFolder, again.DraftFolder });
                Assert.Equal(42, again.LastReceivedRevisionOfSentMessage);
                Assert.Equal(7, again.LastReceivedRevisionOfReceivedMessage);
                Assert.Equal("login", again.Login);
                Assert.Equal("secret", again.Password);
                Assert.Equal("AB12", again.Certificate.Thumbprint);
            }
        }

        [Fact]
        public async Task DraftFiltersSelectTheRowsShownAndChecksFollowThem()
        {
            using (var gateway = new TestGateway())
            {
                gateway.AddDraft("alpha", Day1, YesNoEnum.No, "P1", "Trade");
                gateway.AddDraft("beta", Day1.AddDays(2), YesNoEnum.Yes, "P2", "FairValue");
                gateway.AddDraft("gamma", Day1.AddDays(4), YesNoEnum.No, "P2", "Trade");
                var drafts = new DraftMessagesModel(gateway.MessagesDbTools, gateway.Settings, gateway);
                await drafts.InitAsync();

                // Dates are day 1, 3 and 5, and the list shows newest first: gamma, beta, alpha.
                Assert.Equal(new[] { "gamma", "beta", "alpha" }, Shown(drafts));
                // Setting a filter property reapplies the filter at once, with no separate call.
                drafts.Filter.IsSent = false;
                Assert.Equal(new[] { "gamma", "alpha" }, Shown(drafts));
                // Matching ignores case, so p2 finds packet P2; with IsSent false still set, only
                // gamma is left.
                drafts.Filter.IdOrFileOrPacketOrType = "p2";
                Assert.Equal(new[] { "gamma" }, Shown(drafts));
                drafts.ClearFilters();
                // The same text filter also matches Type, ignoring case.
                drafts.Filter.IdOrFileOrPacketOrType = "fairvalue";
                Assert.Equal(new[] { "beta" }, Shown(drafts));
                drafts.ClearFilters();

                // The end date counts as the whole day.
                drafts.Filter.StartGenerateDate = Day1.Date.AddDays(1);
                // From Jan 2 00:00 to Jan 3 as a whole day: beta at Jan 3 10:00 is in, gamma on
                // Jan 5 is out.
                drafts.Filter.EndGenerateDate = Day1.Date.AddDays(2);
                Assert.Equal(new[] { "beta" }, Shown(drafts));
                drafts.ClearFilters();
                Assert.Equal(3, drafts.Messages.Count);

                drafts.Filter.IsSent = false;
                // Only the visible rows, gamma and alpha, get checked; after clearing, the order
                // gamma, beta, alpha gives true, false, true.
                drafts.CheckCurrentItems(true);
                drafts.ClearFilters();
                Assert.Equal(new[] { true, false, true }, drafts.Messages.Select(m => m.IsChecked));
                Assert.True(drafts.HasCheckedItems);

                drafts.CheckCurrentItems(false);
                Assert.False(drafts.HasCheckedItems);
                drafts.Messages[1].IsChecked = true;
                // CheckCurrentItem recomputes HasCheckedItems after an item's IsChecked was set
                // directly.
                drafts.CheckCurrentItem();
                Assert.True(drafts.HasCheckedItems);
            }
        }

        [Fact]
        public async Task DraftDownloadsCopyAndDeleteTakeTheCheckedRows()
        {
            using (var gateway = new TestGateway())
            {
                // The packet name contains the CSV separator, so the CSV must quote it.
                gateway.AddDraft("alpha", Day1, YesNoEnum.No, "P;1");
                gateway.AddDraft("beta", Day1, YesNoEnum.No);
                var drafts = new DraftMessagesModel(gateway.MessagesDbTools, gateway.Settings, gateway);
                await drafts.InitAsync();
                drafts.Messages.Single(m => m.UserId == "alpha").IsChecked = true;

                await drafts.DownloadXmlSelectedMessages();
                drafts.DownloadCsvSelectedMessages();

                // Only the checked draft is written, as its FileName in DraftFolder.
                Assert.Equal(TestGateway.DraftXml("alpha"), File.ReadAllText(Path.Combine(gateway.Settings.DraftFolder, "alpha.xml")));
                Assert.False(File.Exists(Path.Combine(gateway.Settings.DraftFolder, "beta.xml")));
                var csv = File.ReadAllLines(Directory.GetFiles(gateway.Settings.DraftFolder, "*.csv").Single());
                // A header line plus one line for the single checked draft.
                Assert.Equal(2, csv.Length);
                Assert.Contains(";alpha;alpha.xml;\"P;1\";", csv[1]);

                // The checked alpha is copied into a new row that gets a new UserId and file name,
                // with the messageId in its XML replaced.
                await drafts.CopySelectedMessagesAsync();

                // The copy is placed at the top of the list.
                var copy = drafts.Messages[0];
                Assert.Equal(3, drafts.Messages.Count);
                Assert.NotEqual("alpha", copy.UserId);
                Assert.Equal(copy.UserId + ".xml", copy.FileName);
                Assert.Contains($">{copy.UserId}</messageId>", copy.XmlContent);
                Assert.DoesNotContain(">alpha<", copy.XmlContent);

                drafts.CheckCurrentItems(false);
                drafts.Messages.Single(m => m.UserId == "beta").IsChecked = true;
                // Only beta is checked now, so only beta is removed from both the list and the
                // database.
                drafts.DeleteSelectedMessages();

                // The list shows the copy first; the database, ordered by Id, has alpha before the
                // copy.
                Assert.Equal(new[] { copy.UserId, "alpha" }, Shown(drafts));
                using (var db = gateway.MessagesDbTools.Create())
                {
                    Assert.Equal(new[] { "alpha", copy.UserId }, db.DraftMessages.OrderBy(m => m.Id).Select(m => m.UserId).ToArray());
                    Assert.Equal(copy.XmlContent, db.DraftMessages.Single(m => m.Id == copy.Id).XmlContent);
                }

                // A folder that is missing: each download says so and the handler goes on.
                gateway.Settings.DraftFolder = Path.Combine(gateway.Settings.DraftFolder, "missing");
                drafts.CheckCurrentItems(true);
                drafts.DownloadCsvSelectedMessages();
                await drafts.DownloadXmlSelectedMessages();

                // Both downloads report one error each and neither throws.
                Assert.Equal(2, Errors(gateway).Count(e => e.Contains("download failed")));
            }
        }

        [Fact]
        public async Task XmlControllerCallsChangeTheDraftListOnTheDispatcher()
        {
            using (var gateway = new TestGateway())
            {
                var id = gateway.AddDraft("alpha", Day1, YesNoEnum.No);
                var drafts = new DraftMessagesModel(gateway.MessagesDbTools, gateway.Settings, gateway);
                await drafts.InitAsync();
                var onDispatcher = true;
                // Each handler ANDs in CheckAccess, so any change raised off the dispatcher leaves
                // the flag false.
                drafts.Messages.CollectionChanged += (s, e) => onDispatcher &= gateway.CurrentDispatcher.CheckAccess();
                drafts.Messages[0].PropertyChanged += (s, e) => onDispatcher &= gateway.CurrentDispatcher.CheckAccess();

                // As PUT /xml calls them from a Web API thread, after writing the database.
                await Task.Run(() => drafts.AddAsync(new Models.DraftMessage
                {
                    Id = id + 1, FileName = "new.xml", DateTime = Day1, PacketName = "", Type = "Trade",
                    UserId = "new", ValidationErrors = "", XmlContent = TestGateway.DraftXml("new"), IsSent = YesNoEnum.No
                }));
                // UpdateXmlModelMessage replaces the XML and UserId of the existing row with this
                // id.
                await Task.Run(() => drafts.UpdateXmlModelMessage(id, TestGateway.DraftXml("renamed"), "renamed"));

                // The added draft appears first, ahead of the renamed one.
                Assert.Equal(new[] { "new", "renamed" }, Shown(drafts));
                Assert.Equal(TestGateway.DraftXml("renamed"), drafts.Messages[1].XmlContent);
                Assert.True(onDispatcher);
            }
        }

        [Fact]
        public async Task PostMessagesSendsTheCheckedUnsentDraftsThroughTheService()
        {
            using (var gateway = new TestGateway())
            {
                gateway.AddDraft("alpha", Day1, YesNoEnum.No);
                gateway.AddDraft("beta", Day1, YesNoEnum.Yes);
                gateway.AddDraft("refuse", Day1, YesNoEnum.No);
                gateway.AddDraft("delta", Day1, YesNoEnum.No);
                var drafts = new DraftMessagesModel(gateway.MessagesDbTools, gateway.Settings, gateway);
                await drafts.InitAsync();
                drafts.CheckCurrentItems(true);
                drafts.Messages.Single(m => m.UserId == "delta").IsChecked = false;

                // Before Start the list of service messages tells why nothing was sent.
                await drafts.PostMessages();
                // With no service set, a single error is reported and nothing is marked sent.
                Assert.Single(Errors(gateway));

                var service = new TestService();
                // The drafts model reaches the service through the gateway's Service property.
                gateway.Service = service;
                await drafts.PostMessages();

                // Posted holds each file name followed by a semicolon. beta is already sent and
                // delta is unchecked; refuse is checked and unsent but produces an error instead.
                Assert.Equal("alpha.xml;", service.Posted);
                Assert.Contains("refuse.xml", Errors(gateway)[1]);
                using (var db = gateway.MessagesDbTools.Create())
                {
                    // Only alpha joins beta as sent; refuse stays No in the database.
                    Assert.Equal(new[] { "alpha", "beta" }, db.DraftMessages.Where(m => m.IsSent == YesNoEnum.Yes).OrderBy(m => m.Id).Select(m => m.UserId).ToArray());
                }

                Assert.Equal(YesNoEnum.Yes, drafts.Messages.Single(m => m.UserId == "alpha").IsSent);
            }
        }

        [Fact]
        public async Task SentListFiltersDownloadsAndTakesTheServiceChanges()
        {
            using (var gateway = new TestGateway())
            {
                var first = gateway.AddSent("R-1", Day1, SentMessageStatus.REGISTERED);
                gateway.AddSent("R-2", Day1.AddDays(3), SentMessageStatus.REJECTED);
                var sent = new SentMessagesModel(gateway.MessagesDbTools, gateway.Settings, gateway);
                await sent.InitAsync();

                // The text filter matches the status name, ignoring case.
                sent.Filter.IdOrStatus = "rejected";
                Assert.Equal(new[] { "R-2" }, Shown(sent));
                sent.ClearFilters();
                // A start date of Jan 2 drops R-1, dated Jan 1.
                sent.Filter.StartSentDate = Day1.Date.AddDays(1);
                Assert.Equal(new[] { "R-2" }, Shown(sent));
                sent.ClearFilters();

                // A file already in the sent folder is kept; the other one comes from the service.
                sent.CheckCurrentItems(true);
                File.WriteAllText(Path.Combine(gateway.Settings.SentFolder, "R-1.xml"), "<kept/>");
                var service = new TestService();
                sent.SetService(service);
                await sent.DownloadXmlSelectedMessages();
                sent.DownloadCsvSelectedMessages();

                // R-1.xml already exists, so only R-2 is fetched and the existing file is left as
                // it was.
                Assert.Equal("R-2;", service.Fetched);
                Assert.Equal("<kept/>", File.ReadAllText(Path.Combine(gateway.Settings.SentFolder, "R-1.xml")));
                Assert.Equal("<sent id=\"R-2\"/>", File.ReadAllText(Path.Combine(gateway.Settings.SentFolder, "R-2.xml")));
                // A header plus one line for each of the two checked rows.
                Assert.Equal(3, File.ReadAllLines(Directory.GetFiles(gateway.Settings.SentFolder, "*.csv").Single()).Length);

                // The service changes a status the filter no longer shows, then adds a message.
                sent.Filter.IdOrStatus = "registered";
                // The existing Id makes this an update: R-1 becomes ERROR, which no longer matches
                // the registered filter, so the list is empty.
                await Task.Run(() => sent.AddOrUpdateAsync(new Data.MessagesDb.SentMessage
                {
                    Id = first, RepositoryId = "R-1", UserId = "u", DateTime = Day1, CurrentStatus = SentMessageStatus.ERROR, CurrentStatusDateTime = Day1
                }));
                Assert.Empty(sent.Messages);
                sent.ClearFilters();
                // A new Id makes this an insert.
                await Task.Run(() => sent.AddOrUpdateAsync(new Data.MessagesDb.SentMessage
                {
                    Id = first + 5, RepositoryId = "R-3", UserId = "u", DateTime = Day1, CurrentStatus = SentMessageStatus.QUEUED, CurrentStatusDateTime = Day1
                }));

                // R-3 is placed first although dated before R-2, so an added message goes to the
                // top.
                Assert.Equal(new[] { "R-3", "R-2", "R-1" }, Shown(sent));
                Assert.Equal(SentMessageStatus.ERROR, sent.Messages[2].CurrentStatus);
                // The update keeps R-1's check from the earlier CheckCurrentItems(true).
                Assert.True(sent.Messages[2].IsChecked);
            }
        }

        [Fact]
        public async Task ReceivedListFiltersGetsAllThroughTheServiceAndDownloads()
        {
            using (var gateway = new TestGateway())
            {
                gateway.AddReceived("O-1", Day1, ReceivedMessageType.Acknowledgement, MessageContentType.Trade);
                gateway.AddReceived("O-2", Day1.AddDays(4), ReceivedMessageType.Exception, MessageContentType.FairValueReport);
                var received = new ReceivedMessagesModel(gateway.MessagesDbTools, gateway.Settings, gateway);
                await received.InitAsync();

                // The text filter matches the content type, ignoring case.
                received.Filter.IdOrTypeOrContent = "fairvalue";
                Assert.Equal(new[] { "O-2" }, Shown(received));
                received.ClearFilters();
                // The end date counts as the whole day, so O-1 at 10:00 on that day is kept.
                received.Filter.EndDate = Day1.Date;
                Assert.Equal(new[] { "O-1" }, Shown(received));
                received.ClearFilters();

                await received.GetAllMessages();
                // With no service set, GetAllMessages reports a single error.
                Assert.Single(Errors(gateway));

                var service = new TestService();
                // The TestService adds a row while handling get-all, and the model must reload it
                // afterwards.
                service.OnGetAll = () =>
                {
                    gateway.AddReceived("O-3", Day1, ReceivedMessageType.CounterpartyMessageNotification, MessageContentType.Trade);
                    return Task.CompletedTask;
                };
                received.SetService(service);
                await received.GetAllMessages();
                // O-3 comes first even though O-2 is dated later.
                Assert.Equal(new[] { "O-3", "O-2", "O-1" }, Shown(received));

                received.Messages[0].IsChecked = true;
                await received.DownloadXmlSelectedMessages();

                // Only the checked O-3 is fetched, and it is saved as O-3.xml in InFolder.
                Assert.Equal("O-3;", service.Fetched);
                Assert.Equal("<received id=\"O-3\"/>", File.ReadAllText(Path.Combine(gateway.Settings.InFolder, "O-3.xml")));
            }
        }
    }
}
