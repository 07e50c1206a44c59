/*
 * Starts the repository server once per test process and wraps it in connection, signing and
 * posting helpers. The lazy Server first imports the test certificate, then calls Program.Start
 * with the port and the settings file from the output folder. Connect touches Server.Value before
 * connecting, so the first test to connect pays for startup and every later one reuses the same
 * server and data. Post turns asynchronous registration into a polling wait.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using CYVANO.PublicAPI;

namespace RepositoryServer.Tests
{
    /// <summary>
    /// The repository server started once in this process, as the README starts it (port, the
    /// shipped settings file, one more account from the command line), and the test certificate
    /// put into Mono's CurrentUser/My store of a temporary folder.
    /// </summary>
    internal static class TestServer
    {
        /// <summary>
        /// The port must match the 18081 passed to Program.Start below.
        /// </summary>
        public const string Address = "http://localhost:18081/";
        /// <summary>
        /// Used to find the imported certificate in the CurrentUser My store when signing.
        /// </summary>
        public const string Thumbprint = "E15E4E3EE80870E15BC68646B073997770E3353F";

        /// <summary>
        /// The default Lazy mode is thread-safe, so the import and startup run once even if several
        /// tests connect first at the same time.
        /// </summary>
        private static readonly Lazy<ApiServer> Server = new Lazy<ApiServer>(() =>
        {
            ImportCertificate();
            return Program.Start(new[]
            {
                "18081", "--settings", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ServerSettings.DefaultFileName),
            });
        });

        public static IRepositoryConnection Connect(string login = "gateway", string password = "gateway")
        {
            _ = Server.Value;
            return RepositoryConnectionFactory.Create(Address, new NetworkCredential(login, password));
        }

        /// <summary>Signs a bare message as the connection's account and party do.</summary>
        public static async Task<FileContent> Sign(IRepositoryConnection connection, string xml)
        {
            // The signer combines the own party and the account, both read from the server.
            var signer = new SignerInfo(await connection.Parties.GetOwnPartyAsync(), await connection.GetAccountAsync());
            var provider = DigitalSignatureProviderFactory.Create(StoreName.My, StoreLocation.CurrentUser, Thumbprint);
            return provider.Sign(FileContent.FromString("message.xml", xml), signer);
        }

        /// <summary>Posts and waits until the repository has registered or rejected the message.</summary>
        public static async Task<IncomingMessage> Post(IRepositoryConnection connection, FileContent message, FileContent attachment = null)
        {
            var posted = await connection.IncomingMessages.PostMessageAsync(message, attachment);
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    // Asking with the posted revision throws NotModifiedException while the
                    // message is unchanged. The first changed answer, registered or rejected, is
                    // returned.
                    return await connection.IncomingMessages.GetMessageAsync(posted.Id, posted.Revision);
                }
                catch (NotModifiedException)
                {
                    await Task.Delay(100);
                }
            }
            // Reached after 100 polls at 100 ms each, about ten seconds.
            throw new TimeoutException("Message " + posted.Id + " stays " + posted.Status);
        }

        /// <summary>
        /// Decodes as UTF-8 and drops a leading byte order mark, so Contains checks and XML parsing
        /// see the text itself.
        /// </summary>
        public static string Text(FileContent file) => Encoding.UTF8.GetString(file.ToByteArray()).TrimStart('\uFEFF');

        private static void ImportCertificate()
        {
            // A fresh folder for each process keeps the imported certificate away from the user's
            // own store.
            var config = Path.Combine(Path.GetTempPath(), "repository-server-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(config);
            var pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData", "gateway.pfx");
            // Two certmgr runs into the My store: the first adds the certificate, the second
            // imports its private key, which signing needs.
            foreach (var arguments in new[] { $"-add -c -p gateway My \"{pfx}\"", $"-importKey -p gateway My \"{pfx}\"" })
            {
                var start = new ProcessStartInfo("certmgr", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
                start.EnvironmentVariables["XDG_CONFIG_HOME"] = config;
                using (var process = Process.Start(start))
                {
                    // Reading all output before waiting keeps the process from blocking on a full
                    // pipe.
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
            }
            // Set for this process only after the imports, so later store lookups use the same
            // folder as certmgr did.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        }
    }
}
