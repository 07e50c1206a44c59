/*
 * Turns a repository XML message into an HTML print form. It chooses an XSLT stylesheet from the
 * type of the first element inside the signed document and runs that stylesheet over the whole
 * message. Html parses the input and asks GetXsltFileName for a stylesheet name, then loads that
 * stylesheet from embedded resources or from a folder, depending on the form of the shared static
 * XsltFolderPath. For acknowledgements and counterparty notifications it also picks a stylesheet
 * for the nested signed document and appends that stylesheet's non-root templates to the first
 * one. CreateHtmlString compiles and applies the result, and HtmlEmpty turns any exception raised
 * there into an HTML page.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;

namespace RepositoryHtmlPrintForm
{
    /// <summary>
    /// All members are static, and XsltFolderPath is the only state shared between calls.
    /// </summary>
    public static class GenerateHtml
    {
        /// <summary>
        /// These are the URIs behind the prefixes that Html registers: fpml, rtsrep and xsl. Every
        /// XPath expression in this class uses these prefixes, so a query using a new prefix also
        /// needs a matching AddNamespace call in Html.
        /// </summary>
        static XNamespace fpmlns = XNamespace.Get("http://www.fpml.org/FpML-5/recordkeeping");
        static XNamespace rtsns = XNamespace.Get("http://www.fpml.ru/repository");
        static XNamespace xsins = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");
        static XNamespace xsl = XNamespace.Get("http://www.w3.org/1999/XSL/Transform");

        /// <summary>
        /// A value starting with "RepositoryHtmlPrintForm.xslt." is treated as a manifest resource
        /// name prefix, and the stylesheet name is appended with no separator, so the trailing dot
        /// is needed: that prefix plus "swap_trade.xsl" gives
        /// "RepositoryHtmlPrintForm.xslt.swap_trade.xsl". Any other value is a folder joined with
        /// Path.Combine. The value is also passed to every stylesheet as the parameter "path". It
        /// must be set before Html is called, because a null value makes the StartsWith check
        /// throw.
        /// </summary>
        public static string XsltFolderPath { get; set; }

        /// <summary>
        /// Преобразует Xml-сообщение для Репозитария в Html-код.
        /// </summary>
        /// <param name="inputXml">Xml-файл</param>
        /// <returns>Html-код</returns>
        public static string Html(string inputXml)
        {
            // XDocument.Parse throws on malformed XML before any stylesheet is chosen, so such
            // input reaches the caller as an exception rather than as an HTML error page.
            return Html(XDocument.Parse(inputXml));
        }


        /// <summary>
        /// Returns the HTML from the chosen stylesheet, the HTML error page when the folder branch
        /// gets no stylesheet name or the transform fails, or plain text when an embedded resource
        /// is missing. Failures while choosing or loading a stylesheet are thrown to the caller.
        /// </summary>
        public static string Html(XDocument inputXml)
        {
            // The manager shares the document's name table and carries the prefix bindings. Every
            // XPath call in Html and in the selection methods receives it, because the prefixed
            // names in the expressions can only be resolved through it.
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(inputXml.CreateNavigator().NameTable);
                namespaceManager.AddNamespace("rtsrep", rtsns.NamespaceName);
                namespaceManager.AddNamespace("fpml", fpmlns.NamespaceName);
                namespaceManager.AddNamespace("xsl", xsl.NamespaceName);



            // This error page is used only by the folder branch; the resource branch reports a
            // missing stylesheet with a plain string instead.
            string htmlText = HtmlEmpty("Message type is not defined!");
            // With "//" the first match in document order wins, so for a wrapped message this is
            // the outer document's element. For example, an acknowledgement wrapping a trade
            // yields "nonpublicExecutionReportAcknowledgement_response.xsl", unless a bulkProduct
            // appears anywhere in the message. If nothing matches, the lookup inside
            // GetXsltFileName dereferences null and throws.
            string stStr = GetXsltFileName(inputXml, "//rtsrep:signedDocument/rtsrep:document/*[1]", namespaceManager);
            XDocument stDoc = null;

            // This prefix test selects the source for both the outer stylesheet and the nested one
            // loaded below.
            if (XsltFolderPath.StartsWith("RepositoryHtmlPrintForm.xslt."))
            {
                // An empty stylesheet name is not rejected here; the lookup then uses the bare
                // prefix as the resource name.
                Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(XsltFolderPath + stStr);
                // This return value is plain text, not an HTML page, unlike the error page
                // HtmlEmpty builds.
                if (stream == null)
                    return "Xslt-stylesheet has not been found!";
                // XDocument.Load reads the whole stream into memory, so the stream can be closed
                // right after.
                stDoc = XDocument.Load(stream);
                stream.Close();
            }
            else
            {
                // A message type without a stylesheet gets the error page. A missing file throws
                // from XDocument.Load and propagates to the caller; only errors inside
                // CreateHtmlString are turned into HTML.
                if (stStr == "")
                    return htmlText;
                // Path.Combine inserts a directory separator between the folder and the file name
                // when the folder does not already end with one.
                stDoc = XDocument.Load(Path.Combine(XsltFolderPath, stStr));
            }
            string MessageType = null;
            // This is the same XPath the stylesheet lookup used, and that lookup has already
            // thrown if it matched nothing, so a null result cannot reach this line.
            MessageType = inputXml.XPathSelectElement("//rtsrep:signedDocument/rtsrep:document/*[1]", namespaceManager).Name.LocalName;
            // These two wrapper types trigger merging a second stylesheet, chosen for the signed
            // document nested inside them.
            if (MessageType == "nonpublicExecutionReportAcknowledgement" || MessageType == "counterpartyMessageNotification")
            {
                // The "//" before the second signedDocument selects a signedDocument that lies
                // inside another one, that is, the wrapped message. The input must contain it, or
                // the element lookup in GetXsltFileName yields null and throws outside
                // CreateHtmlString's catch. The correction, amendment and bulkProduct checks in
                // GetXsltFileName still search the whole document, wrapper included.
                string SecondStr = GetXsltFileName(inputXml, "//rtsrep:signedDocument//rtsrep:signedDocument/rtsrep:document/*[1]", namespaceManager);
                XDocument SecondDoc = null;
                // This follows the same branching as the outer stylesheet, so a missing resource
                // or an empty nested name ends the call with the same error results, even though
                // the outer stylesheet was found.
                if (XsltFolderPath.StartsWith("RepositoryHtmlPrintForm.xslt."))
                {
                    Stream Secondstream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(XsltFolderPath + SecondStr);
                    if (Secondstream == null)
                        return "Xslt-stylesheet has not been found!";
                    SecondDoc = XDocument.Load(Secondstream);
                    Secondstream.Close();
                }
                else
                {
                    if (SecondStr == "")
                        return htmlText;
                    SecondDoc = XDocument.Load(Path.Combine(XsltFolderPath, SecondStr));
                }
                // Copies each xsl:template of the nested stylesheet whose match is not "/" into
                // the outer stylesheet's root, after its existing children, so no second template
                // matching "/" is brought in. In XPath a missing attribute makes the comparison
                // false, so named templates without a match attribute are not copied. stDoc is
                // loaded anew on every call, so merged templates never pile up across calls.
                stDoc.Root.Add(SecondDoc.Root.XPathSelectElements("//xsl:template[@match!='/']", namespaceManager));

            }
            
             // The whole input, wrapper included, is passed to the stylesheet.
             return CreateHtmlString( inputXml, stDoc, "");
        }


        /// <summary>
        /// Определяет тип файла XSL-преобразования для входного Хм-сообщения
        /// </summary>
        /// <param name="xml">Входной XML-документ</param>
        /// <param name="xpathStart">Начальный поиск атрибутов</param>
        /// <param name="ns">Пространство имен</param>
        /// <returns>Имя файла XSL-преобразования</returns>
        private static string GetXslt(XDocument xml, string xpathStart, XmlNamespaceManager ns)
        {
            // Returns the name already combined with XsltFolderPath, whereas GetXsltFileName
            // returns the bare name that callers combine themselves. Otherwise the selection rules
            // are the same, except that an empty isCorrection value reaches XmlConvert.ToBoolean here
            // and there is no bulk-product check.
            string stDocType = xml.XPathSelectElement(xpathStart, ns).Name.LocalName;
            // The flag stays false when the message has no isCorrection element.
            bool isCorrection = false;
            XElement stDocCorr = xml.XPathSelectElement("//fpml:isCorrection", ns);
            if (stDocCorr != null)
            {
                // XmlConvert.ToBoolean throws FormatException for anything other than "true",
                // "false", "1" or "0" after trimming, and that exception is not caught here.
                isCorrection = XmlConvert.ToBoolean(stDocCorr.Value.ToLowerInvariant());
            }
            // Each recognized type returns its full path directly. Unlisted types, and master
            // agreement messages without any of the three sub-elements, fall through to the empty
            // string at the end.
            switch (stDocType)
            {
                case "nonpublicExecutionReport":
                case "registeredTrade":
                    //amendment, correction или trade
                    XElement stAmendment = xml.XPathSelectElement("//fpml:amendment", ns);
                    // The trade element needs at least two child nodes; otherwise the lookup
                    // yields null and the Name access throws.
                    string productName = xml.XPathSelectElement("//fpml:trade/node()[2]", ns).Name.LocalName;
                    // For example, with folder "xslt", product "capFloor" and isCorrection true
                    // but no amendment, the result is Path.Combine("xslt",
                    // "capFloor_correction.xsl").
                    string messageKind = "trade";
                    //если есть amendment - значит амендмент
                    //иначе если correction = true - значит correction
                    //иначе - trade                    
                    if (stAmendment != null)
                    {
                        messageKind = "amendment";
                    }
                    else if (isCorrection)
                    {
                        messageKind = "correction";
                    }

                    //формируем имя XSL-файла преобразования
                    return Path.Combine(XsltFolderPath, String.Format("{0}_{1}.xsl", productName, messageKind));

                case "nonpublicExecutionReportRetracted":
                    return Path.Combine(XsltFolderPath, "nonpublicExecutionReportRetracted_response.xsl");

                case "masterAgreementRegistration":
                case "registeredMasterAgreement":
                    //файл для регистрации или внесения изменений в генеральное соглашение    
                    XElement regXml = xml.XPathSelectElement("//rtsrep:registrationMasterAgreement", ns);
                    XElement amdXml = xml.XPathSelectElement("//rtsrep:amendmentMasterAgreement", ns);
                    XElement trmXml = xml.XPathSelectElement("//rtsrep:terminationMasterAgreement", ns);
                    // Registration is checked before amendment and amendment before termination,
                    // and isCorrection only affects the registration branch.
                    if (regXml != null)
                    {
                        if (isCorrection)
                            return Path.Combine(XsltFolderPath, "masterAgreementRegistration_correctionMasterAgreement.xsl");
                        else
                            return Path.Combine(XsltFolderPath, "masterAgreementRegistration_registrationMasterAgreement.xsl");
                    }
                    else if (amdXml != null)
                    {
                        return Path.Combine(XsltFolderPath, "masterAgreementRegistration_amendmentMasterAgreement.xsl");
                    }
                    else if (trmXml != null)
                    {
                        return Path.Combine(XsltFolderPath, "masterAgreementRegistration_terminationMasterAgreement.xsl");
                    }
                    // When none of the three elements is present, control reaches the final
                    // empty-string return.
                    break;

                case "letterOfAttorneyRegistration":
                case "registeredLetterOfAttorney":
                    XElement regLetXml = xml.XPathSelectElement("//rtsrep:registrationLetterOfAttorney", ns);
                    XElement trmLetXml = xml.XPathSelectElement("//rtsrep:terminationLetterOfAttorney", ns);

                    // Any message without the registration element gets the termination
                    // stylesheet, whether or not a termination element is present.
                    if (regLetXml != null)
                    {
                        return Path.Combine(XsltFolderPath, "letterOfAttorneyRegistration_registration.xsl");
                    }
                    else
                    {
                        return Path.Combine(XsltFolderPath, "letterOfAttorneyRegistration_termination.xsl");
                    }

                case "executionStatusReportRegistration":
                case "registeredExecutionStatusReport":
                    //файл для регистрации или корректировки representation

                    if (!isCorrection)
                    {
                        return Path.Combine(XsltFolderPath, "executionStatusReportRegistration_registration.xsl");
                    }
                    else
                    {
                        return Path.Combine(XsltFolderPath, "executionStatusReportRegistration_correction.xsl");
                    }

                case "nonpublicExecutionReportException":
                    return Path.Combine(XsltFolderPath, "nonpublicExecutionReportException_response.xsl");

                case "counterpartyMessageNotification":
                    return Path.Combine(XsltFolderPath, "counterpartyMessageNotification_response.xsl");

                case "nonpublicExecutionReportAcknowledgement":
                    return Path.Combine(XsltFolderPath, "nonpublicExecutionReportAcknowledgement_response.xsl");

                case "fairValueReportRegistration":
                case "registeredFairValueReport":

                    if (!isCorrection)
                    {
                        return Path.Combine(XsltFolderPath, "fairValueReportRegistration_registration.xsl");
                    }
                    else
                    {
                        return Path.Combine(XsltFolderPath, "fairValueReportRegistration_correction.xsl");
                    }

                case "marginAmountReportRegistration":
                case "registeredMarginAmountReport":
                    //файл для регистрации или корректировки representation

                    if (!isCorrection)
                    {
                        return Path.Combine(XsltFolderPath, "marginAmountReportRegistration_registration.xsl");
                    }
                    else
                    {
                        return Path.Combine(XsltFolderPath, "marginAmountReportRegistration_correction.xsl");
                    }

                default:
                    break;

            }
            // An empty string means that no stylesheet was chosen.
            return "";
        }

        /// <summary>
        /// Определяет тип файла XSL-преобразования для входного Xml-сообщения
        /// </summary>
        /// <param name="xml">Входной XML-документ</param>
        /// <param name="xpathStart">Начальный поиск атрибутов</param>
        /// <param name="ns">Пространство имен</param>
        /// <returns>Имя файла XSL-преобразования</returns>
        private static string GetXsltFileName(XDocument xml, string xpathStart, XmlNamespaceManager ns)
        {
            // The name stays empty for unlisted types, for bulk products whose last item child is
            // not repo, and for master agreement messages without any of the three sub-elements;
            // Html treats empty as "no stylesheet".
            string xsltFileName = "";
            // xpathStart must match an element; a null result makes the Name access throw.
            string stDocType = xml.XPathSelectElement(xpathStart, ns).Name.LocalName;

            bool isCorrection = false;

            // The search covers the whole document, including any nested signed document, and the
            // first isCorrection found decides. An empty element counts as false.
            // The value is an xs:boolean ("true", "false", "1" or "0", with surrounding
            // whitespace allowed), read in any case.
            XElement stDocCorr = xml.XPathSelectElement("//fpml:isCorrection", ns);
            if (stDocCorr != null && stDocCorr.Value != "")
            {
                isCorrection = XmlConvert.ToBoolean(stDocCorr.Value.ToLowerInvariant());
            }

            // The bulk check runs before the switch and covers the whole document, so any message
            // containing rtsrep:bulkProduct, wrapped or not, skips the type-based choice.
            if (xml.XPathSelectElement("//rtsrep:bulkProduct", ns) != null)
            {
                // *[last()] takes the last element child of each productItem, and the first result
                // in document order decides. For example, a first productItem holding a header
                // followed by repo gives "bulk-repo.xsl". If no productItem has element children,
                // the lookup returns null and Name throws.
                if (xml.XPathSelectElement("//rtsrep:bulkProduct/rtsrep:productItem/*[last()]", ns).Name.LocalName == "repo")
                {
                    xsltFileName = "bulk-repo.xsl";
                }
                // A bulk product whose selected child is not repo returns the empty name.
                return xsltFileName;
            }

            // Each case only sets the name; an unlisted type leaves it empty.
            switch (stDocType)
            {
                case "nonpublicExecutionReport":
                case "registeredTrade":
                    //amendment, correction или trade
                    XElement stAmendment = xml.XPathSelectElement("//fpml:amendment", ns);
                    // The product name is taken from the second child of fpml:trade, normally the
                    // element after the trade header. XDocument.Parse drops insignificant
                    // whitespace by default, so text nodes do not shift the position. For example,
                    // a tradeHeader followed by swap gives productName "swap", which becomes
                    // "swap_trade.xsl", "swap_correction.xsl" or "swap_amendment.xsl".
                    string productName = xml.XPathSelectElement("//fpml:trade/node()[2]", ns).Name.LocalName;
                    // "trade" is the default. As a worked case, when isCorrection is true and
                    // fpml:amendment is also present, the amendment check wins and the result is
                    // "productName_amendment.xsl".
                    string messageKind = "trade";
                    //если есть amendment - значит амендмент
                    //иначе если correction = true - значит correction
                    //иначе - trade                    
                    if (stAmendment != null)
                    {
                        messageKind = "amendment";
                    }
                    else if (isCorrection)
                    {
                        messageKind = "correction";
                    }

                    //формируем имя XSL-файла преобразования
                    xsltFileName = String.Format("{0}_{1}.xsl", productName, messageKind);
                    break;

                case "nonpublicExecutionReportRetracted":
                    xsltFileName="nonpublicExecutionReportRetracted_response.xsl";
                    break;

                case "masterAgreementRegistration":
                case "registeredMasterAgreement":
                    //файл для регистрации или внесения изменений в генеральное соглашение    
                    XElement regXml = xml.XPathSelectElement("//rtsrep:registrationMasterAgreement", ns);
                    XElement amdXml = xml.XPathSelectElement("//rtsrep:amendmentMasterAgreement", ns);
                    XElement trmXml = xml.XPathSelectElement("//rtsrep:terminationMasterAgreement", ns);
                    // For example, a registration element together with isCorrection "1" gives
                    // "masterAgreementRegistration_correctionMasterAgreement.xsl". When an
                    // amendment element and a termination element are both present without a
                    // registration element, the amendment stylesheet is chosen.
                    if (regXml != null)
                    {
                        if (isCorrection)
                            xsltFileName = String.Format("masterAgreementRegistration_correctionMasterAgreement.xsl");
                        else
                            xsltFileName = String.Format("masterAgreementRegistration_registrationMasterAgreement.xsl");

                    }
                    else if (amdXml != null)
                    {
                        // String.Format with no arguments returns these names unchanged, because
                        // they contain no braces.
                        xsltFileName = String.Format("masterAgreementRegistration_amendmentMasterAgreement.xsl");
                    }
                    else if (trmXml != null)
                    {
                        xsltFileName = String.Format("masterAgreementRegistration_terminationMasterAgreement.xsl");
                    }
                    // When none of the three elements is found, the name stays empty.
                    break;

                case "letterOfAttorneyRegistration":
                case "registeredLetterOfAttorney":
                    XElement regLetXml = xml.XPathSelectElement("//rtsrep:registrationLetterOfAttorney", ns);
                    XElement trmLetXml = xml.XPathSelectElement("//rtsrep:terminationLetterOfAttorney", ns);

                    // Any message without the registration element gets the termination
                    // stylesheet.
                    if (regLetXml != null)
                    {
                        xsltFileName = String.Format("letterOfAttorneyRegistration_registration.xsl");
                    }
                    else
                    {
                        xsltFileName = String.Format("letterOfAttorneyRegistration_termination.xsl");
                    }
                    break;

                // For this type and for the fair value and margin report types below, isCorrection
                // alone chooses between the registration and correction stylesheets.
                case "executionStatusReportRegistration":
                case "registeredExecutionStatusReport":
                    //файл для регистрации или корректировки representation

                    if (!isCorrection)
                    {
                        xsltFileName = String.Format("executionStatusReportRegistration_registration.xsl");
                    }
                    else
                    {
                        xsltFileName = String.Format("executionStatusReportRegistration_correction.xsl");
                    }
                    break;

                // Response-type messages map to a fixed stylesheet with no further checks.
                case "nonpublicExecutionReportException":
                    xsltFileName = String.Format("nonpublicExecutionReportException_response.xsl");
                    break;

                case "counterpartyMessageNotification":
                    xsltFileName = String.Format("counterpartyMessageNotification_response.xsl");
                    break;

                case "nonpublicExecutionReportAcknowledgement":
                    xsltFileName = String.Format("nonpublicExecutionReportAcknowledgement_response.xsl");
                    break;

                case "fairValueReportRegistration":
                case "registeredFairValueReport":

                    if (!isCorrection)
                    {
                        xsltFileName = String.Format("fairValueReportRegistration_registration.xsl");
                    }
                    else
                    {
                        xsltFileName = String.Format("fairValueReportRegistration_correction.xsl");
                    }
                    break;

                case "marginAmountReportRegistration":
                case "registeredMarginAmountReport":
                    //файл для регистрации или корректировки representation

                    if (!isCorrection)
                    {
                        xsltFileName = String.Format("marginAmountReportRegistration_registration.xsl");
                    }
                    else
                    {
                        xsltFileName = String.Format("marginAmountReportRegistration_correction.xsl");
                    }
                    break;

                default:
                    break;

            }
            // The result is a bare file name; Html joins it to XsltFolderPath itself.
            return xsltFileName;
        }

        /// <summary>
        /// Выполняет XSL-преобразование и возвращает строку
        /// </summary>
        /// <param name="xml">Входной файл xml</param>
        /// <param name="xslt">Файл XSLT</param>
        /// <param name="message">Дополнительное сообщение</param>
        ///<returns>HTML-код строкой
        /// </returns>
        private static string CreateHtmlString(XDocument xml, XDocument xslt, string message = "")
        {

            StringWriter writer = null;
            XsltArgumentList args = null;
            XslCompiledTransform transform = null;

            try
            {
                // Заполняем потоки
                writer = new StringWriter();
                args = new XsltArgumentList();
                // Binds the no-namespace stylesheet parameter "path" to XsltFolderPath, which a
                // stylesheet reads through xsl:param name="path".
                args.AddParam("path", "", XsltFolderPath);
                // The stylesheet is compiled anew on every call, since a merged stylesheet differs
                // from one message to the next, and nothing is cached. Compile errors land in the
                // catch below.
                transform = new XslCompiledTransform();
                transform.Load(xslt.CreateReader());

                // Выполняем трансформацию
                transform.Transform(xml.CreateReader(), args, writer);

                //Get the string
                return writer.ToString();
            }
            catch (Exception e)
            {
                // Any failure while compiling or transforming becomes an HTML page built from the
                // exception message, a newline, the stack trace and the inner exception's text.
                // String concatenation turns a null inner exception into nothing.
                return HtmlEmpty(e.Message + "\n" + e.StackTrace + e.InnerException);
            }
        }

        /// <summary>
        /// Builds an element holding one xsl:include for each listed product and registration
        /// stylesheet, with each href made of XsltFolderPath, a backslash and a file name.
        /// </summary>
        private static XDocument GenerateIncludesAcknowledgement(XDocument xml)
        {
            // "{$path}" is replaced in the raw text before parsing, so the folder path becomes
            // part of the XML source. An apostrophe, "&" or "<" in the path would change or break
            // the parse. For example, folder "xslt" gives href 'xslt\fra_trade.xsl'. The root
            // myinclude element is in no namespace; only its children are in the XSLT namespace.
            return XDocument.Parse(@"<myinclude xmlns:xsl='http://www.w3.org/1999/XSL/Transform'> 
                                  <xsl:include href='{$path}\fra_trade.xsl'/>
                                  <xsl:include href='{$path}\fxDigitalOption_amendment.xsl'/>
                                  <xsl:include href='{$path}\fxDigitalOption_correction.xsl'/>
                                  <xsl:include href='{$path}\fxDigitalOption_trade.xsl'/>
                                  <xsl:include href='{$path}\fxOption_amendment.xsl'/>
                                  <xsl:include href='{$path}\fxOption_correction.xsl'/>
                                  <xsl:include href='{$path}\fxOption_trade.xsl'/>
                                  <xsl:include href='{$path}\fxSingleLeg_amendment.xsl'/>
                                  <xsl:include href='{$path}\fxSingleLeg_correction.xsl'/>
                                  <xsl:include href='{$path}\fxSingleLeg_trade.xsl'/>
                                  <xsl:include href='{$path}\genericProduct_amendment.xsl'/>
                                  <xsl:include href='{$path}\genericProduct_correction.xsl'/>
                                  <xsl:include href='{$path}\genericProduct_trade.xsl'/>
                                  <xsl:include href='{$path}\bondBasketOption_amendment.xsl'/>
                                  <xsl:include href='{$path}\bondBasketOption_correction.xsl'/>
                                  <xsl:include href='{$path}\bondBasketOption_trade.xsl'/>
                                  <xsl:include href='{$path}\bondForward_amendment.xsl'/>
                                  <xsl:include href='{$path}\bondForward_correction.xsl'/>
                                  <xsl:include href='{$path}\bondForward_trade.xsl'/>
                                  <xsl:include href='{$path}\bondOption_amendment.xsl'/>
                                  <xsl:include href='{$path}\bondOption_correction.xsl'/>
                                  <xsl:include href='{$path}\bondOption_trade.xsl'/>
                                  <xsl:include href='{$path}\capFloor_amendment.xsl'/>
                                  <xsl:include href='{$path}\capFloor_correction.xsl'/>
                                  <xsl:include href='{$path}\capFloor_trade.xsl'/>
                                  <xsl:include href='{$path}\commodityForward_amendment.xsl'/>
                                  <xsl:include href='{$path}\commodityForward_correction.xsl'/>
                                  <xsl:include href='{$path}\commodityForward_trade.xsl'/>
                                  <xsl:include href='{$path}\commodityOption_amendment.xsl'/>
                                  <xsl:include href='{$path}\commodityOption_correction.xsl'/>
                                  <xsl:include href='{$path}\commodityOption_trade.xsl'/>
                                  <xsl:include href='{$path}\commoditySwap_amendment.xsl'/>
                                  <xsl:include href='{$path}\commoditySwap_correction.xsl'/>
                                  <xsl:include href='{$path}\commoditySwap_trade.xsl'/>

                                  <xsl:include href='{$path}\creditDefaultSwap_amendment.xsl'/>
                                  <xsl:include href='{$path}\creditDefaultSwap_correction.xsl'/>
                                  <xsl:include href='{$path}\creditDefaultSwap_trade.xsl'/>
                                  <xsl:include href='{$path}\equityForward_amendment.xsl'/>
                                  <xsl:include href='{$path}\equityForward_correction.xsl'/>
                                  <xsl:include href='{$path}\equityForward_trade.xsl'/>
                                  <xsl:include href='{$path}\equityOption_amendment.xsl'/>
                                  <xsl:include href='{$path}\equityOption_correction.xsl'/>
                                  <xsl:include href='{$path}\equityOption_trade.xsl'/>
                                  <xsl:include href='{$path}\executionStatusReportRegistration_correction.xsl'/>
                                  <xsl:include href='{$path}\executionStatusReportRegistration_registration.xsl'/>
                                  <xsl:include href='{$path}\fra_amendment.xsl'/>
                                  <xsl:include href='{$path}\fra_correction.xsl'/>
                                  <xsl:include href='{$path}\repo_amendment.xsl'/>
                                  <xsl:include href='{$path}\repo_correction.xsl'/>
                                  <xsl:include href='{$path}\repo_trade.xsl'/>
                                  <xsl:include href='{$path}\swap_correction.xsl'/>
                                  <xsl:include href='{$path}\swap_trade.xsl'/>
                                  <xsl:include href='{$path}\swaption_amendment.xsl'/>
                                  <xsl:include href='{$path}\swaption_correction.xsl'/>
                                  <xsl:include href='{$path}\swaption_trade.xsl'/>
                                  <xsl:include href='{$path}\swap_amendment.xsl'/>

                                  <xsl:include href='{$path}\letterOfAttorneyRegistration_registration.xsl'/>
                                  <xsl:include href='{$path}\letterOfAttorneyRegistration_termination.xsl'/>

                                  <xsl:include href='{$path}\masterAgreementRegistration_amendmentMasterAgreement.xsl'/>
                                  <xsl:include href='{$path}\masterAgreementRegistration_correctionMasterAgreement.xsl'/>
                                  <xsl:include href='{$path}\masterAgreementRegistration_registrationMasterAgreement.xsl'/>
                                  <xsl:include href='{$path}\masterAgreementRegistration_terminationMasterAgreement.xsl'/>

                                  <xsl:include href='{$path}\executionStatusReportRegistration_correction.xsl'/>
                                  <xsl:include href='{$path}\executionStatusReportRegistration_registration.xsl'/>

                                  <xsl:include href='{$path}\marginAmountReportRegistration_correction.xsl'/>
                                  <xsl:include href='{$path}\marginAmountReportRegistration_registration.xsl'/>

                                  <xsl:include href='{$path}\fairValueReportRegistration_correction.xsl'/>
                                  <xsl:include href='{$path}\fairValueReportRegistration_registration.xsl'/>
                            </myinclude> ".Replace("{$path}", XsltFolderPath));
        }

        /// <summary>
        /// Создает пустую страницу html
        /// </summary>
        /// <param name="Message">Сообщение</param>
        /// <returns>Страницу с сообщением</returns>
        private static string HtmlEmpty(string Message)
        {
            // Message is inserted verbatim, without HTML encoding, into both the title and the
            // heading, so any markup characters in it are read as HTML. The meta tag declares
            // UTF-8, but the actual bytes depend on how the caller writes the returned string.
            return @"
                        <html>
                         <head>
                          <meta http-equiv='Content-Type' content='text/html; charset=utf-8'>
                          <title>" + Message + @"</title>
                         </head>
                         <body>
                          <h3>" + Message + @"</h1>                         
                         </body>
                        </html>";
        }
    }

}
