/*
 * Shared XML helpers: namespace objects, message type names, absolute XPath strings written with
 * the rtsrep and fpml prefixes, and a namespace manager that lets those prefixes resolve. The
 * static constructor fills the prefix-to-URI map, derives the reverse map and registers every pair
 * with NamespaceManager, so SelectElement can evaluate the XPath constants against an XDocument.
 * StandardNamespaceAliases supplies xmlns declarations for building documents, and ToByteArray
 * serializes one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CYVANO.Xml
{
    public static class XmlToolkit
    {
        /// <summary>
        /// Each XNamespace converts implicitly from its URI string; fpml and rtsrep hold the same
        /// URIs as the prefix map registered in the static constructor.
        /// </summary>
        public static readonly XNamespace fpml = "http://www.fpml.org/FpML-5/recordkeeping";
        public static readonly XNamespace fpmlext = "http://www.fpml.org/FpML-5/ext";
        public static readonly XNamespace NsDSign = "http://www.w3.org/2000/09/xmldsig#";
        public static readonly XNamespace NsECore = "http://www.eclipse.org/emf/2002/Ecore";
        public static readonly XNamespace NsFpmlAnnotation = "http://www.fpml.org/annotation";
        public static readonly XNamespace rtsrep = "http://www.fpml.ru/repository";
        public static readonly XNamespace NsXsi = "http://www.w3.org/2001/XMLSchema-instance";

        #region Обменные типы сообщений НКО

        public const string EnNonpublicExecutionReport = "nonpublicExecutionReport";
        public const string EnNonpublicExecutionReportException = "nonpublicExecutionReportException";
        public const string EnMasterAgreementRegistration = "masterAgreementRegistration";
        public const string EnLetterOfAttorneyRegistration = "letterOfAttorneyRegistration";
        public const string EnExecutionStatusReportRegistration = "executionStatusReportRegistration";
        public const string EnNonpublicExecutionReportRetracted = "nonpublicExecutionReportRetracted";

        #endregion

        #region XPath константы

        /// <summary>
        /// *[1] selects the first child element of rtsrep:document whatever its name, so one path
        /// serves every message type; the prefixes resolve only through NamespaceManager.
        /// </summary>
        public const string XpRoot = "/rtsrep:signedDocument/rtsrep:document/*[1]";
        public const string XpHeader = "/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:header";
        public const string XpSentBy = "/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:header/fpml:sentBy";
        public const string XpSendTo = "/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:header/fpml:sendTo";
        public const string XpMessageId = "/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:header/fpml:messageId";
        /// <summary>
        /// Unlike the other paths, this one starts with //, so it matches a header at any depth.
        /// </summary>
        public const string XpSchemaVersion = "//fpml:header/fpml:implementationSpecification/fpml:version";
        public const string XpIsCorrection = "/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:isCorrection";
        public const string XpCorrelationId = "/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:correlationId";
        public const string XpParentCorrelationId = "/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:parentCorrelationId";
        public const string XpTrade = "/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:trade";
        public const string XpAmendment = "/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:amendment";
        public const string XpRegistrationMasterAgreement = "/rtsrep:signedDocument/rtsrep:document/*[1]/rtsrep:registrationMasterAgreement";
        public const string XpAmendmentMasterAgreement = "/rtsrep:signedDocument/rtsrep:document/*[1]/rtsrep:amendmentMasterAgreement";
        public const string XpTerminationMasterAgreement = "/rtsrep:signedDocument/rtsrep:document/*[1]/rtsrep:terminationMasterAgreement";

        #endregion

        /// <summary>
        /// The two maps are inverses of each other, and only the static constructor fills them. A
        /// prefix or URI added twice would make it throw ArgumentException.
        /// </summary>
        private static readonly Dictionary<string, string> _ns2Prefix = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> _prefix2Ns = new Dictionary<string, string>();

        static XmlToolkit()
        {
            _prefix2Ns.Add("rtsrep", "http://www.fpml.ru/repository");
            _prefix2Ns.Add("fpml", "http://www.fpml.org/FpML-5/recordkeeping");
            _prefix2Ns.Add("fpmlext", "http://www.fpml.org/FpML-5/ext");
            _prefix2Ns.Add("xsd", "http://www.w3.org/2001/XMLSchema");
            _prefix2Ns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            _prefix2Ns.Add("dsig", "http://www.w3.org/2000/09/xmldsig#");

            NamespaceManager = new XmlNamespaceManager(new NameTable());

            foreach (var item in _prefix2Ns)
            {
                _ns2Prefix.Add(item.Value, item.Key);
                NamespaceManager.AddNamespace(item.Key, item.Value);
            }

            NamespaceManager.PushScope();
        }

        /// <summary>
        /// Код нашей системы
        /// </summary>
        public static string SystemOwnCode { get; set; } = "SPB01";

        public static readonly XmlNamespaceManager NamespaceManager;

        /// <summary>
        /// Gives null for a namespace not registered in the static constructor; the prefix lookup
        /// below throws KeyNotFoundException for an unregistered prefix.
        /// </summary>
        public static string GetPrefixForNamespace(string ns) => _ns2Prefix.TryGetValue(ns, out var prefix) ? prefix : null;

        public static string GetNamespaceUriForPrefix(string prefix) => _prefix2Ns[prefix];

        /// <summary>
        /// Any prefix other than rtsrep, including fpmlext, xsi or an unknown one, yields the fpml
        /// namespace.
        /// </summary>
        public static XNamespace GetNamespaceForPrefix(string prefix)
        {
            switch (prefix)
            {
                case "rtsrep":
                    return rtsrep;
                default:
                    return fpml;
            }
        }

        /// <summary>
        /// Evaluates the XPath with prefixes bound by NamespaceManager and returns the first node
        /// only if it is an element. Null comes back when nothing matches, when the first match is
        /// an attribute or text, and on any exception, such as bad syntax or an unregistered
        /// prefix, so callers cannot tell these cases apart.
        /// </summary>
        public static XElement SelectElement(this XDocument doc, string xpath)
        {
            try
            {
                XPathNavigator nav = doc.CreateNavigator();
                XPathExpression expr = nav.Compile(xpath);
                expr.SetContext(
                    NamespaceManager);
                XPathNodeIterator iterator = nav.Select(expr);

                XElement result = null;
                if (iterator.MoveNext())
                {
                    result = iterator.Current.UnderlyingObject as XElement;
                }

                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #region XML описания пространств

        /// <summary>
        /// Returns a new array on each call, holding xmlns declarations for seven prefixes. Adding
        /// them to a root element makes LINQ to XML write these prefixes rather than generated
        /// ones.
        /// </summary>
        public static XAttribute[] StandardNamespaceAliases()
        {
            return StandardNamespaceAliasesIterator().ToArray();
        }

        private static IEnumerable<XAttribute> StandardNamespaceAliasesIterator()
        {
            yield return new XAttribute(XNamespace.Xmlns + "fpml", fpml);
            yield return new XAttribute(XNamespace.Xmlns + "fpmlext", fpmlext);
            yield return new XAttribute(XNamespace.Xmlns + "ds", NsDSign);
            yield return new XAttribute(XNamespace.Xmlns + "ecore", NsECore);
            yield return new XAttribute(XNamespace.Xmlns + "fpml-annotation", NsFpmlAnnotation);
            yield return new XAttribute(XNamespace.Xmlns + "rtsrep", rtsrep);
            yield return new XAttribute(XNamespace.Xmlns + "xsi", NsXsi);
        }

        #endregion

        /// <summary>
        /// The writer buffers its output, so Flush must run before ToArray or the bytes would be
        /// cut short. Default writer settings mean UTF-8 output.
        /// </summary>
        public static byte[] ToByteArray(this XDocument document)
        {
            using (var stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream))
                {
                    document.WriteTo(writer);
                    writer.Flush();
                    return stream.ToArray();
                }
            }
        }
    }
}
