/*
 * Incoming messages with history, plus posting a new message as an XML file with an optional
 * attachment.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI
{
    public interface IIncomingMessageCollection : IHistoryMessageCollection<IncomingMessage>
    {
        Task<IncomingMessage> PostMessageAsync(FileContent xmlFile, FileContent attachment = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
