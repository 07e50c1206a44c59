/*
 * Checks the arguments and builds a RepositoryConnection from them.
 */
using System.Net;
using CYVANO.PublicAPI.Implementation;
using System;


namespace CYVANO.PublicAPI
{
  /// <summary>
  /// Provides helper methods for creating instances of implementation of IRepositoryConnection.
  /// </summary>
  public static class RepositoryConnectionFactory
  {
    /// <param name="address">Repository URI</param>
    public static IRepositoryConnection Create(string address, NetworkCredential credential,
      ILogger logger = null)
    {
      // The checks run in this order: a null or empty address, then an address that is not a
      // well-formed absolute URI (a relative path, for example), then a null credential. A null
      // logger becomes NullLogger.Instance.
      if(String.IsNullOrEmpty(address))
      {
        throw new ArgumentNullException("address");
      }
      if(!Uri.IsWellFormedUriString(address, UriKind.Absolute))
      {
        throw new ArgumentException("Server URI is malformed", "address");
      }
      if(credential == null)
      {
        throw new ArgumentNullException("credential");
      }

      return new RepositoryConnection(address, credential, logger ?? NullLogger.Instance);
    }
  }
}
