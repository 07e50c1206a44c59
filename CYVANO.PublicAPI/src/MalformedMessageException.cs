/*
 * Serializable ArgumentException subtype with the usual four exception constructors, so code that
 * catches ArgumentException also catches it.
 */
using System.Runtime.Serialization;
using System;


namespace CYVANO.PublicAPI
{
  [Serializable]
  public class MalformedMessageException: ArgumentException
  {
    public MalformedMessageException()
    {
    }

    public MalformedMessageException(string message)
      : base(message)
    {
    }

    public MalformedMessageException(string message, Exception inner)
      : base(message, inner)
    {
    }

    /// <summary>
    /// Rebuilds the exception from serialized data.
    /// </summary>
    protected MalformedMessageException(
      SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
