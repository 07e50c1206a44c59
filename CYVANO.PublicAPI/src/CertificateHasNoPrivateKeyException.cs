/*
 * Exception thrown by DigitalSignatureProviderFactory.Create when the certificate matching the
 * thumbprint has no private key and so cannot sign. It derives from ArgumentException, so handlers
 * for bad arguments also catch it.
 */
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization;
using System;


namespace CYVANO.PublicAPI
{
  [Serializable]
  public class CertificateHasNoPrivateKeyException: ArgumentException
  {
    public CertificateHasNoPrivateKeyException()
    {
    }

    public CertificateHasNoPrivateKeyException(string message)
      : base(message)
    {
    }

    public CertificateHasNoPrivateKeyException(string message,
      Exception inner)
      : base(message, inner)
    {
    }

    protected CertificateHasNoPrivateKeyException(
      SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
