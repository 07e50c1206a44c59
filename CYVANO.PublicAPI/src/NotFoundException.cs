/*
 * Signals a missing resource as a RepositoryConnectionException that carries only a message.
 */
namespace CYVANO.PublicAPI
{
  /// <summary>
  /// HTTP 404.
  /// </summary>
  public class NotFoundException: RepositoryConnectionException
  {
    public NotFoundException(string message)
      : base(message)
    {
    }
  }
}
