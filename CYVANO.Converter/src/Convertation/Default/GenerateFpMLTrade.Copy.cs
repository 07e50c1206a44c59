/*
 * Turns one spreadsheet row of trade data into an FpML nonpublicExecutionReport document.
 * GenerateMessage builds the report envelope and calls GenerateTrade. GenerateTrade reads a fixed
 * block of header columns through GenerateTradeHeader and GetPartyTradeInformation, checking each
 * header cell's tag and throwing when one does not match. It hands the remaining columns, whose
 * headers are numeric ids, to GenerateProduct, which maps each id to a node of the product's XML
 * layout; BuildProduct and XPathInfoSelectChild then grow the product tree by recursion while
 * consuming that list. Party and client codes travel back up through out parameters, while
 * agreementDate, effectiveDate and productIdCounter are per-message state that GenerateMessage
 * resets at its start.
 */
using CYVANO.Converter.GenFormat;
using CYVANO.Converter.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CYVANO.Converter.Convertation.Default
{
    /// <summary>
    /// Row-to-FpML converter for trade tables. GenerateMessage resets the per-row fields and
    /// reassigns party1 and party2 before each row, so values from a previous row do not carry into
    /// the next one.
    /// </summary>
    internal class GenerateFpMLTrade : GenerateFpML
    {
        public GenerateFpMLTrade(string SenderCode, DateTime DateTimeConvertation)
            : base(SenderCode, DateTimeConvertation)
        {
        }

        /// <summary>
        /// Filled by GenerateTradeHeader only when messageAction is Amendment, and read afterwards
        /// by GenerateTrade for GenerateAmendment. Because they are fields rather than out
        /// parameters, GenerateTradeHeader must run before that call or the dates would still be
        /// empty.
        /// </summary>
        protected string agreementDate = string.Empty;
        protected string effectiveDate = string.Empty;

        /// <summary>
        /// Builds the whole report for one row. ItemId and TableName go into the header and the
        /// correlationId, and TableName also selects the product layout. Columns before
        /// StartColumnIndex form the fixed trade-header block; columns from StartColumnIndex onward
        /// are product columns.
        /// </summary>
        protected override XDocument GenerateMessage(int ItemId, string TableName, int StartColumnIndex, string[] HeaderRow, string[] ValuesRow)
        {
            // Placeholders only; GenerateTrade overwrites every one of them through its out
            // parameters.
            string Party1Id = "";
            string Party1IdType = "";
            string Party2Id = "";
            string Party2IdType = "";
            string Party1ClientId = "";
            string Party1ClientCountry = "";
            string Party1ClientIdType = "";
            string Party2ClientId = "";
            string Party2ClientCountry = "";
            string Party2ClientIdType = "";

            // Reset the per-row state so that an earlier row's amendment dates or productId
            // numbering cannot leak into this message.
            agreementDate = string.Empty;
            effectiveDate = string.Empty;
            productIdCounter = 1;

            XDocument XDoc = new XDocument();
            // Root element: the xmlns attribute declares the default namespace, and the rtsrep
            // prefix declared here is the one that the rtsrep:... type values written by
            // CustomElements refer to.
            XElement nonpublicExecutionReportElement = new XElement(Namespaces.fpml + "nonpublicExecutionReport",                  
                                new XAttribute("xmlns", @"http://www.fpml.org/FpML-5/recordkeeping"),
                                new XAttribute(XNamespace.Xmlns + "rtsrep", @"http://www.fpml.ru/repository"),
                                new XAttribute(XNamespace.Xmlns + "fpmlext", @"http://www.fpml.org/FpML-5/ext"),
                                new XAttribute(XNamespace.Xmlns + "xsi", @"http://www.w3.org/2001/XMLSchema-instance"),
                                new XAttribute("fpmlVersion", @"5-7")
                                );

            XElement headerElement = GenerateMessageHeader(ItemId, TableName);
            XElement isCorrectionElement = new XElement(Namespaces.fpml + "isCorrection", "false");
            // isCorrection is true only for a TradeCorr action; every other action, Amendment
            // included, leaves it false.
            if (messageAction == MessageAction.TradeCorr)
            {
                isCorrectionElement.SetValue("true");
            }
            // The correlationId is the table name, the conversion time and the row id joined by
            // hyphens, so table REPO with ItemId 7 gives REPO-yyyyMMdd-HH:mm:ss-7 with the time
            // filled in. The scheme attribute is written empty.
            XElement correlationIdElement = new XElement(Namespaces.fpml + "correlationId",
                                                                new XAttribute("correlationIdScheme", ""),
                                                                string.Format("{0}-{1:yyyyMMdd-HH:mm:ss}-{2}", TableName, dateTimeConvertation, ItemId));

            // Children are added in a fixed order: header, isCorrection, correlationId, trade,
            // tradeRepository, the two parties, and then any client parties.
            nonpublicExecutionReportElement.Add(headerElement);
            nonpublicExecutionReportElement.Add(isCorrectionElement);
            nonpublicExecutionReportElement.Add(correlationIdElement);
            // GenerateTrade must run before the party elements are built, because its out
            // parameters are what fill the party and client codes used below.
            nonpublicExecutionReportElement.Add(GenerateTrade(TableName, StartColumnIndex, HeaderRow, ValuesRow,
                out Party1Id, out Party1IdType, out Party2Id, out Party2IdType,
                out Party1ClientId, out Party1ClientIdType, out Party1ClientCountry,
                out Party2ClientId, out Party2ClientIdType, out Party2ClientCountry));

            // Both parties are kept in the members party1 and party2 as well as added to the
            // report; each is built from an id and an id type only, with the remaining arguments
            // empty.
            party1 = GetParty(Party1Id, Party1IdType, "", "", "");
            party2 = GenerateFpML.GetParty(Party2Id, Party2IdType, "", "", "");

            nonpublicExecutionReportElement.Add(tradeRepository);
            nonpublicExecutionReportElement.Add(party1);
            nonpublicExecutionReportElement.Add(party2);

            // Client parties are optional: the client id comes back empty when that side's client
            // code was blank, and in that case no element is added.
            if (Party1ClientId != "")
            {
                XElement party1Client = GenerateFpML.GetParty(Party1ClientId, Party1ClientIdType, "", Party1ClientCountry, "");
                nonpublicExecutionReportElement.Add(party1Client);
            }
            if (Party2ClientId != "")
            {
                XElement party2Client = GenerateFpML.GetParty(Party2ClientId, Party2ClientIdType, "", Party2ClientCountry, "");
                nonpublicExecutionReportElement.Add(party2Client);
            }

            XDoc.Add(nonpublicExecutionReportElement);
            return XDoc;
        }

        /// <summary>
        /// Assembles the trade element in the order tradeHeader, product, documentation. The
        /// documentation element is created first because GenerateTradeHeader adds the
        /// masterAgreement to it, yet it is appended last so that it follows the product. For
        /// Amendment, the finished trade is passed to GenerateAmendment together with the dates
        /// GenerateTradeHeader stored, and that result is returned in place of the bare trade.
        /// </summary>
        private XElement GenerateTrade(
            string TableName,
            int startColumnIndex,
            string[] HeaderRow, 
            string[] ValuesRow,
            out string Party1Id,
            out string Party1IdType,
            out string Party2Id,
            out string Party2IdType,
            out string Party1ClientId,
            out string Party1ClientIdType,
            out string Party1ClientCountry,
            out string Party2ClientId,
            out string Party2ClientIdType,
            out string Party2ClientCountry)
        {
            XElement documentationElement = new XElement(Namespaces.fpml + "documentation");

            XElement tradeElement = new XElement(Namespaces.fpml + "trade");
            tradeElement.Add(GenerateTradeHeader(TableName, HeaderRow, ValuesRow, documentationElement,
                out Party1Id, out Party1IdType, out Party2Id, out Party2IdType,
                out Party1ClientId, out Party1ClientIdType, out Party1ClientCountry,
                out Party2ClientId, out Party2ClientIdType, out Party2ClientCountry));
            // TableName doubles as the product name that is looked up in the format description.
            GenerateProduct(tradeElement, TableName, startColumnIndex, HeaderRow, ValuesRow);
            tradeElement.Add(documentationElement);

            if (messageAction == CYVANO.Converter.Helpers.MessageAction.Amendment)
            {
                return GenerateAmendment(tradeElement, agreementDate, effectiveDate);
            }
            return tradeElement;
        }

        /// <summary>
        /// Reads the fixed header block by position. Columns 0 to 12 must carry the tags #1, #1_1,
        /// #2, #2_1, #3, #3_1, #4, #5, #6, #7, #8, #9 and #10. Party 1 details follow in columns 13
        /// to 22 and party 2 details in columns 23 to 32. After that comes #23 at column 33, or,
        /// for Amendment, #21 at 33, #22 at 34 and #23 at 35. A tag mismatch throws with the table
        /// name, except for #22, which is optional. The method returns tradeHeader, adds
        /// masterAgreement to Documentation and passes party and client codes back out.
        /// </summary>
        private XElement GenerateTradeHeader(
            string TableName,
            string[] HeaderRow, 
            string[] ValuesRow,
            XElement Documentation,
            out string Party1Id,
            out string Party1IdType,
            out string Party2Id,
            out string Party2IdType,
            out string Party1ClientId,
            out string Party1ClientIdType,
            out string Party1ClientCountry,
            out string Party2ClientId,
            out string Party2ClientIdType,
            out string Party2ClientCountry)
        {
            string Party1IDMsgBrok = "";
            string Party2IDMsgBrok = "";
            string Party1MsgId = "";
            string Party2MsgId = "";
            string ExecutionDateTime = "";
            string MasterAgreementId = "";
            string MandatorilyClearable = "";
            string TradeSettlementType = "";
            string TradeSettlementMethod = "";

            // Each check compares the exact header text at a fixed index. A row shorter than the
            // block ends in IndexOutOfRangeException rather than the table-name message, and
            // Normalize puts each value into Unicode normalization form C.
            if (HeaderRow[0] == "#1")
            {
                Party1Id = ValuesRow[0].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            if (HeaderRow[1] == "#1_1")
            {
                Party1IdType = ValuesRow[1].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            if (HeaderRow[2] == "#2")
            {
                Party2Id = ValuesRow[2].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            if (HeaderRow[3] == "#2_1")
            {
                Party2IdType = ValuesRow[3].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            if (HeaderRow[4] == "#3")
            {
                Party1IDMsgBrok = ValuesRow[4].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            if (HeaderRow[5] == "#3_1")
            {
                Party2IDMsgBrok = ValuesRow[5].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            if (HeaderRow[6] == "#4")
            {
                Party1MsgId = ValuesRow[6].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            if (HeaderRow[7] == "#5")
            {
                Party2MsgId = ValuesRow[7].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            if (HeaderRow[8] == "#6")
            {
                ExecutionDateTime = ValuesRow[8].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            if (HeaderRow[9] == "#7")
            {
                MasterAgreementId = ValuesRow[9].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            if (HeaderRow[10] == "#8")
            {
                // Column #8 maps "1" to "true", any other non-empty text to "false", and leaves
                // empty text empty; for example, "0" and "yes" both become "false".
                string MandatorilyClearableSource = ValuesRow[10].Normalize();
                if (MandatorilyClearableSource != "")
                {
                    MandatorilyClearable = (MandatorilyClearableSource == "1" ? "true" : "false");
                }
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            if (HeaderRow[11] == "#9")
            {
                TradeSettlementType = ValuesRow[11].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            if (HeaderRow[12] == "#10")
            {
                TradeSettlementMethod = ValuesRow[12].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            
            // Party 1 details come from columns 13 to 22 and party 2 details from columns 23 to
            // 32.
            PartyTradeInformation Party1TradeInformation = GetPartyTradeInformation(TableName, HeaderRow, ValuesRow, "1");
            PartyTradeInformation Party2TradeInformation = GetPartyTradeInformation(TableName, HeaderRow, ValuesRow, "2");

            string affiliationAttr = "";
            if (messageAction == MessageAction.Amendment)
            {
                if (HeaderRow[33] == "#21")
                {
                    agreementDate = ValuesRow[33].Normalize();
                }
                else
                {
                    throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
                }

                // Unlike its neighbours, a mismatch here is not an error; effectiveDate simply
                // keeps the empty value it was reset to in GenerateMessage.
                if (HeaderRow[34] == "#22")
                {
                    effectiveDate = ValuesRow[34].Normalize();
                }

                if (HeaderRow[35] == "#23")
                {
                    // The affiliation value is upper-cased, so "y" and "Y" both reach
                    // PartyTradeInformationParty as "Y", and both parties share this one value.
                    affiliationAttr = ValuesRow[35].Normalize().ToUpper();
                }
                else
                {
                    throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
                }
            }
            else
            {
                if (HeaderRow[33] == "#23")
                {
                    affiliationAttr = ValuesRow[33].Normalize().ToUpper();
                }
                else
                {
                    throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
                }
            }



            // Empty values from columns #3, #4 and #5 fall back to NONREF before the identifiers
            // are built; the #3_1 value is used exactly as read.
            if (Party1IDMsgBrok == "")
            {
                Party1IDMsgBrok = "NONREF";
            }
            if (Party1MsgId == "")
            {
                Party1MsgId = "NONREF";
            }
            if (Party2MsgId == "")
            {
                Party2MsgId = "NONREF";
            }

            // masterAgreementId goes into the documentation element passed in by GenerateTrade,
            // even when it is empty.
            Documentation.Add(new XElement(Namespaces.fpml + "masterAgreement",
                new XElement(Namespaces.fpml + "masterAgreementId", MasterAgreementId)));

            XElement tradeHeaderElement = new XElement(Namespaces.fpml + "tradeHeader");
            // The first two identifiers use the fixed code SPB01 with the #3 and #3_1 values,
            // tagged REP and UTI respectively.
            tradeHeaderElement.Add(PartyTradeIdentifier("SPB01", Party1IDMsgBrok, "REP"));
            tradeHeaderElement.Add(PartyTradeIdentifier("SPB01", Party2IDMsgBrok, "UTI"));
            // The party identifiers take UTI as their third argument only when the master
            // agreement id is exactly NONREF, and REP otherwise, so an empty agreement id takes
            // the REP branch.
            if (MasterAgreementId == "NONREF")
            {
                tradeHeaderElement.Add(PartyTradeIdentifier(Party1Id, Party1MsgId, "UTI"));
                tradeHeaderElement.Add(PartyTradeIdentifier(Party2Id, Party2MsgId, "UTI"));
            }
            else
            {
                tradeHeaderElement.Add(PartyTradeIdentifier(Party1Id, Party1MsgId, "REP"));
                tradeHeaderElement.Add(PartyTradeIdentifier(Party2Id, Party2MsgId, "REP"));
            }

            tradeHeaderElement.Add(PartyTradeInformationTradeRepository(ExecutionDateTime, MandatorilyClearable, TradeSettlementType, TradeSettlementMethod));
            // Each party's information element gets the other party's id as its last argument, so
            // party 1 is paired with party 2 and vice versa.
            tradeHeaderElement.Add(PartyTradeInformationParty(Party1Id, Party1TradeInformation, affiliationAttr, Party2Id));
            tradeHeaderElement.Add(PartyTradeInformationParty(Party2Id, Party2TradeInformation, affiliationAttr, Party1Id));

            // The client out parameters are cleared first and filled only when that party's #17
            // client code is non-empty; the id, country and id type then come from that party's
            // #17, #19 and #20 columns.
            Party1ClientId = "";
            Party1ClientCountry = "";
            Party1ClientIdType = "";
            if (Party1TradeInformation.clientCode != "")
            {
                Party1ClientId = Party1TradeInformation.clientCode;
                Party1ClientCountry = Party1TradeInformation.clientCountryCode;
                Party1ClientIdType = Party1TradeInformation.clientCodeType;
            }
            Party2ClientId = "";
            Party2ClientCountry = "";
            Party2ClientIdType = "";
            if (Party2TradeInformation.clientCode != "")
            {
                Party2ClientId = Party2TradeInformation.clientCode;
                Party2ClientCountry = Party2TradeInformation.clientCountryCode;
                Party2ClientIdType = Party2TradeInformation.clientCodeType;
            }

            return tradeHeaderElement;
        }

        /// <summary>
        /// Reads ten consecutive columns for one party, tagged #11_N to #20_N, where N is PartyNum.
        /// Party "2" starts at column 23 and any other PartyNum starts at 13, so party 2's client
        /// code (#17_2) must sit at 23 + 6 = 29. Any tag mismatch throws with the table name, and
        /// values are stored unchanged apart from Normalize.
        /// </summary>
        private PartyTradeInformation GetPartyTradeInformation(string TableName, string[] HeaderRow, string[] ValuesRow, string PartyNum)
        {
            PartyTradeInformation partyInfo = new PartyTradeInformation();
            int maxTradeInfoColumns = 13;
            if (PartyNum == "2")
            {
                maxTradeInfoColumns = 23;
            }

            int num = maxTradeInfoColumns;

            if (HeaderRow[num] == "#11_" + PartyNum)
            {
                partyInfo.clearedDate = ValuesRow[num].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            num = num + 1;
            if (HeaderRow[num] == "#12_" + PartyNum)
            {
                partyInfo.timestampInClearingPool = ValuesRow[num].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            num = num + 1;
            if (HeaderRow[num] == "#13_" + PartyNum)
            {
                partyInfo.timestampInPortfolio = ValuesRow[num].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            num = num + 1;
            if (HeaderRow[num] == "#14_" + PartyNum)
            {
                partyInfo.timestampOutPortfolio = ValuesRow[num].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            num = num + 1;
            if (HeaderRow[num] == "#15_" + PartyNum)
            {
                partyInfo.collateralizationType = ValuesRow[num].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            num = num + 1;
            if (HeaderRow[num] == "#16_" + PartyNum)
            {
                partyInfo.collateralPortfolio = ValuesRow[num].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            num = num + 1;
            if (HeaderRow[num] == "#17_" + PartyNum)
            {
                partyInfo.clientCode = ValuesRow[num].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            num = num + 1;
            if (HeaderRow[num] == "#18_" + PartyNum)
            {
                partyInfo.clientType = ValuesRow[num].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            num = num + 1;
            if (HeaderRow[num] == "#19_" + PartyNum)
            {
                partyInfo.clientCountryCode = ValuesRow[num].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }
            num = num + 1;
            if (HeaderRow[num] == "#20_" + PartyNum)
            {
                partyInfo.clientCodeType = ValuesRow[num].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            return partyInfo;
        }


        /// <summary>
        /// Turns the product columns into a flat list of layout entries and then into XML under
        /// Trade. Each column from startColumnIndex onward must have a header that parses as an
        /// integer id, and that id selects an entry in the product's layout. The entry's ancestors
        /// are added ahead of it with an empty value, each ancestor only once by path, so later
        /// columns reuse parents that are already listed. Leaf entries are not deduplicated, and an
        /// unknown ProductName throws.
        /// </summary>
        private void GenerateProduct(System.Xml.Linq.XElement Trade, string ProductName, int startColumnIndex, string[] HeaderRow, string[] ValuesRow)
        {
            XmlDescription xmlProduct;
            if (RepositoryFormatDescription.ProductToFormat.TryGetValue(ProductName, out xmlProduct))
            {
                List<XPathAndValue> xpathList = new List<XPathAndValue>();
                for (int i = startColumnIndex; i < HeaderRow.Length; i++)
                {
                    string header = HeaderRow[i];
                    string value = ValuesRow[i];
                    int id = 0;
                    // A non-numeric header, such as a trade-header tag like "#7" falling inside
                    // the product range, throws with the header text and the column index.
                    if (!int.TryParse(header, out id))
                    {
                        throw
                            new Exception(string.Format("Ошибка конвертации! Заголовок содержит не корректное наименование '{0}' столбца номер '{1}'.", header, i));
                    }

                    XPathInformationItem xpathInfo = xmlProduct.GetInformation(id);

                    // List order decides which entry becomes the root at xpathList[0] and also the
                    // order of siblings in the output, since XPathInfoSelectChild keeps list
                    // order.
                    foreach (XPathInformationItem xpInfoParent in xmlProduct.GetParents(xpathInfo))
                    {
                        if (!xpathList.Exists(xh => xh.info.xpathXml == xpInfoParent.xpathXml))
                        {
                            xpathList.Add(new XPathAndValue() { info = xpInfoParent, value = string.Empty });
                        }
                    }

                    xpathList.Add(new XPathAndValue() { info = xpathInfo, value = value });
                }

                // Building starts from the first entry. With no product columns the list is empty
                // and this index throws ArgumentOutOfRangeException, and entries that are not
                // descendants of the first one are not written.
                BuildProduct(xpathList, Trade, xpathList[0]);
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Указанный наименование {0} не является допустимым продуктом для конвертации!", ProductName));
            }
        }
        /// <summary>
        /// Counts productId leaves of the current message (reset for every row). The first three get
        /// DerivativeCode, ConnectedCode and UnderlyingAsset, and later ones get no scheme.
        /// </summary>
        int productIdCounter = 1;
        /// <summary>
        /// Recursively writes one layout entry and its descendants. The new element is attached to
        /// its parent first, then its direct children are pulled out of xpathList. An entry with no
        /// children is a leaf and receives ChildInfo.value; otherwise each child is built beneath
        /// it in list order. Because XPathInfoSelectChild removes what it returns, the shared list
        /// shrinks as the tree grows, and an entry taken as a child is not taken again.
        /// </summary>
        private void BuildProduct(List<XPathAndValue> xpathList, XElement ParentXElement, XPathAndValue ChildInfo)
        {
            XElement currentElement = new XElement(XNamespace.Get(ChildInfo.info.elementNs) + ChildInfo.info.elementName);
            ParentXElement.Add(currentElement);

            CustomElements(currentElement, ChildInfo.info.elementName, ChildInfo.info.elementPrefix);

            List<XPathAndValue> xpathInfoChildList = XPathInfoSelectChild(xpathList, ChildInfo);
            if (xpathInfoChildList.Count == 0)
            {
                // An instrumentId leaf also stamps an id on its parent from the value with spaces
                // removed, so "AB 12" gives id "AB12". A second instrumentId under the same parent
                // would throw, because XElement rejects a duplicate attribute.
                if (currentElement.Name.LocalName == "instrumentId")
                {
                    currentElement.Add(new XAttribute("instrumentIdScheme", ""));
                    currentElement.Parent.Add(new XAttribute("id", ChildInfo.value.Replace(" ", "")));
                }

                // Date leaves are rewritten as yyyy-MM-dd when DateTime.TryParse accepts the text
                // under the current culture; anything it rejects, including empty text, is written
                // unchanged.
                if (ChildInfo.info.elementType == "date")
                {
                    DateTime d;
                    if (DateTime.TryParse(ChildInfo.value, out d))
                    {
                        currentElement.Value = d.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        currentElement.Value = ChildInfo.value;
                    }
                }
                else if (currentElement.Name.LocalName == "productId")
                {
                    // The counter runs across the whole message in build order, not per parent, so
                    // the scheme depends on how many productId leaves were written before this one
                    // anywhere in the product.
                    if (productIdCounter == 1)
                    {
                        currentElement.Add(new XAttribute("productIdScheme", "DerivativeCode"));
                    }
                    else if (productIdCounter == 2)
                    {
                        currentElement.Add(new XAttribute("productIdScheme", "ConnectedCode"));
                    }
                    else if (productIdCounter == 3)
                    {
                        currentElement.Add(new XAttribute("productIdScheme", "UnderlyingAsset"));
                    }

                    productIdCounter++;
                    currentElement.Value = ChildInfo.value;
                }
                else if (currentElement.Name.LocalName.EndsWith("Reference"))
                {
                    // Reference leaves carry their value only as an href with spaces stripped and
                    // get no text content.
                    currentElement.Add(new XAttribute("href", ChildInfo.value.Replace(" ", "")));
                }
                else
                {
                    currentElement.Value = ChildInfo.value;
                }
            }
            else
            {
                foreach (XPathAndValue childXpathAndValue in xpathInfoChildList)
                {
                    BuildProduct(xpathList, currentElement, childXpathAndValue);
                }
            }
        }

        /// <summary>
        /// Adds an xsi:type to three kinds of element: every repo element, and spotLeg or
        /// forwardLeg only when their layout prefix is fpmlext. All other elements are left
        /// untouched.
        /// </summary>
        private void CustomElements(XElement Element, string ElementName, string Prefix)
        {
            if (ElementName == "repo")
            {
                Element.Add(new XAttribute(Namespaces.xsi + "type", "rtsrep:Repo"));
            }
            else if (ElementName == "spotLeg" && Prefix == "fpmlext")
            {
                Element.Add(new XAttribute(Namespaces.xsi + "type", "rtsrep:RepoTransactionLeg"));
            }
            else if (ElementName == "forwardLeg" && Prefix == "fpmlext")
            {
                Element.Add(new XAttribute(Namespaces.xsi + "type", "rtsrep:ForwardRepoTransactionLeg"));
            }
        }

        /// <summary>
        /// Returns the direct children of ParentInfo and removes them from xpathList. A child's
        /// path must start with the parent's path plus a slash, so a path that merely shares the
        /// same leading text is not taken. Its xmlPathLen must also be exactly one more than the
        /// parent's, so a parent at length 3 takes only entries at length 4, and deeper entries
        /// wait for the recursive call.
        /// </summary>
        private List<XPathAndValue> XPathInfoSelectChild(List<XPathAndValue> xpathList, XPathAndValue ParentInfo)
        {
            List<XPathAndValue> cl = xpathList.Where(xp => xp.info.xpathXml.StartsWith(ParentInfo.info.xpathXml + "/") &
                        xp.info.xmlPathLen == ParentInfo.info.xmlPathLen + 1).ToList();

            // The query was materialised with ToList before this loop, so removing entries here
            // does not disturb the enumeration.
            foreach (XPathAndValue ci in cl)
            {
                xpathList.Remove(ci);
            }

            return cl;
        }
    }
}
