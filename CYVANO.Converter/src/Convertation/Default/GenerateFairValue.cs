/*
 * Turns one table row into a fair-value registration message. ConvertMessages calls the row-based
 * GenerateMessage for each data row after setting messageAction. That method wraps the common
 * header, a correction flag, a correlation id and the elements built by GenerateFValue in the
 * report root. The trade-object overload only throws NotSupportedException.
 */
using System;
using System.Xml.Linq;
using CYVANO.Converter.Helpers;
using CYVANO.Converter.Convertation.Product;

namespace CYVANO.Converter.Convertation.Default
{
    class GenerateFairValue : GenerateFpML
    {
        public GenerateFairValue(string SenderCode, DateTime DateTimeConvertation) : base(SenderCode, DateTimeConvertation)
        { }

        protected override XDocument GenerateMessage(int ItemId, string TableName, ITrade tradeInfo)
        {
            throw new NotSupportedException();
        }

        protected override XDocument GenerateMessage(int ItemId, string TableName, int StartColumnIndex, string[] HeaderRow, string[] ValuesRow)
        {

            XDocument resultDocument = new XDocument();

            XElement xmlMessage = new XElement(Namespaces.rtsrep + "fairValueReportRegistration",
                                                new XAttribute("xmlns", "http://www.fpml.ru/repository"),
                                                new XAttribute(XNamespace.Xmlns + "fpml", "http://www.fpml.org/FpML-5/recordkeeping"),
                                                new XAttribute("fpmlVersion", "5-7"));

            //Message Header
            XElement headerMessage = GenerateMessageHeader(ItemId, TableName);

            //isCorrection
            XElement isCorr = new XElement(Namespaces.fpml + "isCorrection", "false");
            // isCorrection becomes "true" only for FairValueCorr; all other actions leave "false".
            if (messageAction == MessageAction.FairValueCorr)
                isCorr.SetValue("true");

            //Correlation id
            XElement correlId = new XElement(Namespaces.fpml + "correlationId",
                                            new XAttribute("correlationIdScheme", ""),
                                            string.Format("{0}-{1:yyyyMMdd-HH:mm:ss}-{2}", TableName, dateTimeConvertation, ItemId));

            //trade valuation
            xmlMessage.Add(headerMessage);
            xmlMessage.Add(isCorr);
            xmlMessage.Add(correlId);
            // The three returned elements, onBehalfOf, fairValueReport and party, follow
            // correlationId as siblings in that order.
            xmlMessage.Add(GenerateFValue(TableName, HeaderRow, ValuesRow));


            resultDocument.Add(xmlMessage);

            return resultDocument;
        }

        /// <summary>
        /// Reads six columns whose header cells must be #1 to #6 in order; any mismatch throws the
        /// table-named conversion error before any element is built, and a header or row shorter
        /// than six cells makes the indexing throw. Values are only Unicode-normalized: amount
        /// stays text and valuationDate is not reformatted, unlike statusDate in the
        /// execution-status message.
        /// </summary>
        private XElement[] GenerateFValue(string TableName, string[] HeaderRow, string[] ValuesRow)
        {
            //Additional variables
            string onBehalfOf = "";
            string tradeId = "";
            string valuationTechnique = ""; 
            string currency = "";
            string amount = "";
            string valuationDate = "";

            // The first column is the reporting party code, used both as the onBehalfOf reference
            // and as the id of the party element emitted at the end, so the href points at an
            // element inside the same message.
            if (HeaderRow[0] == "#1") onBehalfOf = ValuesRow[0].Normalize();
            else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));

            if (HeaderRow[1] == "#2") tradeId = ValuesRow[1].Normalize();
            else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));

            if (HeaderRow[2] == "#3") valuationTechnique = ValuesRow[2].Normalize();
            else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));

            if (HeaderRow[3] == "#4") currency = ValuesRow[3].Normalize();
            else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));

            if (HeaderRow[4] == "#5") amount = ValuesRow[4].Normalize();
            else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));

            if (HeaderRow[5] == "#6") valuationDate = ValuesRow[5].Normalize();
            else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));


            // Example: the values "P1", "T-7", "M", "RUB", "100.5", "2021-03-05" give onBehalfOf
            // href P1, a fairValueReport with tradeId T-7, valuationTechnique M, fairValue RUB
            // 100.5 and that valuationDate, and a party whose id, partyId and partyName are all
            // P1.
            return new XElement[]
            {
                                    new XElement(fpml + "onBehalfOf",
                                        new XElement(fpml + "partyReference", new XAttribute("href", onBehalfOf))),
                                    new XElement(rtsrep + "fairValueReport",
                                        new XElement(rtsrep + "tradeId", tradeId),
                                        new XElement(rtsrep + "valuationTechnique", valuationTechnique),
                                        new XElement(rtsrep + "fairValue",
                                                new XElement(fpml + "currency", currency),
                                                new XElement(fpml + "amount", amount)),
                                        new XElement(rtsrep + "valuationDate", valuationDate)),
                                    new XElement(fpml + "party",
                                        new XAttribute("id", onBehalfOf),
                                        new XElement(fpml + "partyId", onBehalfOf),
                                        new XElement(fpml + "partyName", onBehalfOf))
                            };
        }
    }
}
