// Stands in for GostCryptography, the .NET binding of the GOST crypto provider (CryptoPro), which
// is not to be had here. Only the members CYVANO.PublicAPI calls: the GOST R 34.11 digests are
// computed by BouncyCastle, and the CMS signature is made by System.Security's SignedCms with the
// certificate's own private key (an RSA test certificate here, not a GOST R 34.10 key).
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;

namespace GostCryptography.Cryptography
{
    public static class GostCryptoConfig
    {
        /// <summary>Provider type of the GOST provider to use (75: GOST R 34.10-2001).</summary>
        public static int ProviderType { get; set; } = 75;
    }

    /// <summary>GOST R 34.11-94.</summary>
    public class Gost3411HashAlgorithm : DigestHashAlgorithm
    {
        public Gost3411HashAlgorithm() : base(new Gost3411Digest()) { }
    }

    /// <summary>GOST R 34.11-2012, 512 bits.</summary>
    public class Gost3411_2012_512HashAlgorithm : DigestHashAlgorithm
    {
        public Gost3411_2012_512HashAlgorithm() : base(new Gost3411_2012_512Digest()) { }
    }

    public abstract class DigestHashAlgorithm : HashAlgorithm
    {
        private readonly IDigest _digest;

        protected DigestHashAlgorithm(IDigest digest)
        {
            _digest = digest;
            HashSizeValue = digest.GetDigestSize() * 8;
        }

        public override void Initialize() => _digest.Reset();

        protected override void HashCore(byte[] array, int ibStart, int cbSize) => _digest.BlockUpdate(array, ibStart, cbSize);

        protected override byte[] HashFinal()
        {
            var hash = new byte[_digest.GetDigestSize()];
            _digest.DoFinal(hash, 0);
            return hash;
        }
    }
}

namespace GostCryptography.Pkcs
{
    /// <summary>CMS signed data made with the signer certificate's own key.</summary>
    public class GostSignedCms
    {
        private const string Sha256Oid = "2.16.840.1.101.3.4.2.1";

        private readonly SignedCms _signedCms;

        public GostSignedCms(ContentInfo contentInfo, bool detached)
        {
            _signedCms = new SignedCms(contentInfo, detached);
        }

        public void ComputeSignature(CmsSigner signer)
        {
            // The GOST provider picks the GOST digest of the key; for the RSA key here SHA-256.
            signer.DigestAlgorithm = new Oid(Sha256Oid);
            _signedCms.ComputeSignature(signer);
        }

        public byte[] Encode() => _signedCms.Encode();
    }
}
