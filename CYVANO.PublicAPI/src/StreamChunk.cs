/*
 * One chunk of a streamed feed of T: the count of items remaining, a lastRevision value, the chunk
 * size, the items, and nextPageUrl for the following chunk.
 */
using System.Runtime.Serialization;
using System.Diagnostics;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("STREAM_CHUNK {Messages.Length}")]
  [DataContract(Namespace = "", Name = "streamChunk")]
  internal sealed class StreamChunk<T>
  {
    [DataMember(Name = "remainingCount")]
    public long RemainingCount { get; set; }

    [DataMember(Name = "lastRevision")]
    public long LastRevision { get; set; }

    [DataMember(Name = "chunkSize")]
    public int ChunkSize { get; set; }

    [DataMember(Name = "messages")]
    public T[] Messages { get; set; }

    [DataMember(Name = "nextPageUrl")]
    public string NextPageUrl { get; set; }
  }
}
