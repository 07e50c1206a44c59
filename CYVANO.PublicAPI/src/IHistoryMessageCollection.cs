/*
 * Extends a message collection with history access: the list of history entries for a message id
 * and, for one history number, the message object, its XML, its print form or its attachment, each
 * fetched asynchronously with optional cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI
{
    public interface IHistoryMessageCollection<T> : IMessageCollection<T>
    {
        Task<IReadOnlyList<T>> GetMessageHistoryListAsync(string id, CancellationToken cancellationToken = default(CancellationToken));
        Task<T> GetMessageHistoryAsync(string id, int historyNumber, CancellationToken cancellationToken = default(CancellationToken));
        Task<FileContent> GetMessageHistoryXmlAsync(string id, int historyNumber, CancellationToken cancellationToken = default(CancellationToken));
        Task<FileContent> GetMessageHistoryPrintFormAsync(string id, int historyNumber, CancellationToken cancellationToken = default(CancellationToken));
        Task<FileContent> GetMessageHistoryAttachmentAsync(string id, int historyNumber, CancellationToken cancellationToken = default(CancellationToken));
    }
}
