/*
 * Contravariant in T, so a matcher for a base message type also accepts derived messages.
 */
using CYVANO.Xml.Documents.Messages;

namespace CYVANO.Xml.Matching
{
    public interface IXrMatchableMessage<in T> where T : XrIncomingMessage
    {
        XrMessageMatchingResult CompareTo(T otherMessage, IXrProcessingContext context);
    }
}
