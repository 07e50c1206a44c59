using System.Linq;
using System.Security.Cryptography.X509Certificates;
using LinqToDB;
using CYVANO.Gateway.Data.ConfigDb;

namespace CYVANO.Gateway.Models
{
    /// <summary>
    /// The settings of the single Application row of the config database, with its service URL and
    /// user. The row is created on the first start; the migrations seed only the service URLs.
    /// </summary>
    public class ServiceModel
    {
        /// <summary>
        /// The column default of the migration that added the port.
        /// </summary>
        private const int DefaultLocalHostPort = 10025;

        private const int DefaultPollingRateSec = 30;

        private readonly ConfigDbTools _configDbTools;
        private readonly int _applicationId;

        public int LocalHostPort { get; set; }

        public string OutFolder { get; set; }

        public string InFolder { get; set; }

        public string SentFolder { get; set; }

        public string ErrorFolder { get; set; }

        public string DraftFolder { get; set; }

        public bool VerboseLog { get; set; }

        public int PollingRateSec { get; set; }

        /// <summary>
        /// The last revisions read from the repository's in- and out-message streams; Update saves
        /// them.
        /// </summary>
        public long LastReceivedRevisionOfSentMessage { get; set; }

        public long LastReceivedRevisionOfReceivedMessage { get; set; }

        public string ServiceUrl { get; }

        /// <summary>
        /// Null while the Application row has no user.
        /// </summary>
        public string Login { get; }

        public string Password { get; }

        /// <summary>
        /// The user's certificate, looked up in the current user's personal store.
        /// </summary>
        public CertificateModel Certificate { get; }

        public ServiceModel(ConfigDbTools configDbTools)
        {
            _configDbTools = configDbTools;

            using (var db = configDbTools.Create())
            {
                var application = db.Application.LoadWith(a => a.ServiceUrl).LoadWith(a => a.User).FirstOrDefault();

                if (application == null)
                {
                    var serviceUrl = db.ServiceUrls.First(u => u.UrlType == ServiceUrlType.Release);

                    application = new Application
                    {
                        ServiceUrlId = serviceUrl.Id,
                        OutFolderPath = "",
                        InFolderPath = "",
                        SentFolderPath = "",
                        ErrorFolderPath = "",
                        DraftFolderPath = "",
                        PollingRateSec = DefaultPollingRateSec,
                        LocalHostPort = DefaultLocalHostPort
                    };
                    application.Id = db.InsertWithInt32Identity(application);
                    application.ServiceUrl = serviceUrl;
                }

                _applicationId = application.Id;
                LocalHostPort = application.LocalHostPort;
                OutFolder = application.OutFolderPath;
                InFolder = application.InFolderPath;
                SentFolder = application.SentFolderPath;
                ErrorFolder = application.ErrorFolderPath;
                DraftFolder = application.DraftFolderPath;
                VerboseLog = application.VerboseLog;
                PollingRateSec = application.PollingRateSec;
                LastReceivedRevisionOfSentMessage = application.LastReceivedRevisionOfSentMessage;
                LastReceivedRevisionOfReceivedMessage = application.LastReceivedRevisionOfReceivedMessage;
                ServiceUrl = application.ServiceUrl.Url;
                Login = application.User?.Username;
                Password = application.User?.Password;
                Certificate = new CertificateModel
                {
                    Thumbprint = application.User?.CertThumbprint,
                    StoreName = StoreName.My,
                    StoreLocation = StoreLocation.CurrentUser
                };
            }
        }

        /// <summary>
        /// Writes the port, the folders, the polling settings and the two revision counters back to
        /// the Application row.
        /// </summary>
        public void Update()
        {
            using (var db = _configDbTools.Create())
            {
                db.Application.Where(a => a.Id == _applicationId)
                    .Set(a => a.LocalHostPort, LocalHostPort)
                    .Set(a => a.OutFolderPath, OutFolder)
                    .Set(a => a.InFolderPath, InFolder)
                    .Set(a => a.SentFolderPath, SentFolder)
                    .Set(a => a.ErrorFolderPath, ErrorFolder)
                    .Set(a => a.DraftFolderPath, DraftFolder)
                    .Set(a => a.VerboseLog, VerboseLog)
                    .Set(a => a.PollingRateSec, PollingRateSec)
                    .Set(a => a.LastReceivedRevisionOfSentMessage, LastReceivedRevisionOfSentMessage)
                    .Set(a => a.LastReceivedRevisionOfReceivedMessage, LastReceivedRevisionOfReceivedMessage)
                    .Update();
            }
        }
    }
}
