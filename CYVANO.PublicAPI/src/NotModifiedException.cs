namespace CYVANO.PublicAPI
{
  /// <summary>
  /// HTTP 304: the resource did not change since the revision asked for.
  /// </summary>
  public class NotModifiedException: RepositoryConnectionException
  {
    public NotModifiedException(string message)
      : base(message)
    {
    }
  }
}
