using GostCryptography.Cryptography;
using GostCryptography.Pkcs;
using CYVANO.Xml;
using CYVANO.Xml.Documents;
using CYVANO.Xml.Documents.BasicElements;
using CYVANO.Xml.Documents.Messages;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;

namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class DigitalSignatureProvider : IDigitalSignatureProvider
    {
        private const string XML_CONTAINER = @"<?xml version=""1.0"" encoding=""utf-8""?>
<signedDocument xmlns=""http://www.fpml.ru/repository"">
  <document></document>
</signedDocument>";

        private readonly X509Certificate2 _certificate;
        private readonly CryptographyDigestAlgorithm _digestAlgorithm;
        private readonly XrDocumentCanonicalizerAlgorithm _canonicalizerAlgorithm;
        private readonly ILogger _logger;

        private readonly HashAlgorithm _digestHashAlgorithm;

        public DigitalSignatureProvider(X509Certificate2 certificate, CryptographyDigestAlgorithm digestAlgorithm,
            XrDocumentCanonicalizerAlgorithm canonicalizerAlgorithm, ILogger logger)
        {
            _certificate = certificate;
            _digestAlgorithm = digestAlgorithm;
            _canonicalizerAlgorithm = canonicalizerAlgorithm;
            _logger = logger;

            XrLogger.SetImplementation(new XrLoggerImpl(logger));

            switch (digestAlgorithm)
            {
                case CryptographyDigestAlgorithm.SHA1:
                    _digestHashAlgorithm = new SHA1Managed();
                    break;
                case CryptographyDigestAlgorithm.GOST_3411:
                    _digestHashAlgorithm = new Gost3411HashAlgorithm();
                    break;
                case CryptographyDigestAlgorithm.GostR34112012_512:
                    _digestHashAlgorithm = new Gost3411_2012_512HashAlgorithm();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(digestAlgorithm), digestAlgorithm, null);
            }
        }

        public X509Certificate2 Certificate => _certificate;

        public CryptographyDigestAlgorithm DigestAlgorithm => _digestAlgorithm;

        public XrDocumentCanonicalizerAlgorithm CanonicalizerAlgorithm => _canonicalizerAlgorithm;

        public FileContent Sign(FileContent content, SignerInfo signerInfo)
        {
            if (content == null) throw new ArgumentNullException(nameof(content));
            if (signerInfo == null) throw new ArgumentNullException(nameof(signerInfo));

            var message = TryLoadAndWrapXrMessage(content);

            _logger.Print($"Building canonical XML (using {_canonicalizerAlgorithm} algorithm)");
            var canonicalizedContent = XrDocumentCanonicalizer.CanonicalizeXml(message.SignedContent,
                _canonicalizerAlgorithm);
            _logger.Print($"Canonical XML is \n{Encoding.UTF8.GetString(canonicalizedContent)}");

            _logger.Print($"Computing digest (using {_digestAlgorithm} algorithm)");
            var digest = XrDocumentCanonicalizer.ComputeDigestCanonicalized(canonicalizedContent, _digestHashAlgorithm);
            _logger.Print($"Digest value is {Convert.ToBase64String(digest)}");

            if (!(_logger is NullLogger))
            {
                var thumbprint = CertificateThumbprintHelper.Normalize(_certificate.Thumbprint ?? "");
                _logger.Print($"Computing signature (using {_digestAlgorithm} algorithm, with certificate {thumbprint})");
            }

            var signature = Sign(digest);
            _logger.Print($"Signature value is {Convert.ToBase64String(signature)}");

            _logger.Print("Putting signature into XML message");
            var signatureObject = CreateXrSignature(signerInfo, signature);
            var document = message.Doc;
            signatureObject.AppendIntoDocument(document);

            _logger.Print("Serializing XML message");
            var signedContentBytes = document.ToByteArray();

            return FileContent.FromByteArray(content.Name, signedContentBytes);

        }

        private byte[] Sign(byte[] message)
        {
            var contentInfo = new ContentInfo(message);
            var cmsSignedData = new GostSignedCms(contentInfo, true);
            var cmsSigner = new CmsSigner {Certificate = _certificate};
            cmsSignedData.ComputeSignature(cmsSigner);
            return cmsSignedData.Encode();
        }

        private XrSignature CreateXrSignature(SignerInfo signerInfo, byte[] signature)
        {
            var partyId = signerInfo.Party.Identifiers
                              .FirstOrDefault(p => p.Type == PartyIdentifierTypes.REP) ?? signerInfo.Party.Identifiers.FirstOrDefault() ??
                          new PartyIdentifier {Type = "NONREF", Value = "NONREF"};

            var xrSignature = new XrSignature
            {
                Party = new XrParty("SignedByParty", "NONREF", signerInfo.Party.ShortNameEn ?? signerInfo.Party.ShortNameRu, "", XmlToolkit.rtsrep),
                Time = DateTime.Now.ToString("O"),
                Certificate = CertificateThumbprintHelper.Normalize(_certificate.Thumbprint ?? ""),
                SignatureValue = Convert.ToBase64String(signature),
                Login = signerInfo.Account.Login,
                Name = signerInfo.Account.FirstName,
                MiddleName = signerInfo.Account.MiddleName,
                Surname = signerInfo.Account.LastName
            };
            xrSignature.Party.ClearPartyIds();
            if (partyId.Type != PartyIdentifierTypes.REP)
            {
                xrSignature.Party.SetPartyId(partyId.Type, partyId.Value);
            }
            else
            {
                xrSignature.Party.PartyId = partyId.Value;
            }

            return xrSignature;
        }

        private XrMessage TryLoadAndWrapXrMessage(FileContent content)
            => TryLoadAndWrapXrMessageImpl(content, _logger);

        internal static XrMessage TryLoadAndWrapXrMessageImpl(FileContent content, ILogger logger = null)
        {
            logger = logger ?? NullLogger.Instance;

            var contentBytes = content.ToByteArray();

            XrMessage message;
            try
            {
                logger.Print("Parsing XML message");
                message = XrMessageFactory.GetXrMessage(contentBytes);
            }
            catch (Exception ex)
            {
                throw new MalformedMessageException("File doesn't contain a valid XrMessage", ex);
            }

            if (message?.SignedContent == null)
            {
                XDocument doc;
                try
                {
                    using (var ms = new MemoryStream(contentBytes))
                    {
                        logger.Print("Reading raw XML message");
                        doc = XDocument.Load(ms);
                    }
                }
                catch (Exception ex)
                {
                    throw new MalformedMessageException("File doesn't contain a valid XML document", ex);
                }

                logger.Print("Preparing XML message template");
                var fullDoc = XDocument.Parse(XML_CONTAINER);
                var documentElement = fullDoc.Element(XmlToolkit.rtsrep + "signedDocument")
                    ?.Element(XmlToolkit.rtsrep + "document");
                if (documentElement == null)
                    throw new InvalidOperationException($"Invalid XML container: \"{XML_CONTAINER}\"");

                logger.Print("Wrapping XML message");
                documentElement.Add(doc.Root);
                var fullDocRaw = fullDoc.ToString(SaveOptions.None);

                try
                {
                    logger.Print("Parsing wrapped XML message");
                    message = XrMessageFactory.GetXrMessage(fullDocRaw);
                }
                catch (Exception ex)
                {
                    throw new MalformedMessageException("File doesn't contain a valid XrMessage", ex);
                }
            }

            if (message?.SignedContent == null)
            {
                throw new MalformedMessageException("File doesn't contain a valid XrMessage");
            }

            return message;
        }
    }
}
