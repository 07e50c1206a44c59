/*
 * Finds a certificate by thumbprint in an X.509 store and wraps it in a DigitalSignatureProvider
 * using the chosen digest and canonicalizer. The argument and each stored thumbprint both go
 * through CertificateThumbprintHelper.Normalize before the comparison, so formatting differences
 * do not matter. The store is opened read-only and closed whatever the outcome.
 */
using System.Security.Cryptography.X509Certificates;
using CYVANO.PublicAPI.Implementation;
using GostCryptography.Cryptography;
using System;
using CYVANO.Xml.Documents;


namespace CYVANO.PublicAPI
{
  /// <summary>
  /// Provides helper methods for creating instances of implementation of IDigitalSignatureProvider.
  /// </summary>
  public static class DigitalSignatureProviderFactory
  {
    /// <param name="thumbprint">character case insensitive, special space and non-special space separator insensitive</param>
    public static IDigitalSignatureProvider Create(StoreName storeName, StoreLocation storeLocation,
      string thumbprint, CryptographyDigestAlgorithm digestAlgorithm = CryptographyDigestAlgorithm.GOST_3411,
      XrDocumentCanonicalizerAlgorithm canonicalizerAlgorithm = XrDocumentCanonicalizerAlgorithm.Gost3410,
      ILogger logger = null)
    {
      if(String.IsNullOrEmpty(thumbprint))
      {
        throw new ArgumentNullException("thumbprint");
      }

      // This assigns a static property on GostCryptoConfig before any certificate is touched, so
      // the setting is shared beyond this call.
      GostCryptoConfig.ProviderType = 75;

      thumbprint = CertificateThumbprintHelper.Normalize(thumbprint);

      var store = new X509Store(storeName, storeLocation);
      store.Open(OpenFlags.ReadOnly);
      try
      {
        // The first match decides: if it lacks a private key, the method throws at once and does
        // not look at later certificates.
        foreach(X509Certificate2 certificate in store.Certificates)
        {
          if(!String.IsNullOrEmpty(certificate.Thumbprint) &&
            String.Equals(CertificateThumbprintHelper.Normalize(certificate.Thumbprint), 
            thumbprint,
            StringComparison.OrdinalIgnoreCase))
          {
            if(!certificate.HasPrivateKey)
            {
              throw new CertificateHasNoPrivateKeyException(
                String.Format("Certificate with thumbprint \"{0}\" has not private key and cannot be used to sign messages", thumbprint));
            }
            return new DigitalSignatureProvider(certificate, digestAlgorithm, canonicalizerAlgorithm, logger ?? NullLogger.Instance);
          }
        }
        throw new CertificateNotFoundException(
          String.Format("Certificate with thumbprint \"{0}\" is not found in store \"{1}/{2}\"",
          thumbprint, storeLocation, storeName));
      }
      finally
      {
        // Runs after the return and after either throw, so the store is closed on every one of
        // those paths.
        store.Close();
      }
    }
  }
}
