/*
 * Signals refused access as a RepositoryConnectionException that carries only a message.
 */
namespace CYVANO.PublicAPI
{
  /// <summary>
  /// HTTP 401 or 403.
  /// </summary>
  public class NotAuthorizedException: RepositoryConnectionException
  {
    public NotAuthorizedException(string message)
      : base(message)
    {
    }
  }
}
