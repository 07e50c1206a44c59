/*
 * Shared read access to one REST collection, whose root path each subclass supplies through
 * CollectionRootUrl. Every per-message call checks the id, builds a path under that root and sends
 * a GET through the shared HttpClientWrapper. The JSON call returns T, and the XML, print form and
 * attachment calls return file content. The Stream and List views are created on first access and
 * then reused; they point at root/stream and at the root itself.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI.Implementation
{
    internal abstract class MessageCollectionBase<T> : IMessageCollection<T>
    {
        private readonly HttpClientWrapper _http;
        private readonly Lazy<IMessageStream<T>> _messageStreamLazy;
        private readonly Lazy<IMessageList<T>> _messageListLazy;

        internal MessageCollectionBase(HttpClientWrapper http)
        {
            _http = http;
            // Lazy defers the factories, so the abstract CollectionRootUrl is not read during base
            // construction, before the subclass constructor has run. The default Lazy mode also
            // runs each factory at most once across threads.
            _messageStreamLazy = new Lazy<IMessageStream<T>>(CreateMessageStream);
            _messageListLazy = new Lazy<IMessageList<T>>(CreateMessageList);
        }

        protected HttpClientWrapper Http => _http;
        
        public IMessageStream<T> Stream => _messageStreamLazy.Value;

        public IMessageList<T> List => _messageListLazy.Value;

        public async Task<T> GetMessageAsync(string id, long? sinceRevision = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // An empty id is rejected as well, also with ArgumentNullException.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            // With drops null values, so "since" appears only when a revision is given. A 304
            // reply then comes back from HttpClientWrapper as NotModifiedException.
            var request = Request.Create(GetResourceUrl(id)).With("since", sinceRevision);

            return await _http.GetAsync<T>(request, cancellationToken);
        }

        public async Task<FileContent> GetMessageXmlAsync(string id, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            var request = Request.Create(GetXmlResourceUrl(id));
            return await _http.GetFileAsync(request, cancellationToken);
        }

        public async Task<FileContent> GetMessagePrintFormAsync(string id, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            var request = Request.Create(GetPrintFormResourceUrl(id));
            return await _http.GetFileAsync(request, cancellationToken);
        }

        public async Task<FileContent> GetMessageAttachmentAsync(string id, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            var request = Request.Create(GetAttachmentResourceUrl(id));
            return await _http.GetFileAsync(request, cancellationToken);
        }

        private string GetPagedCollectionUrl()
        {
            return CollectionRootUrl;
        }

        private string GetStreamedCollectionUrl()
        {
            return $"{CollectionRootUrl}/stream";
        }

        private string GetResourceUrl(string id)
        {
            // EscapeDataString keeps the id a single path segment: an id a/b becomes a%2Fb.
            return $"{CollectionRootUrl}/{Uri.EscapeDataString(id)}";
        }

        private string GetXmlResourceUrl(string id)
        {
            return $"{CollectionRootUrl}/{Uri.EscapeDataString(id)}/xml";
        }

        private string GetPrintFormResourceUrl(string id)
        {
            return $"{CollectionRootUrl}/{Uri.EscapeDataString(id)}/xml-print-form";
        }

        private string GetAttachmentResourceUrl(string id)
        {
            return $"{CollectionRootUrl}/{Uri.EscapeDataString(id)}/attachment";
        }

        private IMessageStream<T> CreateMessageStream()
        {
            return new MessageStream<T>(_http, GetStreamedCollectionUrl());
        }

        private IMessageList<T> CreateMessageList()
        {
            return new MessageList<T>(_http, GetPagedCollectionUrl());
        }

        /// <summary>
        /// Root path shared by every URL built here, for example /api/v1/out-messages for outgoing
        /// messages.
        /// </summary>
        protected abstract string CollectionRootUrl { get; }
    }
}
