/*
 * Reads messages in chunks, starting from an optional revision, with an optional chunk size and
 * optional not-modified throwing.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI
{
    public interface IMessageStream<T>
    {
        Task<IMessageStreamChunk<T>> GetChunkAsync(long? sinceRevision = null, int? chunkSize = null, bool throwIfNotModified = false, CancellationToken cancellationToken = default(CancellationToken));
    }
}
