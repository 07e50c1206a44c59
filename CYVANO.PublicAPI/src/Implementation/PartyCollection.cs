using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class PartyCollection : IPartyCollection
    {
        private readonly HttpClientWrapper _http;

        internal PartyCollection(HttpClientWrapper http)
        {
            _http = http;
        }

        public async Task<Party> GetOwnPartyAsync(CancellationToken cancellationToken = default)
        {
            var request = Request.Create("/api/v1/party");
            return await _http.GetAsync<Party>(request, cancellationToken);
        }

        public async Task<IReadOnlyList<Party>> GetPartiesAsync(bool includePartyIdentifiers = false,
            CancellationToken cancellationToken = default)
        {
            var request = Request.Create("/api/v1/parties")
                .With("includeIds", includePartyIdentifiers);

            var response = await _http.GetAsync<PartyListContract>(request, cancellationToken);

            return response.Parties;
        }

        public async Task<Party> GetPartyAsync(int id, CancellationToken cancellationToken = default)
        {
            var request = Request.Create($"/api/v1/parties/{id}");

            return await _http.GetAsync<Party>(request, cancellationToken);
        }

        public async Task<Party> FindPartyAsync(string identifier, string identifierType = PartyIdentifierTypes.REP,
            CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(identifier))
                throw new ArgumentNullException(nameof(identifier));
            if (string.IsNullOrEmpty(identifierType))
                throw new ArgumentNullException(nameof(identifierType));

            var request = Request.Create("/api/v1/parties")
                .With("id", identifier)
                .With("type", identifierType);

            return await _http.GetAsync<Party>(request, cancellationToken);
        }
    }
}
