/*
 * Binds OutgoingMessage to the generic message collection contract, without history.
 */
namespace CYVANO.PublicAPI
{
    public interface IOutgoingMessageCollection : IMessageCollection<OutgoingMessage>
    {
    }
}
