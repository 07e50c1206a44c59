/*
 * Turns one data row of a three-column table into an FpML execution status registration message.
 * The base class's ConvertMessages sets messageAction and calls the row overload of
 * GenerateMessage once per data row. That overload builds the shared header, correction flag and
 * correlation id, then appends the elements that GenerateExecStatus reads by position from the
 * row. The trade-object overload throws NotSupportedException, so this generator works only from
 * table rows.
 */
using CYVANO.Converter.Convertation.Product;
using CYVANO.Converter.Helpers;
using System;
using System.Xml.Linq;

namespace CYVANO.Converter.Convertation.Default
{
    /// <summary>
    /// Генератор сообщений сделок fpml-exectionStatus-registration-5-7
    /// </summary>
    internal class GenerateExecutionStatus : GenerateFpML
    {
        public GenerateExecutionStatus(string SenderCode, DateTime DateTimeConvertation) : base(SenderCode, DateTimeConvertation)
        {
        }
        protected override XDocument GenerateMessage(int ItemId, string TableName, ITrade tradeInfo)
        {
            throw new NotSupportedException();
        }
        protected override XDocument GenerateMessage(int ItemId, string TableName, int StartColumnIndex, string[] HeaderRow, string[] ValuesRow)
        {

            var xmlMessage = new XDocument();
            var tradeCaptureReport = new XElement(rtsrep + "executionStatusReportRegistration",
                new XAttribute("xmlns", @"http://www.fpml.ru/repository"),
                new XAttribute(XNamespace.Xmlns + "fpml", @"http://www.fpml.org/FpML-5/recordkeeping"),
                new XAttribute("fpmlVersion", "5-7"));
            var head = GenerateMessageHeader(ItemId, TableName);

            var isCorrectionElem = new XElement(fpml + "isCorrection", "false");
            // messageAction is set by ConvertMessages before any row is generated, so the flag is
            // "true" only for ExecutionStatusCorr and stays "false" for ExecutionStatus.
            if (messageAction == MessageAction.ExecutionStatusCorr)
            {
                isCorrectionElem.SetValue("true");
            }

            // Built from the same pattern as the header messageId from GenerateMessageHeader, so
            // each row's correlation id equals its message id.
            var correlationId = new XElement(fpml + "correlationId",
                new XAttribute("correlationIdScheme", ""),
                string.Format("{0}-{1:yyyyMMdd-HH:mm:ss}-{2}", TableName, dateTimeConvertation, ItemId));

            tradeCaptureReport.Add(head);
            tradeCaptureReport.Add(isCorrectionElem);
            tradeCaptureReport.Add(correlationId);
            // The three elements follow the correlation id in the order tradeId, statusDate,
            // tradeObligationStatus.
            tradeCaptureReport.Add(GenerateExecStatus(TableName, HeaderRow, ValuesRow));

            xmlMessage.Add(tradeCaptureReport);
            return xmlMessage;
        }
        private XElement[] GenerateExecStatus(string TableName, string[] HeaderRow, string[] ValuesRow)
        {
            string tradeId = "";
            string sDate = "";
            string Status = "";

            // Columns are positional: header cells 0 to 2 must read exactly #1, #2 and #3, or the
            // conversion stops with an exception naming the table; a header or row with fewer than
            // three cells fails on indexing instead.
            if (HeaderRow[0] == "#1")
            {
                tradeId = ValuesRow[0].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }
            if (HeaderRow[1] == "#2")
            {
                sDate = ValuesRow[1].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }
            if (HeaderRow[2] == "#3")
            {
                Status = ValuesRow[2].Normalize();
            }
            else
            {
                throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));
            }


            DateTime dt;
            // The date text is parsed with the current culture; when it parses it is rewritten as
            // yyyy-MM-dd with any time part dropped, otherwise the raw text is written unchanged.
            if (DateTime.TryParse(sDate, out dt))
                sDate = dt.ToString("yyyy-MM-dd");

            var TradeId = new XElement(rtsrep + "tradeId", tradeId);
            
            var statusDate = new XElement(rtsrep + "statusDate", sDate);
            
            var status = new XElement(rtsrep + "tradeObligationStatus", Status);


            return new XElement[] { TradeId, statusDate, status };
        }
    }

}
