/*
 * One chunk read from a message stream, with its revision bounds, its size and a remaining count;
 * GetNextChunkAsync requests the chunk that follows it.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI
{
    public interface IMessageStreamChunk<T>
    {
        long RemainingCount { get; }

        long FromRevision { get; }

        long LastRevision { get; }

        int ChunkSize { get; }

        IReadOnlyList<T> Messages { get; }

        Task<IMessageStreamChunk<T>> GetNextChunkAsync(int? chunkSize = null, bool throwIfNotModified = false, CancellationToken cancellationToken = default(CancellationToken));
    }
}
