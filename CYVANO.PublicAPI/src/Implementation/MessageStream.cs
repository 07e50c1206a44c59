using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class MessageStream<T> : IMessageStream<T>
    {
        private readonly HttpClientWrapper _http;
        private readonly string _url;

        internal MessageStream(HttpClientWrapper http, string url)
        {
            _http = http;
            _url = url;
        }

        public async Task<IMessageStreamChunk<T>> GetChunkAsync(long? sinceRevision = null, int? chunkSize = null,
            CancellationToken cancellationToken = default)
        {
            var request = Request.Create(_url)
                .With("since", sinceRevision)
                .With("max", chunkSize);

            var response = await _http.GetAsync<StreamChunk<T>>(request, cancellationToken);
            return new MessageStreamChunk<T>(this, response, sinceRevision ?? 0);
        }

        public async Task<IMessageStreamChunk<T>> GetChunkAsync(long? sinceRevision = null, int? chunkSize = null,
            bool throwIfNotModified = false,
            CancellationToken cancellationToken = default)
        {
            try
            {
                var request = Request.Create(_url)
                    .With("since", sinceRevision)
                    .With("max", chunkSize);

                var response = await _http.GetAsync<StreamChunk<T>>(request, cancellationToken);
                return new MessageStreamChunk<T>(this, response, sinceRevision ?? 0);
            }
            catch (NotModifiedException) when (!throwIfNotModified)
            {
                return null;
            }
        }
    }
}
