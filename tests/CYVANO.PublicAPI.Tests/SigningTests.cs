/*
 * Checks the digital signature provider and the adapter wrapper. A repository report is signed
 * with the test certificate, and the result is parsed to confirm it wraps the original message
 * beside a signature block naming the signatory, party, time and certificate. AssertSignsDigest
 * recomputes the digest of the wrapped message in canonical form and verifies the detached CMS
 * signature over it, so the tests prove the signature is valid and not just present. The adapter
 * test also needs the local test server for account, party and version data.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using CYVANO.PublicAPI.Adapter;
using CYVANO.Xml.Documents;
using GostCryptography.Cryptography;
using Xunit;

namespace CYVANO.PublicAPI.Tests
{
    public class SigningTests
    {
        /// <summary>
        /// Namespace of the wrapper elements: signedDocument, document, signature and their
        /// children.
        /// </summary>
        private static readonly XNamespace Rtsrep = "http://www.fpml.ru/repository";

        /// <summary>
        /// A minimal report: a header whose sender matches the signer's party code, and a body
        /// element in the repository namespace.
        /// </summary>
        private const string Report = @"<marginAmountReportRegistration xmlns=""http://www.fpml.org/FpML-5/recordkeeping"" xmlns:rtsrep=""http://www.fpml.ru/repository"">
  <header>
    <messageId messageIdScheme=""http://www.fpml.org/coding-scheme/external/messageId"">MSG-1</messageId>
    <sentBy>P0001</sentBy>
    <sendTo>SPB01</sendTo>
    <creationTimestamp>2024-01-15T10:00:00</creationTimestamp>
  </header>
  <isCorrection>false</isCorrection>
  <rtsrep:marginAmountReport><rtsrep:amount>10.5</rtsrep:amount></rtsrep:marginAmountReport>
</marginAmountReportRegistration>";

        /// <summary>
        /// The signer details match what the test server returns, so direct signing and the adapter
        /// describe the same signatory.
        /// </summary>
        private static readonly SignerInfo Signer = new SignerInfo(
            new Party { ShortNameEn = "Test Party", Identifiers = new[] { new PartyIdentifier { Type = "REP", Value = "P0001" } } },
            new Account { Login = "ivanov", FirstName = "Ivan", MiddleName = "I.", LastName = "Ivanov" });

        [Fact]
        public void SignWrapsMessageWithSignature()
        {
            // The certificate is found by thumbprint in the current user's personal store, so the
            // test certificate must be installed there.
            var provider = DigitalSignatureProviderFactory.Create(StoreName.My, StoreLocation.CurrentUser, TestCertificate.Thumbprint);

            var signed = provider.Sign(FileContent.FromString("report.xml", Report), Signer);

            var doc = XDocument.Load(signed.GetStream());
            Assert.Equal(Rtsrep + "signedDocument", doc.Root.Name);
            // The document element must hold exactly one child, the original report root; Single
            // throws otherwise.
            Assert.Equal("marginAmountReportRegistration", doc.Root.Element(Rtsrep + "document").Elements().Single().Name.LocalName);
            var signature = doc.Root.Element(Rtsrep + "signature");
            var person = signature.Element(Rtsrep + "signatory").Element(Rtsrep + "person");
            // The person's child elements must come in the order login, first, middle and last
            // name.
            Assert.Equal(new[] { "ivanov", "Ivan", "I.", "Ivanov" }, person.Elements().Select(e => e.Value));
            Assert.Contains("P0001", signature.Element(Rtsrep + "signatory").Element(Rtsrep + "party").Value);
            Assert.True(DateTime.TryParse(signature.Element(Rtsrep + "time").Value, out _));
            // Must equal the test certificate's thumbprint, the same value checked again on the
            // CMS signer.
            Assert.Equal("E15E4E3EE80870E15BC68646B073997770E3353F", signature.Element(Rtsrep + "certificate").Value);
            // Direct signing is checked with Gost3411HashAlgorithm, while the adapter's output
            // below is checked with the _2012_512 variant.
            AssertSignsDigest(signature, doc, new Gost3411HashAlgorithm());
        }

        [Fact]
        public void NonRepositoryMessageIsMalformed()
        {
            var provider = DigitalSignatureProviderFactory.Create(StoreName.My, StoreLocation.CurrentUser, TestCertificate.Thumbprint);

            // A root element that is not a repository report makes Sign throw
            // MalformedMessageException.
            Assert.Throws<MalformedMessageException>(() => provider.Sign(FileContent.FromString("note.xml", "<note>hi</note>"), Signer));
        }

        [Fact]
        public async Task AdapterWrapperSignsStringAndFile()
        {
            var thumbprint = TestCertificate.Thumbprint;
            TestServer.EnsureStarted();
            // GetTempFileName creates an empty file; the report is written into it so the path
            // overload reads from disk.
            var path = Path.GetTempFileName();
            File.WriteAllText(path, Report);
            using (var adapter = new AdapterWrapper(TestServer.Address, "ivanov", "secret", thumbprint, false))
            {
                // The asserts show the version JSON's major, minor and build joined as "2.1.5" and
                // the party code taken from the REP identifier.
                Assert.True(await adapter.Initialize());
                Assert.Equal("2.1.5", adapter.ServerVersion);
                Assert.Equal("P0001", adapter.PartyRepCode);

                // Both overloads, from a string with a given name and from a file path, must give
                // signatures that verify.
                foreach (var signed in new[] { adapter.CreateFileContent(Report, "a.xml"), adapter.CreateFileContent(path) })
                {
                    var doc = XDocument.Load(signed.GetStream());
                    AssertSignsDigest(doc.Root.Element(Rtsrep + "signature"), doc, new Gost3411_2012_512HashAlgorithm());
                }
            }
            File.Delete(path);
        }

        /// <summary>
        /// The signature value is a detached CMS signature, by the test certificate, over the digest
        /// of the signed content in the library's default (the repository's own) canonical form.
        /// </summary>
        private static void AssertSignsDigest(XElement signature, XDocument doc, System.Security.Cryptography.HashAlgorithm hash)
        {
            // The wrapped element is re-rooted in a new document and serialised, then
            // canonicalised so the digest covers the same bytes the signer hashed.
            var content = new XDocument(doc.Root.Element(Rtsrep + "document").Elements().Single()).ToString();
            var digest = hash.ComputeHash(XrDocumentCanonicalizer.CanonicalizeXml(content));
            // Detached mode: the content is the digest supplied here and is not carried in the
            // signature; Decode fills in signers and certificates.
            var cms = new SignedCms(new ContentInfo(digest), true);
            cms.Decode(Convert.FromBase64String(signature.Element(Rtsrep + "signatureValue").Value));
            // Passing true verifies the signature alone, without validating the certificate chain.
            cms.CheckSignature(true);
            Assert.Equal("E15E4E3EE80870E15BC68646B073997770E3353F", cms.SignerInfos[0].Certificate.Thumbprint);
        }
    }
}
