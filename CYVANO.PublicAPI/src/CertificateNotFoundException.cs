/*
 * Exception thrown by DigitalSignatureProviderFactory.Create when no certificate in the opened
 * store matches the normalized thumbprint; as an ArgumentException subtype, handlers for bad
 * arguments catch it too.
 */
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization;
using System;


namespace CYVANO.PublicAPI
{
  [Serializable]
  public class CertificateNotFoundException: ArgumentException
  {
    public CertificateNotFoundException()
    {
    }

    public CertificateNotFoundException(string message)
      : base(message)
    {
    }

    public CertificateNotFoundException(string message,
      Exception inner)
      : base(message, inner)
    {
    }

    protected CertificateNotFoundException(SerializationInfo info,
      StreamingContext context)
      : base(info, context)
    {
    }
  }
}
