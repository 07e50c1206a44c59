/*
 * Turns one six-column table row into an FpML fair value registration message. ConvertMessages in
 * the base class sets messageAction and calls the row overload of GenerateMessage for each data
 * row. That overload adds the common header, correction flag and correlation id, then
 * GenerateFValue appends an onBehalfOf reference, the fairValueReport body and a party definition
 * built from the row. The trade-object overload throws NotSupportedException.
 */
using CYVANO.Converter.Convertation.Product;
using CYVANO.Converter.Helpers;
using System;
using System.Xml.Linq;

namespace CYVANO.Converter.Convertation.Default
{
    /// <summary>
    /// Генератор сообщений сделок fpml-fairValueReport-registration-5-7
    /// </summary>
    internal class GenerateFairValue : GenerateFpML
    {
        public GenerateFairValue(string SenderCode, DateTime DateTimeConvertation) : base(SenderCode, DateTimeConvertation)
        {
        }
        protected override XDocument GenerateMessage(int ItemId, string TableName, ITrade tradeInfo)
        {
            throw new NotSupportedException();
        }
        protected override XDocument GenerateMessage(int ItemId, string TableName, int StartColumnIndex, string[] HeaderRow, string[] ValuesRow)
        {

            var xmlMessage = new XDocument();
            var fairValueReportRegistration = new XElement(rtsrep + "fairValueReportRegistration",
                new XAttribute("xmlns", @"http://www.fpml.ru/repository"),
                new XAttribute(XNamespace.Xmlns + "fpml", @"http://www.fpml.org/FpML-5/recordkeeping"),
                new XAttribute("fpmlVersion", "5-7"));
            var head = GenerateMessageHeader(ItemId, TableName);

            var isCorrectionElem = new XElement(fpml + "isCorrection", "false");
            // True only when ConvertMessages was called with FairValueCorr; FairValue leaves it
            // false.
            if (messageAction == MessageAction.FairValueCorr)
            {
                isCorrectionElem.SetValue("true");
            }

            // Same text as the header messageId for this row (table name, conversion time with a
            // 24-hour clock, row index), with an empty scheme attribute.
            var correlationId = new XElement(fpml + "correlationId",
                new XAttribute("correlationIdScheme", ""),
                string.Format("{0}-{1:yyyyMMdd-HH:mm:ss}-{2}", TableName, dateTimeConvertation, ItemId));


            fairValueReportRegistration.Add(head);
            fairValueReportRegistration.Add(isCorrectionElem);
            fairValueReportRegistration.Add(correlationId);
            // Appends onBehalfOf, fairValueReport and party, in that order, after the correlation
            // id.
            fairValueReportRegistration.Add(GenerateFValue(TableName, HeaderRow, ValuesRow));

            xmlMessage.Add(fairValueReportRegistration);
            return xmlMessage;
        }
        private XElement[] GenerateFValue(string TableName, string[] HeaderRow, string[] ValuesRow)
        {
            string partyRef = "";
            string tradeId = "";
            string tvType = "";
            string currency = "";
            string amount = "";
            string valDate = "";

            // Header cells 0 to 5 must hold exactly #1 to #6 in order; the first mismatch throws
            // with the table name, and each value is taken from the same position in the row after
            // Unicode normalization.
            if (HeaderRow[0] == "#1")
            {
                partyRef = ValuesRow[0].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }
            if (HeaderRow[1] == "#2")
            {
                tradeId = ValuesRow[1].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }
            if (HeaderRow[2] == "#3")
            {
                tvType = ValuesRow[2].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }
            if (HeaderRow[3] == "#4")
            {
                currency = ValuesRow[3].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }
            if (HeaderRow[4] == "#5")
            {
                amount = ValuesRow[4].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }
            if (HeaderRow[5] == "#6")
            {
                valDate = ValuesRow[5].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }

            // The party code from the first column is used three ways: as this href, and as the
            // id, partyId and partyName of the party element below, so the reference points to
            // that element within the same message.
            var onBehOf = new XElement(fpml + "onBehalfOf",
                new XElement(fpml + "partyReference", new XAttribute("href", partyRef)));

            // Values go in as text without checks: currency and amount are neither validated nor
            // reformatted, and valuationDate, unlike statusDate in the execution status report, is
            // copied as given rather than rewritten to yyyy-MM-dd.
            var fairValReport = new XElement(rtsrep + "fairValueReport",
                new XElement(rtsrep + "tradeId", tradeId),
                new XElement(rtsrep + "valuationTechnique", tvType),
                new XElement(rtsrep + "fairValue",
                    new XElement(fpml + "currency", currency),
                    new XElement(fpml + "amount", amount)),
                new XElement(rtsrep + "valuationDate", valDate));

            // Same shape as the party that GetParty in the base class builds for an empty or REP
            // id type with no separate id: no partyIdScheme attribute.
            var party = new XElement(fpml + "party",
                new XAttribute("id", partyRef),
                new XElement(fpml + "partyId", partyRef),
                new XElement(fpml + "partyName", partyRef));


            return new XElement[] { onBehOf, fairValReport, party };
        }
    }

}
