/*
 * Signs file content on behalf of a signer, and exposes a certificate, a digest algorithm and a
 * canonicalizer algorithm.
 */
using System.Security.Cryptography.X509Certificates;
using CYVANO.Xml.Documents;

namespace CYVANO.PublicAPI
{
    public interface IDigitalSignatureProvider
    {
        X509Certificate2 Certificate { get; }
        CryptographyDigestAlgorithm DigestAlgorithm { get; }
        XrDocumentCanonicalizerAlgorithm CanonicalizerAlgorithm { get; }
        FileContent Sign(FileContent content, SignerInfo signerInfo);
    }
}
