using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class MessageStreamChunk<T> : IMessageStreamChunk<T>
    {
        private readonly IMessageStream<T> _stream;
        private readonly StreamChunk<T> _contract;
        private readonly long _sinceRevision;

        public MessageStreamChunk(IMessageStream<T> stream, StreamChunk<T> contract, long sinceRevision)
        {
            _stream = stream;
            _contract = contract;
            _sinceRevision = sinceRevision;
        }

        public long RemainingCount => _contract.RemainingCount;

        public long FromRevision => _sinceRevision;

        public long LastRevision => _contract.LastRevision;

        public int ChunkSize => _contract.ChunkSize;

        public IReadOnlyList<T> Messages => _contract.Messages;


        public Task<IMessageStreamChunk<T>> GetNextChunkAsync(int? chunkSize = null, bool throwIfNotModified = false,
            CancellationToken cancellationToken = default)
        {
            return _stream.GetChunkAsync(LastRevision, chunkSize ?? ChunkSize, throwIfNotModified, cancellationToken);
        }
    }
}
