using System;


namespace CYVANO.PublicAPI
{
  /// <summary>
  /// A failed request: either the error the server answered with, or a failure to execute it.
  /// </summary>
  public class RestApiException: RepositoryConnectionException
  {
    internal RestApiException(ErrorContract error)
      : base(error.Message)
    {
      Code = error.Code;
      Method = error.Method;
      Resource = error.Resource;
      RequestId = error.RequestId;
    }

    public RestApiException(string message, Exception inner)
      : base(message, inner)
    {
    }

    public string Code { get; }

    public string Method { get; }

    public string Resource { get; }

    public string RequestId { get; }
  }
}
