/*
 * Converts one table row, a header row of column codes plus a values row, into an FpML
 * nonpublicExecutionReport XML document. GenerateMessage builds the envelope and calls
 * GenerateTrade. GenerateTrade first reads the fixed-position header columns through
 * GenerateTradeHeader and GetPartyTradeInformation. It then maps the remaining numbered columns
 * onto a product layout chosen by table name and builds that subtree recursively with
 * BuildProduct. Party ids found in the header go back to GenerateMessage through out parameters
 * and become party elements after the trade. The fields agreementDate, effectiveDate and
 * productIdCounter carry per-row state between these steps and are reset at the start of every
 * GenerateMessage call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using CYVANO.Converter.Convertation.Product;
using CYVANO.Converter.GenFormat;
using CYVANO.Converter.Helpers;

namespace CYVANO.Converter.Convertation.Default
{
    /// <summary>
    /// Turns rows of a trade table into nonpublicExecutionReport documents. Per-row state lives in
    /// instance fields rather than being passed along, so each GenerateMessage call overwrites
    /// whatever the previous row left there.
    /// </summary>
    class GenerateFpMLTrade : GenerateFpML
    {
        /// <summary>
        /// Filled from column 33 (#21) only for Amendment messages and then passed to
        /// GenerateAmendment; for other actions it stays empty.
        /// </summary>
        protected string agreementDate = string.Empty;
        /// <summary>
        /// Filled from column 34 (#22) only for Amendment messages, and only when that header
        /// matches. Unlike #21, a different header there leaves it empty instead of throwing.
        /// </summary>
        protected string effectiveDate = string.Empty;

        /// <summary>
        /// Counts the productId elements built for the current message (reset for every row). The
        /// first gets scheme DerivativeCode, the second ConnectedCode and the third
        /// UnderlyingAsset; later ones get no scheme attribute.
        /// </summary>
        private int productIdCounter = 1;

        /// <summary>
        /// Adds no state of its own; all construction is done by the base class.
        /// </summary>
        public GenerateFpMLTrade(string SenderCode, DateTime DateTimeConvertation) : base(SenderCode, DateTimeConvertation)
        {
        }

        /// <summary>
        /// Общий метод для конвертации записи таблицы в xml сообщение
        /// </summary>
        /// <param name="ItemId">Уникальный идентификатор записи в таблице</param>
        protected override XDocument GenerateMessage(int ItemId, string TableName, int StartColumnIndex, string[] HeaderRow, string[] ValuesRow)
        {
            // Targets for GenerateTrade's out parameters; GenerateTrade overwrites every one of
            // them.
            string party1Id = "";
            string party1IdType = "";
            string party2Id = "";
            string party2IdType = "";

            string party1ClientId = "";
            string party1ClientCountry = "";
            string party1ClientIdType = "";

            string party2ClientId = "";
            string party2ClientCountry = "";
            string party2ClientIdType = "";

            // Reset for every row. Without this, values from the previous row would leak into this
            // message, for example a stale agreementDate in an amendment, or a productIdCounter
            // already past 3 so that no productIdScheme is written.
            agreementDate = string.Empty;
            effectiveDate = string.Empty;
            productIdCounter = 1;

            XDocument document = new XDocument();

            // Root element; it declares the rtsrep, fpmlext and xsi prefixes that the xsi:type
            // attributes from CustomElements refer to.
            XElement nonpublicExecutionReport = new XElement(
                Namespaces.fpml + "nonpublicExecutionReport",
                new XAttribute("xmlns", "http://www.fpml.org/FpML-5/recordkeeping"),
                new XAttribute(XNamespace.Xmlns + "rtsrep", "http://www.fpml.ru/repository"),
                new XAttribute(XNamespace.Xmlns + "fpmlext", "http://www.fpml.org/FpML-5/ext"),
                new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                new XAttribute("fpmlVersion", "5-7"));

            XElement messageHeader = GenerateMessageHeader(ItemId, TableName);
            XElement isCorrection = new XElement(Namespaces.fpml + "isCorrection", "false");
            // Only a TradeCorr action marks the message as a correction; Amendment and every other
            // action leave it false.
            if (messageAction == MessageAction.TradeCorr)
            {
                isCorrection.SetValue("true");
            }

            // Built from the table name, the conversion timestamp and ItemId, joined by hyphens,
            // for example "Table-<yyyyMMdd-HH:mm:ss>-5".
            XElement correlationId = new XElement(Namespaces.fpml + "correlationId", new XAttribute("correlationIdScheme", ""), string.Format("{0}-{1:yyyyMMdd-HH:mm:ss}-{2}", TableName, dateTimeConvertation, ItemId));

            // Report children come in this order: header, isCorrection, correlationId, trade, then
            // the repository element and the party elements.
            nonpublicExecutionReport.Add(messageHeader);
            nonpublicExecutionReport.Add(isCorrection);
            nonpublicExecutionReport.Add(correlationId);
            // GenerateTrade must run before the party elements are built, because the party ids
            // and client data exist only in its out parameters.
            nonpublicExecutionReport.Add(GenerateTrade(TableName, StartColumnIndex, HeaderRow, ValuesRow, out party1Id, out party1IdType, out party2Id, out party2IdType, out party1ClientId, out party1ClientIdType, out party1ClientCountry, out party2ClientId, out party2ClientIdType, out party2ClientCountry));

            // Assigns the inherited party1 and party2 fields, so after this call they hold this
            // row's parties.
            party1 = GetParty(party1Id, party1IdType, "", "", "");
            party2 = GetParty(party2Id, party2IdType, "", "", "");
            nonpublicExecutionReport.Add(tradeRepository);
            nonpublicExecutionReport.Add(party1);
            nonpublicExecutionReport.Add(party2);

            // A client party is added only when that party's #17 column (client code) is
            // non-empty; its country comes from #19 and its id type from #20.
            if (party1ClientId != "")
            {
                XElement party1Client = GetParty(party1ClientId, party1ClientIdType, "", party1ClientCountry, "");
                nonpublicExecutionReport.Add(party1Client);
            }

            if (party2ClientId != "")
            {
                XElement party2Client = GetParty(party2ClientId, party2ClientIdType, "", party2ClientCountry, "");
                nonpublicExecutionReport.Add(party2Client);
            }

            document.Add(nonpublicExecutionReport);

            return document;
        }

        /// <summary>
        /// This class supports only the table-row overload; this overload always throws
        /// NotSupportedException.
        /// </summary>
        protected override XDocument GenerateMessage(int ItemId, string TableName, ITrade tradeInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Генерация тега trade сообщения nonpublicExecutionReport
        /// </summary>
        private XElement GenerateTrade(string TableName, int startColumnIndex, string[] HeaderRow, string[] ValuesRow, out string Party1Id, out string Party1IdType, out string Party2Id, out string Party2IdType, out string Party1ClientId, out string Party1ClientIdType, out string Party1ClientCountry, out string Party2ClientId, out string Party2ClientIdType, out string Party2ClientCountry)
        {
            // Created here but filled by GenerateTradeHeader with masterAgreement, and appended
            // only after the product. The trade's children are therefore tradeHeader, product,
            // documentation, in that order.
            XElement documentation = new XElement(Namespaces.fpml + "documentation");
            XElement trade = new XElement(Namespaces.fpml + "trade");

            trade.Add(GenerateTradeHeader(TableName, HeaderRow, ValuesRow, documentation, out Party1Id, out Party1IdType, out Party2Id, out Party2IdType, out Party1ClientId, out Party1ClientIdType, out Party1ClientCountry, out Party2ClientId, out Party2ClientIdType, out Party2ClientCountry));
            // The table name is passed as ProductName, so it is the table name that selects the
            // product layout.
            GenerateProduct(trade, TableName, startColumnIndex, HeaderRow, ValuesRow);
            trade.Add(documentation);

            // Amendment wraps the finished trade using agreementDate and effectiveDate, which
            // GenerateTradeHeader read above. This is why the header must be built before this
            // check.
            if (messageAction == MessageAction.Amendment)
            {
                return GenerateFpML.GenerateAmendment(trade, agreementDate, effectiveDate);
            }

            return trade;
        }

        /// <summary>
        /// Генерация тега tradeHeader сообщения nonpublicExecutionReport
        /// </summary>
        private XElement GenerateTradeHeader(string TableName, string[] HeaderRow, string[] ValuesRow, XElement Documentation, out string Party1Id, out string Party1IdType, out string Party2Id, out string Party2IdType, out string Party1ClientId, out string Party1ClientIdType, out string Party1ClientCountry, out string Party2ClientId, out string Party2ClientIdType, out string Party2ClientCountry)
        {
            string party1TradeId = string.Empty;
            string party2TradeId = string.Empty;
            string party1 = "";
            string party1IdType = "";
            string party2 = "";
            string party2IdType = "";
            string transactionId = "";
            string executionDateTime = "";
            string mandatorilyClearable = "";
            string repositoryTradeId = "";
            string agreementId = "";
            string affiliationAttr = "";

            string settlementType = string.Empty,
                settlementMethod = string.Empty;

            // Columns 0 to 12 are positional. Each header cell must equal its expected code (#1,
            // #1_1, #2, #2_1, #3, #3_1, then #4 to #10), or the whole row fails with a header
            // error naming the table. Values are Unicode-normalized (form C) before use.
            if (HeaderRow[0] == "#1") party1 = ValuesRow[0].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.",TableName));
            if (HeaderRow[1] == "#1_1") party1IdType = ValuesRow[1].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[2] == "#2") party2 = ValuesRow[2].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[3] == "#2_1") party2IdType = ValuesRow[3].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[4] == "#3") repositoryTradeId = ValuesRow[4].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[5] == "#3_1") transactionId = ValuesRow[5].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[6] == "#4") party1TradeId = ValuesRow[6].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[7] == "#5") party2TradeId = ValuesRow[7].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[8] == "#6") executionDateTime = ValuesRow[8].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[9] == "#7") agreementId = ValuesRow[9].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            // Column #8: an empty cell stays empty, "1" gives "true", and any other text, such as
            // "0", gives "false".
            if (HeaderRow[10] == "#8") { if (ValuesRow[10].Normalize() != "") mandatorilyClearable = (ValuesRow[10].Normalize() == "1") ? "true" : "false"; } else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[11] == "#9") settlementType = ValuesRow[11].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[12] == "#10") settlementMethod = ValuesRow[12].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));

            // Party 1 reads columns 13 to 22 and party 2 reads columns 23 to 32, which is why the
            // amendment and affiliation columns start at 33.
            PartyTradeInformation party1TradeInformation = GetPartyTradeInformation(TableName, HeaderRow, ValuesRow, "1");
            PartyTradeInformation party2TradeInformation = GetPartyTradeInformation(TableName, HeaderRow, ValuesRow, "2");
            
            // The layout after column 32 depends on the action. Amendments carry #21 at 33, #22 at
            // 34 and #23 at 35; every other action carries #23 directly at 33.
            if (messageAction == MessageAction.Amendment)
            {
                if (HeaderRow[33] == "#21") agreementDate = ValuesRow[33].Normalize();
                else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
                if (HeaderRow[34] == "#22") effectiveDate = ValuesRow[34].Normalize();

                // The affiliation value is upper-cased, for example "abc" becomes "ABC", before
                // PartyTradeInformationParty receives it.
                if (HeaderRow[35] == "#23") affiliationAttr = ValuesRow[35].Normalize().ToUpper();
                else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }
            else
            {
                if (HeaderRow[33] == "#23") affiliationAttr = ValuesRow[33].Normalize().ToUpper();
                else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            // Если значение RepositoryTradeId пустое (новое поручение на сделку), значит генерируем флаг 'NONREF'
            if(repositoryTradeId == "") repositoryTradeId = "NONREF";
            // Empty party trade ids get the same NONREF placeholder as the repository id.
            if (party1TradeId == "") party1TradeId = "NONREF";
            if (party2TradeId == "") party2TradeId = "NONREF";

            // The agreement id is written into the shared documentation element, not into the
            // trade header.
            Documentation.Add(new XElement(Namespaces.fpml + "masterAgreement",
                new XElement(Namespaces.fpml + "masterAgreementId", agreementId)
                ));

            XElement tradeHeader = new XElement(Namespaces.fpml + "tradeHeader");
            // The repository and transaction identifiers are always issued under the fixed code
            // SPB01, tagged REP and UTI respectively.
            tradeHeader.Add(PartyTradeIdentifier("SPB01", repositoryTradeId, "REP"));
            tradeHeader.Add(PartyTradeIdentifier("SPB01", transactionId, "UTI"));
            // Party identifiers are tagged UTI only when the #7 agreement column holds exactly
            // NONREF, and REP otherwise. agreementId itself is never replaced by NONREF, so that
            // value must come from the table.
            if (agreementId == "NONREF")
            {
                tradeHeader.Add(PartyTradeIdentifier(party1, party1TradeId, "UTI"));
                tradeHeader.Add(PartyTradeIdentifier(party2, party2TradeId, "UTI"));
            }
            else
            {
                tradeHeader.Add(PartyTradeIdentifier(party1, party1TradeId, "REP"));
                tradeHeader.Add(PartyTradeIdentifier(party2, party2TradeId, "REP"));
            }
            tradeHeader.Add(PartyTradeInformationTradeRepository(executionDateTime, mandatorilyClearable, settlementType, settlementMethod));
            // Each party's block receives the other party as its last argument, so party 1 is
            // paired with party 2 and the reverse; both blocks share the same affiliation value.
            tradeHeader.Add(PartyTradeInformationParty(party1, party1TradeInformation, affiliationAttr, party2));
            tradeHeader.Add(PartyTradeInformationParty(party2, party2TradeInformation, affiliationAttr, party1));

            // Party ids are always set on the out parameters; the client fields stay empty unless
            // that party's client code is non-empty.
            Party1Id = party1;
            Party1IdType = party1IdType;
            Party2Id = party2;
            Party2IdType = party2IdType;
            Party1ClientId = "";
            Party1ClientCountry = "";
            Party1ClientIdType = "";

            if (party1TradeInformation.clientCode != "")
            {
                Party1ClientId = party1TradeInformation.clientCode;
                Party1ClientCountry = party1TradeInformation.clientCountryCode;
                Party1ClientIdType = party1TradeInformation.clientCodeType;
            }

            Party2ClientId = "";
            Party2ClientCountry = "";
            Party2ClientIdType = "";

            if (party2TradeInformation.clientCode != "")
            {
                Party2ClientId = party2TradeInformation.clientCode;
                Party2ClientCountry = party2TradeInformation.clientCountryCode;
                Party2ClientIdType = party2TradeInformation.clientCodeType;
            }

            return tradeHeader;
        }

        /// <summary>
        /// Получение информации о торговле для контрагента
        /// </summary>
        /// <param name="HeaderRow">Заголовок сообщения</param>
        /// <param name="ValuesRow">Тело сообщения</param>
        /// <param name="PartyNum">Номер контрагента заголовок которого надо проверить</param>
        /// <returns>Информация о торговле</returns>
        private PartyTradeInformation GetPartyTradeInformation(string TableName, string[] HeaderRow, string[] ValuesRow, string PartyNum)
        {
            // Reads ten consecutive columns for one party, checking each header against #11_N to
            // #20_N, where N is PartyNum.
            PartyTradeInformation result = new PartyTradeInformation();

            // Party 1 starts at column 13 and party 2 at 23; any PartyNum other than "2" starts at
            // 13. The pre-increments then walk ten columns, so party 2 covers 23 (#11_2) through
            // 32 (#20_2).
            int i = 13;
            if (PartyNum == "2") i = 23;

            if (HeaderRow[i] == "#11_" + PartyNum) result.clearedDate = ValuesRow[i].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[++i] == "#12_" + PartyNum) result.timestampInClearingPool = ValuesRow[i].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[++i] == "#13_" + PartyNum) result.timestampInPortfolio = ValuesRow[i].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[++i] == "#14_" + PartyNum) result.timestampOutPortfolio = ValuesRow[i].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[++i] == "#15_" + PartyNum) result.collateralizationType = ValuesRow[i].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[++i] == "#16_" + PartyNum) result.collateralPortfolio = ValuesRow[i].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[++i] == "#17_" + PartyNum) result.clientCode = ValuesRow[i].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[++i] == "#18_" + PartyNum) result.clientType = ValuesRow[i].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[++i] == "#19_" + PartyNum) result.clientCountryCode = ValuesRow[i].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            if (HeaderRow[++i] == "#20_" + PartyNum) result.clientCodeType = ValuesRow[i].Normalize(); else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));

            return result;
        }

        /// <summary>
        /// Генерация тега product в сообщении nonpublicExecutionReport
        /// </summary>
        /// <param name="Trade">Родительский блок trade</param>
        /// <param name="ProductName">Имя продукта</param>
        /// <param name="startColumnIndex">Индекс первого столбца из которого начинается конвертация тела таблицы</param>
        /// <param name="HeaderRow">Заголовок таблицы</param>
        /// <param name="ValuesRow">Тело таблицы</param>
        private void GenerateProduct(XElement Trade, string ProductName, int startColumnIndex, string[] HeaderRow, string[] ValuesRow)
        {
            // The table name must be a key of the format map; an unknown name aborts the row.
            XmlDescription xmlFormat;
            if (!RepositoryFormatDescription.ProductToFormat.TryGetValue(ProductName, out xmlFormat))
            {
                throw new Exception(string.Format("Ошибка конвертации! Указанный наименование {0} не является допустимым продуктом для конвертации!", ProductName));
            }

            // Collects layout entries in column order, inserting each ancestor once, just before
            // the first column that needs it, so the flat list can later be rebuilt as a tree.
            List<XPathAndValue> xmlPaths = new List<XPathAndValue>();
            

            // Every column from startColumnIndex to the end must have a numeric header, which is
            // the line number of an entry in the product layout; a header such as "#1" here
            // throws. ValuesRow must be at least as long as HeaderRow.
            for (int i = startColumnIndex; i < HeaderRow.Length; i++)
            {
                var headerValue = HeaderRow[i];
                var value = ValuesRow[i];
                int xmlLine = 0;

                if (!int.TryParse(headerValue, out xmlLine))
                    throw new Exception(string.Format("Ошибка конвертации! Заголовок содержит не корректное наименование '{0}' столбца номер '{1}'.", headerValue, i));

                var xmlInformation = xmlFormat.GetInformation(xmlLine);
                // Ancestors are added with an empty value and deduplicated by xpathXml. The
                // column's own entry is always appended, even when another column already produced
                // the same path.
                var parent_infos = xmlFormat.GetParents(xmlInformation);

                foreach (var info in parent_infos)
                {
                    if (!xmlPaths.Exists(xp => xp.info.xpathXml == info.xpathXml))
                        xmlPaths.Add(new XPathAndValue { info = info, value = string.Empty });
                }

                xmlPaths.Add(new XPathAndValue { info = xmlInformation, value = value });
            }

            // Building starts from the first collected entry, used as the top of the product
            // subtree. With no product columns the list is empty and this index throws.
            BuildProduct(xmlPaths, Trade, xmlPaths[0]);
        }

        /// <summary>
        /// Формирование блока продукта по формату из Repository
        /// </summary>
        private void BuildProduct(List<XPathAndValue> xpathList, XElement ParentXElement, XPathAndValue ChildInfo)
        {
            // The element is attached to its parent before its children are built. This lets
            // children append to it, and lets a leaf instrumentId set an id on its Parent.
            XElement childElement = new XElement((XNamespace)ChildInfo.info.elementNs + ChildInfo.info.elementName);

            ParentXElement.Add(childElement);

            CustomElements(childElement, ChildInfo.info.elementName, ChildInfo.info.elementPrefix);

            // Direct children are taken out of the shared list as they are selected, so each entry
            // is built at most once in the whole recursion. An entry that has children ignores its
            // own value; only leaves carry values.
            List<XPathAndValue> child_infos = XPathInfoSelectChild(xpathList, ChildInfo);
            if (child_infos.Count > 0)
            {
                foreach (XPathAndValue info in child_infos)
                {
                    BuildProduct(xpathList, childElement, info);
                }
            }
            else
            {
                // A leaf instrumentId gets an empty instrumentIdScheme, and its parent gets an id
                // equal to the value with spaces removed, for example "AB 12" gives "AB12". The
                // instrumentId text is still set by the branches below.
                if (childElement.Name.LocalName == "instrumentId")      // instrumentId является индентификатором, нужно добавить атрибут instrumentIdScheme
                {
                    childElement.Add(new XAttribute("instrumentIdScheme", ""));
                    childElement.Parent.Add(new XAttribute("id", ChildInfo.value.Replace(" ", "")));
                }

                // Date-typed leaves are rewritten as yyyy-MM-dd when DateTime.TryParse accepts the
                // text under the current culture, which drops any time part. Text it cannot parse
                // is kept unchanged.
                if (ChildInfo.info.elementType == "date")      // Если дата, то сделать ее валидной
                {
                    DateTime result;
                    if (DateTime.TryParse(ChildInfo.value, out result))
                    {
                        childElement.Value = result.ToString("yyyy-MM-dd");
                    }
                    else
                        childElement.Value = ChildInfo.value;
                }
                else if (childElement.Name.LocalName == "productId")
                {
                    // Counting follows build order, which is depth-first in layout order, so the
                    // layout decides which productId counts as the first.
                    if (productIdCounter == 1)
                        childElement.Add(new XAttribute("productIdScheme", "DerivativeCode"));
                    else if (productIdCounter == 2)
                        childElement.Add(new XAttribute("productIdScheme", "ConnectedCode"));
                    else if (productIdCounter == 3)
                        childElement.Add(new XAttribute("productIdScheme", "UnderlyingAsset"));

                    productIdCounter++;
                    childElement.Value = ChildInfo.value;
                }
                else if (!childElement.Name.LocalName.EndsWith("Reference")) // Если просто элемент
                    childElement.Value = ChildInfo.value;
                else  // ElementName содержит ссылку на значение
                {
                    childElement.Add(new XAttribute("href", ChildInfo.value.Replace(" ", "")));
                }
            }
        }

        /// <summary>
        /// Кастомизация xml элементов
        /// </summary>
        private void CustomElements(XElement Element, string ElementName, string Prefix)
        {
            // xsi:type is added to repo under any prefix, but to spotLeg and forwardLeg only when
            // the layout gives them the fpmlext prefix.
            if (ElementName == "repo")       // <fpml:repo> => <fpml:repo xsi:type="rtsrep:Repo">
                Element.Add(new XAttribute(Namespaces.xsi + "type", "rtsrep:Repo"));
            if (ElementName == "spotLeg" && Prefix == "fpmlext")       // <fpmlext:spotLeg> => <fpmlext:spotLeg xsi:type="rtsrep:RepoTransactionLeg">
                Element.Add(new XAttribute(Namespaces.xsi + "type", "rtsrep:RepoTransactionLeg"));
            if (ElementName == "forwardLeg" && Prefix == "fpmlext")    // <fpmlext:forwardLeg> => <fpmlext:forwardLeg xsi:type="rtsrep:ForwardRepoTransactionLeg">
                Element.Add(new XAttribute(Namespaces.xsi + "type", "rtsrep:ForwardRepoTransactionLeg"));
        }

        /// <summary>
        /// Выбор дочерних констант из списка констант
        /// </summary>
        private List<XPathAndValue> XPathInfoSelectChild(List<XPathAndValue> xpathList, XPathAndValue ParentInfo)
        {
            // A child path starts with the parent path plus "/" and is exactly one level deeper.
            // For a parent "a/b" of length 2, "a/b/c" of length 3 qualifies, while a grandchild of
            // length 4 or a sibling such as "a/bc" does not.
            List<XPathAndValue> child_infos = xpathList.Where(xp => xp.info.xpathXml.StartsWith(ParentInfo.info.xpathXml + "/") & xp.info.xmlPathLen == ParentInfo.info.xmlPathLen + 1).ToList();
            foreach (var info in child_infos)
            {
                // Removing the selected entries shrinks the list the recursion keeps searching, so
                // later calls never see them again.
                xpathList.Remove(info);
            }
            return child_infos;
        }
    }
}
