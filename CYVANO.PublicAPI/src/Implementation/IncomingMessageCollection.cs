/*
 * Incoming messages under /api/v1/in-messages, which adds the upload of new messages to the read
 * and history calls of its base.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class IncomingMessageCollection : HistoryMessageCollectionBase<IncomingMessage>, IIncomingMessageCollection
    {
        private const string BASE_URL = "/api/v1/in-messages";

        public IncomingMessageCollection(HttpClientWrapper http)
            : base(http) {}

        public async Task<IncomingMessage> PostMessageAsync(FileContent xmlFile, FileContent attachment = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (xmlFile == null)
            {
                throw new System.ArgumentNullException(nameof(xmlFile));
            }
            
            // The XML part is added first. Request.Post skips a null attachment, so the upload
            // then has a single multipart part.
            var request = Request.Create(CollectionRootUrl).Post(xmlFile).Post(attachment);
            return await Http.PostAsync<IncomingMessage>(request, cancellationToken);
        }

        protected override string CollectionRootUrl => BASE_URL;
    }
}
