/*
 * Builds a throwaway gateway environment for tests. A unique temporary folder holds the
 * configuration and messages databases, which Start creates when absent and always upgrades, then
 * wraps in the settings model and the messages database tools, and points the draft, sent and in
 * folders inside it. The constructor runs Start and then starts a background thread whose
 * dispatcher serves as the window's dispatcher, so code under test can marshal work onto it. The
 * Add helpers insert rows straight into the messages database and return their identity, so tests
 * can seed drafts, sent and received messages. TestService answers the service calls in memory and
 * records what was posted or fetched.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using CYVANO.Gateway.Data.ConfigDb;
using CYVANO.Gateway.Data.Manage.Commands;
using CYVANO.Gateway.Data.MessagesDb;
using CYVANO.Gateway.Interfaces;
using CYVANO.Gateway.Models;
using LinqToDB;

namespace CYVANO.Gateway.Tests
{
    /// <summary>
    /// Start-up as ServiceWindow.Initiator does it, in a temporary folder: both databases created
    /// and upgraded by CYVANO.Gateway.Data.Manage's commands and the settings loaded; stands in for the window, with a
    /// dispatcher running on its own thread.
    /// </summary>
    public sealed class TestGateway : IServiceWindow, IDisposable
    {
        /// <summary>
        /// A fresh GUID in "N" format (32 hex digits, no hyphens) per instance keeps tests from
        /// sharing databases or folders; Dispose deletes the whole tree.
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "gateway-" + Guid.NewGuid().ToString("N"));

        public string ConfigDbConnectionString => "Data Source=" + Path.Combine(Folder, "ConfigDb.sdf") + ";";

        /// <summary>
        /// The file name is fixed, so every instance uses the same name, each inside its own
        /// folder.
        /// </summary>
        public string MessagesDbConnectionString => "Data Source=" + Path.Combine(Folder, "MessagesDb_20240105.sdf") + ";";

        public Dispatcher CurrentDispatcher { get; }

        public IService Service { get; set; }

        public ServiceMessagesModel ServiceMessages { get; } = new ServiceMessagesModel();

        public ServiceModel Settings { get; private set; }

        public MessagesDbTools MessagesDbTools { get; private set; }

        /// <summary>
        /// Order matters: the folder must exist before Start writes databases into it.
        /// </summary>
        public TestGateway()
        {
            Directory.CreateDirectory(Folder);
            Start();

            // The lambda captures dispatcher and ready; ready.Wait blocks the constructor until
            // the thread has stored its dispatcher, so CurrentDispatcher is never assigned null.
            Dispatcher dispatcher = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                // Dispatcher.CurrentDispatcher gives the dispatcher bound to the calling thread,
                // so it must be read inside the new thread and not in the constructor.
                dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();

                // Mono's Dispatcher.Run allows one running dispatcher per process; a frame of its own
                // does not.
                Dispatcher.PushFrame(new DispatcherFrame());
            });
            // A background thread does not keep the test process alive while the pushed frame
            // keeps it running.
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
            CurrentDispatcher = dispatcher;
        }

        /// <summary>
        /// The steps of ServiceWindow.Initiator before the message models.
        /// </summary>
        public void Start()
        {
            // Both databases go through the same steps: create only when DbIsExist reports none,
            // then always run UpgradeCommand, so a database already present is still brought to
            // the current schema.
            foreach (var connectionString in new[] { ConfigDbConnectionString, MessagesDbConnectionString })
            {
                var createDatabaseCommand = new CreateDatabaseCommand(connectionString);
                if (!createDatabaseCommand.DbIsExist())
                {
                    createDatabaseCommand.Execute();
                }
                new UpgradeCommand(connectionString).Execute();
            }

            // The settings model reads the configuration database, so it can be built only after
            // the loop above has created and upgraded it.
            Settings = new ServiceModel(new ConfigDbTools(ConfigDbConnectionString, false));
            MessagesDbTools = new MessagesDbTools(MessagesDbConnectionString, false);

            // The folder settings are assigned after the directories exist, so code reading them
            // finds real paths.
            foreach (var name in new[] { "draft", "sent", "in" })
            {
                Directory.CreateDirectory(Path.Combine(Folder, name));
            }

            Settings.DraftFolder = Path.Combine(Folder, "draft");
            Settings.SentFolder = Path.Combine(Folder, "sent");
            Settings.InFolder = Path.Combine(Folder, "in");
        }

        public void AddNewServiceMessage(string message, ServiceMessageType type)
        {
            // Appends to the shared ServiceMessages model with the current local time, so tests
            // can inspect what the code under test reported.
            ServiceMessages.Messages.Add(new ServiceMessage { Type = type, DateTime = DateTime.Now, Text = message });
        }

        /// <summary>
        /// Builds the smallest draft XML the tests need: a report root in the recordkeeping
        /// namespace with only a header message id; for example DraftXml("U1") puts U1 in
        /// messageId.
        /// </summary>
        public static string DraftXml(string messageId) =>
            $"<?xml version=\"1.0\" encoding=\"utf-8\"?><nonpublicExecutionReport xmlns=\"http://www.fpml.org/FpML-5/recordkeeping\"><header><messageId messageIdScheme=\"s\">{messageId}</messageId></header></nonpublicExecutionReport>";

        /// <summary>
        /// File name, user id and message id all derive from userId, e.g. "U1" gives file U1.xml
        /// and XML with messageId U1; ValidationErrors is empty, and the result is the identity the
        /// database assigned.
        /// </summary>
        public long AddDraft(string userId, DateTime dateTime, YesNoEnum isSent, string packetName = "P1", string type = "Trade")
        {
            using (var db = MessagesDbTools.Create())
            {
                return db.InsertWithInt64Identity(new Data.MessagesDb.DraftMessage
                {
                    FileName = userId + ".xml",
                    PacketName = packetName,
                    DateTime = dateTime,
                    UserId = userId,
                    Type = type,
                    ValidationErrors = "",
                    XmlContent = DraftXml(userId),
                    IsSent = isSent
                });
            }
        }

        /// <summary>
        /// The user id derives from the repository id, e.g. "R1" gives "u-R1", and the status time
        /// equals the message time.
        /// </summary>
        public long AddSent(string repositoryId, DateTime dateTime, SentMessageStatus status)
        {
            using (var db = MessagesDbTools.Create())
            {
                return db.InsertWithInt64Identity(new Data.MessagesDb.SentMessage
                {
                    DateTime = dateTime,
                    RepositoryId = repositoryId,
                    UserId = "u-" + repositoryId,
                    Type = "Trade",
                    CurrentStatus = status,
                    CurrentStatusDateTime = dateTime
                });
            }
        }

        /// <summary>
        /// Details derives from the repository id, e.g. "details of R1", so tests can match a row
        /// to its text.
        /// </summary>
        public long AddReceived(string repositoryId, DateTime dateTime, ReceivedMessageType type, MessageContentType contentType)
        {
            using (var db = MessagesDbTools.Create())
            {
                return db.InsertWithInt64Identity(new Data.MessagesDb.ReceivedMessage
                {
                    DateTime = dateTime,
                    RepositoryId = repositoryId,
                    Type = type,
                    ContentType = contentType,
                    Details = "details of " + repositoryId
                });
            }
        }

        /// <summary>
        /// Deletes recursively, taking the databases and message folders with it.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// The service as the models ask it: records posts and fetches, refuses XML holding "refuse".
    /// </summary>
    public sealed class TestService : IService
    {
        /// <summary>
        /// IsRunning is always true and Start and Stop do nothing, so models always see a live
        /// service.
        /// </summary>
        public bool IsRunning => true;

        /// <summary>
        /// Both GetAll methods delegate to OnGetAll; tests replace it to delay or fail the fetch,
        /// and the default completes at once.
        /// </summary>
        public Func<Task> OnGetAll { get; set; } = () => Task.CompletedTask;

        /// <summary>
        /// Names accumulate with a ";" after each, e.g. posting a.xml then b.xml leaves
        /// "a.xml;b.xml;".
        /// </summary>
        public string Posted { get; private set; } = "";

        public string Fetched { get; private set; } = "";

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public Task GetAllSentMessagesAsync() => OnGetAll();

        public Task GetAllReceivedMessagesAsync() => OnGetAll();

        public Task PostXmlAsync(string fileName, string xml)
        {
            // Any XML containing the substring anywhere is refused; the exception is thrown before
            // any task is returned, and Posted stays unchanged.
            if (xml.Contains("refuse"))
            {
                throw new InvalidOperationException("refused");
            }

            Posted += fileName + ";";
            return Task.CompletedTask;
        }

        /// <summary>
        /// Both fetches log to the same Fetched string and return one element naming the id, e.g.
        /// "R1" gives &lt;sent id="R1"/&gt;.
        /// </summary>
        public Task<string> GetSentMessageXmlAsync(string repositoryId)
        {
            Fetched += repositoryId + ";";
            return Task.FromResult($"<sent id=\"{repositoryId}\"/>");
        }

        public Task<string> GetReceivedMessageXmlAsync(string repositoryId)
        {
            Fetched += repositoryId + ";";
            return Task.FromResult($"<received id=\"{repositoryId}\"/>");
        }
    }
}
