using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace CYVANO.Xml.Documents
{
    /// <summary>
    /// Produces the exact bytes that get hashed for signing. Both signer and verifier must use the
    /// same algorithm, or the digests will differ.
    /// </summary>
    public static class XrDocumentCanonicalizer
    {
        private const string XMLNS = "http://www.w3.org/2000/xmlns/";
        private const string XSI = "http://www.w3.org/2001/XMLSchema-instance";

		/// <summary>
		/// Converts message to xml acceptable for signing
		/// </summary>
		/// <param name="message">message to serialize and canonicalize</param>
		/// <param name="algorithm">optional algorithm to use, uses <see cref="DefaultAlgorithm"/> by default</param>
		/// <returns>binary array representing message canonical xml</returns>
		public static byte[] CanonicalizeXml(this IXrSerializable message, XrDocumentCanonicalizerAlgorithm? algorithm = null)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            var xml = message.ToXml();
            return CanonicalizeXml(xml, algorithm);
        }

        /// <summary>
        /// Converts xml to xml acceptable for signing
        /// </summary>
		/// <param name="xml">xml string to canonicalize</param>
		/// <param name="algorithm">optional algorithm to use, uses <see cref="DefaultAlgorithm"/> by default</param>
		/// <returns>binary array representing message canonical xml</returns>
        public static byte[] CanonicalizeXml(string xml, XrDocumentCanonicalizerAlgorithm? algorithm = null)
        {
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentNullException("xml");
            }

            var xmlDocument = new XmlDocument();
            // Setting the resolver to null stops LoadXml from fetching external DTDs or entities.
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(xml);

            return CanonicalizeXml(xmlDocument, algorithm);
        }

		/// <summary>
		/// Canonicalizes xml document with the given algorithm: C14N uses .NET Xml's canonical transform,
		/// which properly handles mixed contents and any XML; RR uses the library's own canonicalization.
		/// </summary>
		/// <param name="xmlDocument">XmlDocument to canonicalize</param>
		/// <param name="algorithm">optional canonicalization algorithm to use, uses <see cref="DefaultAlgorithm"/> by default</param>
		/// <returns>binary array representing message canonical xml</returns>
		public static byte[] CanonicalizeXml(this XmlDocument xmlDocument, XrDocumentCanonicalizerAlgorithm? algorithm = null)
        {
            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }

            byte[] canonicalXml;

            // Passing null means DefaultAlgorithm is read at call time, so changing it at runtime
            // changes later digests.
            switch (algorithm ?? DefaultAlgorithm)
            {
                case XrDocumentCanonicalizerAlgorithm.C14N:
                    var t = new XmlDsigC14NTransform();

                    t.LoadInput(xmlDocument);
                    // GetOutput returns a Stream for an XmlDocument input, so the cast holds for
                    // this input type.
                    using (Stream output = (Stream) t.GetOutput())
                    {
                        using (var outputCopy = new MemoryStream())
                        {
                            output.CopyTo(outputCopy);
                            canonicalXml = outputCopy.ToArray();
                        }
                    }

                    break;
                case XrDocumentCanonicalizerAlgorithm.RR:
                case XrDocumentCanonicalizerAlgorithm.Gost3410:
                case XrDocumentCanonicalizerAlgorithm.GostR34102012:
                    var stage1Document = CanonicalizeXmlDocument(xmlDocument);

                    using (var bytes = new MemoryStream())
                    using (var xmlWriter = XmlWriter.Create(bytes,
                        new XmlWriterSettings
                        {
                            Encoding = Encoding.UTF8,
                            Indent = false,
                            NamespaceHandling = NamespaceHandling.OmitDuplicates,
                            NewLineHandling = NewLineHandling.None,
                            NewLineOnAttributes = false,
                            NewLineChars = "",
                            IndentChars = ""
                        }))
                    {
                        stage1Document.WriteTo(xmlWriter);
                        xmlWriter.Flush();
                        canonicalXml = bytes.ToArray();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("algorithm", algorithm ?? DefaultAlgorithm,
                        string.Format("Unknown {0}", typeof(XrDocumentCanonicalizerAlgorithm).Name));
            }

            return canonicalXml;
        }

        /// <summary>
        /// The declaration is added before the root, so it is written first in the serialized
        /// output.
        /// </summary>
        private static XmlDocument CanonicalizeXmlDocument(XmlDocument inDocument)
        {
            var outDocument = new XmlDocument();
            var root = CanonicalizeXmlElement(inDocument.DocumentElement, outDocument);
            outDocument.AppendChild(outDocument.CreateXmlDeclaration("1.0", "utf-8", ""));
            outDocument.AppendChild(root);
            return outDocument;
        }

        private static XmlElement CanonicalizeXmlElement(XmlElement inElement, XmlDocument outDocument)
        {
            var outElement = outDocument.CreateElement(inElement.LocalName, inElement.NamespaceURI);

            // xmlns declarations are dropped; namespaces come back from CreateElement's namespace
            // URI.
            foreach (var attribute in inElement.Attributes.OfType<XmlAttribute>())
                if (attribute.NamespaceURI != XMLNS)
                {
                    var prefix = attribute.LocalName;
                    // xsi attributes become unprefixed "xsi-name", for example xsi:type becomes
                    // xsi-type. Attributes in any other namespace lose their namespace and keep
                    // only the local name.
                    if (attribute.NamespaceURI == XSI)
                        prefix = "xsi-" + prefix;
                    var attributeCopy = outDocument.CreateAttribute(prefix);
                    attributeCopy.Value = attribute.Value;
                    outElement.Attributes.Append(attributeCopy);
                }

            // All child elements are written before any text nodes, so mixed content is reordered.
            // Comments and CDATA sections are dropped.
            foreach (var childElement in inElement.ChildNodes.OfType<XmlElement>())
            {
                var childElementCanonical = CanonicalizeXmlElement(childElement, outDocument);
                outElement.AppendChild(childElementCanonical);
            }

            foreach (var textNode in inElement.ChildNodes.OfType<XmlText>())
            {
                var textNodeCopy = outDocument.CreateTextNode(textNode.InnerText);
                outElement.AppendChild(textNodeCopy);
            }

            // Setting Value on an XmlElement throws; for an element whose Value is non-empty this
            // line raises an exception.
            if (!string.IsNullOrEmpty(inElement.Value))
                outElement.Value = inElement.Value;
            return outElement;
        }

        public static byte[] ComputeDigest(this IXrSerializable message, HashAlgorithm hashAlgorithm, XrDocumentCanonicalizerAlgorithm? canonicalizerAlgorithm = null)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (hashAlgorithm == null)
            {
                throw new ArgumentNullException("hashAlgorithm");
            }

            var xmlString = message.ToXml();
            return ComputeDigest(xmlString, hashAlgorithm, canonicalizerAlgorithm);
        }

        /// <summary>
        /// An empty string passes this check but makes CanonicalizeXml throw ArgumentNullException.
        /// </summary>
        public static byte[] ComputeDigest(string xml, HashAlgorithm hashAlgorithm, XrDocumentCanonicalizerAlgorithm? canonicalizerAlgorithm = null)
        {
            if (xml == null)
            {
                throw new ArgumentNullException("xml");
            }

            if (hashAlgorithm == null)
            {
                throw new ArgumentNullException("hashAlgorithm");
            }

            var canonicalXml = CanonicalizeXml(xml, canonicalizerAlgorithm);
            return hashAlgorithm.ComputeHash(canonicalXml);
        }

        /// <summary>
        /// Hashes bytes as given, so the caller must supply output from CanonicalizeXml with the
        /// same algorithm the verifier uses.
        /// </summary>
        public static byte[] ComputeDigestCanonicalized(byte[] canonicalXml, HashAlgorithm hashAlgorithm)
        {
            if (canonicalXml == null)
            {
                throw new ArgumentNullException("canonicalXml");
            }

            if (hashAlgorithm == null)
            {
                throw new ArgumentNullException("hashAlgorithm");
            }

            return hashAlgorithm.ComputeHash(canonicalXml);
        }

		/// <summary>
		/// Gets or sets default algorithm for canonicalizing xml. By default expected algorithm is RR.
		/// However, in some cases other algorithms may be used, in ex. in easy migratable configurations
		/// where other components of system would use different algorithms. In that case, at the beginning
		/// of the application, one should set the setting of the library.
		/// Because using different canonicalisation algorithms on the system components that should
		/// process same (or at least same appearance) data may lead to system corruption in many cases,
		/// this setting is located only in this place (so that we would spot all usages of it).
		/// </summary>
		public static XrDocumentCanonicalizerAlgorithm DefaultAlgorithm { get; set; } =
			XrDocumentCanonicalizerAlgorithm.RR;
	}
}
