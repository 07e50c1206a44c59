/*
 * Outgoing messages read from /api/v1/out-messages, using only the base collection's calls, with
 * no history or upload.
 */
namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class OutgoingMessageCollection : MessageCollectionBase<OutgoingMessage>, IOutgoingMessageCollection
    {
        private const string BASE_URL = "/api/v1/out-messages";

        public OutgoingMessageCollection(HttpClientWrapper http)
            : base(http) {}

        protected override string CollectionRootUrl => BASE_URL;
    }
}
