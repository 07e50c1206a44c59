/*
 * A single instance serves as the xUnit class fixture for FormsServerTests, so every test there
 * shares one server, one pair of databases and one draft list. The constructor must run in order.
 * The dispatcher thread must exist before DraftMessagesModel receives this window, the databases
 * must be created and upgraded before MessagesDbTools and the drafts load, and the drafts must be
 * loaded before the runner serves requests. Dispose stops the runner, ends the dispatcher loop and
 * deletes the folder.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using CYVANO.Gateway.Data.ConfigDb;
using CYVANO.Gateway.Data.Manage.Commands;
using CYVANO.Gateway.Data.MessagesDb;
using CYVANO.Gateway.Interfaces;
using CYVANO.Gateway.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CYVANO.Forms.Tests
{
    /// <summary>
    /// The forms server started as ServiceWindow starts it, in a temporary folder: both databases
    /// created and upgraded by CYVANO.Gateway.Data.Manage's commands, the draft list loaded, then
    /// new SelfHostRunner(port, messagesDb, drafts).Start(). Stands in for the window, with a
    /// dispatcher running on its own thread.
    /// </summary>
    public sealed class FormsServer : IServiceWindow, IDisposable
    {
        /// <summary>
        /// This is a fixed port, and Stop_ClosesTheServer also uses Port + 1, so both ports must be
        /// free on the machine.
        /// </summary>
        public const int Port = 18140;

        public static string Url(int port = Port) => "http://localhost:" + port;

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "forms-" + Guid.NewGuid().ToString("N"));

        public string MessagesDbConnectionString => "Data Source=" + Path.Combine(Folder, "MessagesDb.sdf") + ";";

        public Dispatcher CurrentDispatcher { get; }

        public IService Service => null;

        public DraftMessagesModel Drafts { get; }

        public MessagesDbTools MessagesDbTools { get; }

        /// <summary>
        /// BaseAddress lets callers pass relative paths such as "/formsconfig".
        /// </summary>
        public HttpClient Http { get; } = new HttpClient { BaseAddress = new Uri(Url()) };

        private readonly SelfHostRunner _runner;

        /// <summary>
        /// The dispatcher thread runs this frame until Continue is set to false, which Dispose does
        /// on that thread.
        /// </summary>
        private readonly DispatcherFrame _frame = new DispatcherFrame();

        public FormsServer()
        {
            Directory.CreateDirectory(Folder);

            Dispatcher dispatcher = null;
            // The constructor waits for ready before it reads dispatcher, because the thread
            // assigns that variable. The thread is a background thread, so it cannot keep the
            // process alive.
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() => { dispatcher = Dispatcher.CurrentDispatcher; ready.Set(); Dispatcher.PushFrame(_frame); }) { IsBackground = true };
            thread.Start();
            ready.Wait();
            CurrentDispatcher = dispatcher;

            string configDb = "Data Source=" + Path.Combine(Folder, "ConfigDb.sdf") + ";";
            // Each database is created and then upgraded, in that order.
            foreach (var connectionString in new[] { configDb, MessagesDbConnectionString })
            {
                new CreateDatabaseCommand(connectionString).Execute();
                new UpgradeCommand(connectionString).Execute();
            }

            MessagesDbTools = new MessagesDbTools(MessagesDbConnectionString, false);
            Drafts = new DraftMessagesModel(MessagesDbTools, new ServiceModel(new ConfigDbTools(configDb, false)), this);
            // The draft list is loaded synchronously, so the runner starts with it filled.
            Drafts.InitAsync().GetAwaiter().GetResult();

            _runner = new SelfHostRunner(Port, MessagesDbConnectionString, Drafts);
            _runner.Start();
            // Start may return before the port accepts connections, so the constructor polls until
            // it does.
            WaitFor(Port, true);
        }

        /// <summary>Waits (at most 20 s) until the server on port answers, or no longer answers.</summary>
        public static void WaitFor(int port, bool up)
        {
            // There are up to 100 tries with 200 ms pauses, and a try that times out adds up to 2
            // s, so the wait can exceed 20 s.
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) })
            {
                for (int i = 0; i < 100; i++)
                {
                    bool answers;
                    try
                    {
                        // Any HTTP status, 404 included, counts as answering. Only an exception,
                        // such as a refused connection or a timeout, counts as down.
                        client.GetAsync(Url(port) + "/index.html").GetAwaiter().GetResult().Dispose();
                        answers = true;
                    }
                    catch (Exception)
                    {
                        answers = false;
                    }
                    if (answers == up)
                        return;
                    Thread.Sleep(200);
                }
            }
            throw new TimeoutException($"The server on port {port} is still {(up ? "down" : "up")}");
        }

        public void AddNewServiceMessage(string message, ServiceMessageType type)
        {
        }

        /// <summary>Sends body as JSON; gives the status and the answer's text.</summary>
        public (int Status, string Text) Send(string method, string path, object body)
        {
            // The body is serialized with JsonConvert, so a plain string becomes a JSON string
            // literal, as Template sends the jsonName.
            var request = new HttpRequestMessage(new HttpMethod(method), path)
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
            using (var response = Http.SendAsync(request).GetAwaiter().GetResult())
            {
                // Error statuses come back as values rather than exceptions, so tests can assert
                // 404 and 409.
                return ((int)response.StatusCode, response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
            }
        }

        /// <summary>
        /// GetStringAsync throws on a non-success status, so Get suits only paths that must
        /// succeed.
        /// </summary>
        public string Get(string path) => Http.GetStringAsync(path).GetAwaiter().GetResult();

        public int Status(string path)
        {
            using (var response = Http.GetAsync(path).GetAwaiter().GetResult())
                return (int)response.StatusCode;
        }

        /// <summary>The XML of a shipped template, as the editor page gets it (GET /formsconfig, POST /messageinfo).</summary>
        public string Template(string code)
        {
            // The /formsconfig answer is a JSON string that itself holds JSON, so it is decoded
            // twice.
            var config = JObject.Parse(JsonConvert.DeserializeObject<string>(Get("/formsconfig")));
            var info = Send("POST", "/messageinfo", (string)config[code]["jsonName"]);
            // The /messageinfo answer is decoded twice in the same way before "template" is read.
            return (string)JObject.Parse(JsonConvert.DeserializeObject<string>(info.Text))["template"];
        }

        public void Dispose()
        {
            // The runner is stopped first, so no request reaches the drafts or databases while the
            // dispatcher and folder go away.
            _runner.Stop();
            CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => _frame.Continue = false));
            Http.Dispose();
            // IOException is ignored so that Dispose completes even if files in the folder are
            // still in use.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
