/*
 * Turns one table row into an execution-status registration message. The shared ConvertMessages
 * loop calls the row-based GenerateMessage once per data row and sets messageAction before that
 * call. GenerateMessage wraps the common header, a correction flag, a correlation id and three
 * status fields from the first three columns in the report root. The trade-object overload only
 * throws NotSupportedException.
 */
using System;
using System.Xml.Linq;
using CYVANO.Converter.Helpers;
using CYVANO.Converter.Convertation.Product;

namespace CYVANO.Converter.Convertation.Default
{
    class GenerateExecutionStatus : GenerateFpML
    {
        public GenerateExecutionStatus(string SenderCode, DateTime DateTimeConvertation) : base(SenderCode, DateTimeConvertation)
        { }

        protected override XDocument GenerateMessage(int ItemId, string TableName, ITrade tradeInfo)
        {
            throw new NotSupportedException();
        }

        protected override XDocument GenerateMessage(int ItemId, string TableName, int StartColumnIndex, string[] HeaderRow, string[] ValuesRow)
        {

            XDocument resultDocument = new XDocument();

            XElement xmlMessage = new XElement(Namespaces.rtsrep + "executionStatusReportRegistration",
                                                new XAttribute("xmlns", "http://www.fpml.ru/repository"),
                                                new XAttribute(XNamespace.Xmlns + "fpml", "http://www.fpml.org/FpML-5/recordkeeping"),
                                                new XAttribute("fpmlVersion", "5-7"));

            //Message Header
            XElement headerMessage = GenerateMessageHeader(ItemId, TableName);

            //isCorrection
            XElement isCorr = new XElement(Namespaces.fpml + "isCorrection", "false");
            // Only ExecutionStatusCorr marks the message as a correction; every other action keeps
            // the default "false".
            if (messageAction == MessageAction.ExecutionStatusCorr)
                isCorr.SetValue("true");

            //Correlation id
            XElement correlId = new XElement(Namespaces.fpml + "correlationId",
                                            new XAttribute("correlationIdScheme", ""),
                                            string.Format("{0}-{1:yyyyMMdd-HH:mm:ss}-{2}", TableName, dateTimeConvertation, ItemId));

            // Child order is header, isCorrection, correlationId, then the status fields; the
            // array from GenerateExecStatus is added as three sibling elements.
            xmlMessage.Add(headerMessage);
            xmlMessage.Add(isCorr);
            xmlMessage.Add(correlId);
            xmlMessage.Add(GenerateExecStatus(TableName, HeaderRow, ValuesRow));


            resultDocument.Add(xmlMessage);

            return resultDocument;
        }

        /// <summary>
        /// The first three header cells must hold #1, #2 and #3 in that position, or conversion
        /// stops with the table-named error; cells past the third are ignored, and a header or row
        /// shorter than three cells makes the indexing throw.
        /// </summary>
        private XElement[] GenerateExecStatus(string TableName, string[] HeaderRow, string[] ValuesRow)
        {
            //Additional variables
            string tradeId = "";
            string statusDate = "";
            string tradeObligationStatus = "";

            if (HeaderRow[0] == "#1") tradeId = ValuesRow[0].Normalize();
            else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));

            if (HeaderRow[1] == "#2") statusDate = ValuesRow[1].Normalize();
            else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));

            if (HeaderRow[2] == "#3") tradeObligationStatus = ValuesRow[2].Normalize();
            else throw new Exception(string.Format("Ошибка конвертации! Некорректно заполнен заголовок таблицы {0}.", TableName));

            DateTime date;
            // A status date that parses under the current culture is rewritten as yyyy-MM-dd, e.g.
            // "05.03.2021" read day-first becomes "2021-03-05"; text that does not parse is
            // written unchanged.
            if (DateTime.TryParse(statusDate, out date))
            {
                statusDate = date.ToString("yyyy-MM-dd");
            }

            return new XElement[]
            {
                                new XElement(rtsrep + "tradeId", tradeId),
                                new XElement(rtsrep + "statusDate", statusDate),
                                new XElement(rtsrep + "tradeObligationStatus", tradeObligationStatus)
                        };
        }
    }
}
