/*
 * Entry point that wires one HttpClientWrapper into a collection object for each resource kind and
 * exposes these objects as properties. All collections, and the version and account calls, share
 * that wrapper with its credentials and logger. Disposing the connection therefore ends HTTP
 * access for every collection obtained from it.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class RepositoryConnection : IRepositoryConnection
    {
        private readonly HttpClientWrapper _http;
        private readonly PartyCollection _parties;
        private readonly IncomingMessageCollection _incomingMessageCollection;
        private readonly OutgoingMessageCollection _outgoingMessageCollection;
        private readonly MasterAgreementCollection _masterAgreementCollection;
        private readonly MarginAmountsReportCollection _marginAmountsReportCollection;
        private readonly FairValueReportCollection _fairValueReportCollection;
        private readonly TradeCollection _tradeCollection;

        public RepositoryConnection(string address, NetworkCredential credential, ILogger logger)
        {
            // new Uri throws when address is not an absolute URI, before any collection is
            // created.
            _http = new HttpClientWrapper(new Uri(address), credential, logger);
            _parties = new PartyCollection(_http);
            _incomingMessageCollection = new IncomingMessageCollection(_http);
            _outgoingMessageCollection = new OutgoingMessageCollection(_http);
            _masterAgreementCollection = new MasterAgreementCollection(_http);
            _marginAmountsReportCollection = new MarginAmountsReportCollection(_http);
            _fairValueReportCollection = new FairValueReportCollection(_http);
            _tradeCollection = new TradeCollection(_http);
        }

        public IIncomingMessageCollection IncomingMessages => _incomingMessageCollection;
        public IOutgoingMessageCollection OutgoingMessages => _outgoingMessageCollection;
        public IMasterAgreementCollection MasterAgreements => _masterAgreementCollection;
        public IMarginAmountsReportCollection MarginAmountsReports => _marginAmountsReportCollection;
        public IFairValueReportCollection FairValueReports => _fairValueReportCollection;
        public ITradeCollection RegisteredTrades => _tradeCollection;
        public IPartyCollection Parties => _parties;

        /// <summary>
        /// Sends a GET without parameters and deserializes the JSON body. Any failure comes from
        /// the wrapper's status mapping; for example, a rejected password gives
        /// NotAuthorizedException.
        /// </summary>
        public Task<ServerVersion> GetServerVersionAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = Request.Create("/api/v1/version");
            return _http.GetAsync<ServerVersion>(request, cancellationToken);
        }

        public Task<Account> GetAccountAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = Request.Create("/api/v1/account");
            return _http.GetAsync<Account>(request, cancellationToken);
        }

        /// <summary>
        /// Disposing the shared wrapper disposes its HttpClient, so later calls through any
        /// collection from this connection fail.
        /// </summary>
        public void Dispose()
        {
            _http.Dispose();
        }
    }
}
