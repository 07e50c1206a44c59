using System;


namespace CYVANO.PublicAPI
{
  /// <summary>
  /// Base of the errors raised for a request to the repository; HttpClientWrapper passes these
  /// through unwrapped.
  /// </summary>
  public class RepositoryConnectionException: Exception
  {
    public RepositoryConnectionException(string message)
      : base(message)
    {
    }

    public RepositoryConnectionException(string message, Exception inner)
      : base(message, inner)
    {
    }
  }
}
