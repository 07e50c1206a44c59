/*
 * Wraps one repository connection and one signing provider behind a single object: the constructor
 * builds both, Initialize then loads the account, own party and version strings, and the remaining
 * methods sign files or fetch and post messages through that connection. Initialize must be
 * awaited before Username, PartyRepCode or either CreateFileContent, because those read _account
 * and _party, which stay null until then. Every connection call passes the same token,
 * CancellationToken.None, so no request can be cancelled. The fetch methods catch exceptions, log
 * them and return null, whereas Initialize and PostMessageAsync let exceptions reach the caller.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using CYVANO.PublicAPI.Adapter;
using CYVANO.Xml.Documents;
using NLog;

namespace CYVANO.PublicAPI.Adapter
{
    public sealed class AdapterWrapper : IDisposable
    {
        private IRepositoryConnection _connection;
        private IDigitalSignatureProvider _signProvider;
        private CancellationToken _cancellationToken;
        /// <summary>
        /// Assigned in this class only by Initialize and null until then.
        /// </summary>
        public Account _account;
        private Party _party;
        private NLog.ILogger _logger;

        public string Username
        {
            get { return _account.Login; }
        }
        public string Thumbprint
        {
            get { return _signProvider.Certificate.Thumbprint; }
        }
        public string PartyRepCode
        {
            // Single throws InvalidOperationException when the own party has no REP identifier or
            // more than one, so this property fails rather than picking one.
            get { return _party.Identifiers.Single(identifier => identifier.Type == PartyIdentifierTypes.REP).Value; }
        }
        public string ServerVersion { get { return _serverVersion; } }
        public string ApiAdapterVersion { get { return _apiAdapterVersion; } }
        /// <summary>
        /// Both stay empty until Initialize fills them.
        /// </summary>
        string _serverVersion = "";
        string _apiAdapterVersion = "";

        public AdapterWrapper(string baseAddress, string username, string password, string thumbprint, bool verboseLog, StoreName storeName = StoreName.My, StoreLocation storeLocation = StoreLocation.CurrentUser)
        {
            _logger = LogManager.GetLogger("AdapterWrapper");
            // The verbose flag governs only what goes through adapterLogger, which is handed to
            // the connection and signing provider; _logger writes regardless of it.
            var adapterLogger = new AdapterLogger(verboseLog);
            _connection = RepositoryConnectionFactory.Create(baseAddress, new NetworkCredential(username, password), adapterLogger);
            try
            {
                _signProvider = DigitalSignatureProviderFactory.Create(storeName, storeLocation, thumbprint, CryptographyDigestAlgorithm.GostR34112012_512, XrDocumentCanonicalizerAlgorithm.GostR34102012, adapterLogger);
            }
            catch (Exception ex)
            {
                // Only the message is logged and construction continues with _signProvider left
                // null, so Thumbprint and CreateFileContent rely on this step having succeeded.
                _logger.Error(ex.Message);
            }
            _cancellationToken = CancellationToken.None;
        }

        public async Task<bool> Initialize()
        {
            _account = await _connection.GetAccountAsync(_cancellationToken);
            _party = await _connection.Parties.GetOwnPartyAsync(_cancellationToken);
            var sv = await _connection.GetServerVersionAsync(_cancellationToken);
            _serverVersion = $"{sv.Major}.{sv.Minor}.{sv.Build}";
            var av = typeof(RepositoryConnectionFactory).Assembly.GetName().Version;
            _apiAdapterVersion = $"{av.Major}.{av.Minor}.{av.Build}";
            _logger.Info("Server version: {0}. API Adapter version: {1}.", _serverVersion, _apiAdapterVersion); 
            // Never returns false; a failure in any awaited call propagates as an exception
            // instead.
            return true;
        }

        public FileContent CreateFileContent(string xml, string name)
        {
            var f = FileContent.FromString(name, xml);
            // The signer identity combines the party and account loaded by Initialize.
            return _signProvider.Sign(f, new SignerInfo(_party, _account));
        }

        public FileContent CreateFileContent(string filePath)
        {
            var f = FileContent.FromFile(filePath);
            return _signProvider.Sign(f, new SignerInfo(_party, _account));
        }

        public async Task<IReadOnlyList<Party>> GetPartiesAsync()
        {
            return await _connection.Parties.GetPartiesAsync(true, _cancellationToken);
        }

        public async Task<IncomingMessage> PostMessageAsync(FileContent file)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            // No try block here: if posting throws, the exception reaches the caller and no
            // elapsed time is logged.
            var im = await _connection.IncomingMessages.PostMessageAsync(file, null, _cancellationToken);
            stopWatch.Stop();
            _logger.Info("ElapsedMilliseconds {0}.", stopWatch.ElapsedMilliseconds);
            return im;
        }

        public async Task<IncomingMessage> GetIncomingMessageAsync(string repositoryId)
        {
            try
            {
                return await _connection.IncomingMessages.GetMessageAsync(repositoryId, sinceRevision: null, cancellationToken: _cancellationToken);
            }
            catch (Exception ex) 
            {
                _logger.Error(ex, "Exception on calling of \"IncomingMessages.GetMessageAsync\".");
            }
            // Reached only after a logged exception, so null is the failure signal callers must
            // check for.
            return null;
        }

        public async Task<IMessageStreamChunk<IncomingMessage>> GetIncomingMessageSinceAsync(long? rev, int? chunkSize)
        {
            try
            {
                // rev and chunkSize are passed through unchanged, null included; a 304 gives null.
                return await _connection.IncomingMessages.Stream.GetChunkAsync(sinceRevision: rev, chunkSize: chunkSize, throwIfNotModified: false, cancellationToken: _cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception on calling of \"IncomingMessages.Stream.GetChunkAsync\".");
            }
            return null;
        }

        public async Task<FileContent> GetIncomingXmlAsync(string repositoryId)
        {
            try
            {
                return await _connection.IncomingMessages.GetMessageXmlAsync(repositoryId, cancellationToken: _cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception on calling of \"IncomingMessages.GetMessageXmlAsync\".");
            }
            return null;
        }

        public async Task<IMessageStreamChunk<OutgoingMessage>> GetOutgoingMessageSinceAsync(long? rev, int? chunkSize = null)
        {
            try
            {
                return await _connection.OutgoingMessages.Stream.GetChunkAsync(sinceRevision: rev, chunkSize: chunkSize, throwIfNotModified: false, cancellationToken: _cancellationToken);
            }
            catch (NotModifiedException notModifiedException)
            {
                // Logged as a warning instead of an error; both catch paths return null, as does a
                // not-modified response, so the return value alone does not tell them apart.
                _logger.Warn(notModifiedException,"No new messages to get!");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception on calling of \"OutgoingMessages.Stream.GetChunkAsync\".");
            }
            return null;
        }


        public async Task<OutgoingMessage> GetOutgoingMessage(string repositoryId)
        {
            try
            {
                return await _connection.OutgoingMessages.GetMessageAsync(repositoryId, sinceRevision: null, cancellationToken: _cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception on calling of \"OutgoingMessages.GetMessageAsync\".");
            }
            return null;
        }

        public async Task<FileContent> GetOutgoingXmlAsync(string repositoryId)
        {
            try
            {
                return await _connection.OutgoingMessages.GetMessageXmlAsync(repositoryId, cancellationToken: _cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception on calling of \"OutgoingMessages.GetMessageXmlAsync\".");
            }
            return null;
        }

        public void Dispose()
        {
            // Only the connection is disposed; the signing provider is not disposed, just its
            // reference cleared.
            _connection.Dispose();
            _signProvider = null;
        }
    }
}
