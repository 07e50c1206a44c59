/*
 * Turns a parsed table file into a list of FpML XML documents, one per data row. ConvertMessages
 * stores the requested MessageAction in a field, picks a start column, derives the table name from
 * the file name and calls the subclass's row GenerateMessage for each row after the header.
 * Subclasses read messageAction, plus the conversion time and sender code set by the constructor.
 * The static helpers build reusable FpML fragments: party, amendment, trade identifier and party
 * trade information elements. PartyTradeInformation is a plain field holder passed into
 * PartyTradeInformationParty.
 */
using CYVANO.Converter.Convertation.Product;
using CYVANO.Converter.Helpers;
using CYVANO.Converter.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CYVANO.Converter.Convertation
{
    /// <summary>
    /// Базовый класс для генерации FpML сообщений
    /// </summary>
    internal abstract class GenerateFpML : Namespaces
    {
        /// <summary>
        /// Conversion time given to the constructor; it feeds both the messageId text and
        /// creationTimestamp, so every message from one generator carries the same time.
        /// </summary>
        protected DateTime dateTimeConvertation;
        protected string senderCode;
        protected XElement party1, party2;
        protected XElement tradeRepository;
        /// <summary>
        /// Set at the start of each ConvertMessages call and read by subclasses while building
        /// rows, so GenerateMessage relies on ConvertMessages having run first.
        /// </summary>
        protected MessageAction messageAction;
        public DateTime DateTimeConvertation
        {
            get
            {
                return dateTimeConvertation;
            }
        }
        public string SenderCode
        {
            get
            {
                return senderCode;
            }
        }
        public GenerateFpML(string SenderCode, DateTime DateTimeConvertation)
        {
            // Fixed party element whose id matches the sendTo value in the header and the
            // partyReference href written by PartyTradeInformationTradeRepository.
            tradeRepository =
               new XElement(fpml + "party", 
                   new XAttribute("id", "SPB01"),
                    new XElement(fpml + "partyId", "SPB01"), new XElement(fpml + "partyName", "SPB01"));
            this.senderCode = SenderCode;
            this.dateTimeConvertation = DateTimeConvertation;
        }
        protected abstract XDocument GenerateMessage(int ItemId, string TableName, int StartColumnIndex, string[] HeaderRow, string[] ValuesRow);
        protected abstract XDocument GenerateMessage(int ItemId, string TableName, ITrade tradeInfo);
        /// <summary>
        /// An exception from any row's GenerateMessage propagates out, so no partial list is
        /// returned; when the method does return, error is always empty.
        /// </summary>
        public virtual List<XDocument> ConvertMessages(MessageAction MessageAction, IDataItem FileItem, out string error)
        {
            List<XDocument> Result = new List<XDocument>();
            messageAction = MessageAction;
            // Row 0 of the data is the header; every later row is a record that the subclass
            // checks against it.
            var HeaderRow = FileItem.Data[0];
            int StartColumnIndex;
            // The start column is only passed on to GenerateMessage: 36 for Amendment, 1 for the
            // execution status and fair value actions, and 34 for every other action.
            switch (messageAction)
            {
                case MessageAction.Amendment:
                    StartColumnIndex = 36;
                    break;
                case MessageAction.ExecutionStatus:
                case MessageAction.ExecutionStatusCorr:
                case MessageAction.FairValue:
                case MessageAction.FairValueCorr:
                    StartColumnIndex = 1;
                    break;
                default:
                    StartColumnIndex = 34;
                    break;
            }
            //Отбрасываем суффикс от имени файла
            string TableName = "";
            // Cuts at the last '#' or, failing that, the last '.': "TRADES#2.csv" and "TRADES.csv"
            // both yield "TRADES"; the name must contain one of the two characters.
            if (FileItem.FileName.Contains("#"))
            {
                TableName = FileItem.FileName.Substring(0, FileItem.FileName.LastIndexOf('#'));
            }
            else
            {
                TableName = FileItem.FileName.Substring(0, FileItem.FileName.LastIndexOf('.'));
            }
            // Starts at 1 to skip the header, and the loop index becomes the ItemId, so the first
            // record appears as 1 in its messageId; a file with only a header gives an empty list.
            for (int i = 1; i < FileItem.RowCount; i++)
            {
                XDocument NewMessage = GenerateMessage(i, TableName, StartColumnIndex, HeaderRow, FileItem.Data[i]);
                Result.Add(NewMessage);
            }
            error = string.Empty;
            return Result;
        }
        protected XElement GenerateMessageHeader(int FileId, string FileName)
        {
            XElement TradeCaptureReportHeader = new XElement(fpml + "header");
            // The format is "{FileName}-{yyyyMMdd-HH:mm:ss}-{FileId}", and HH is the 24-hour
            // clock, so 14:05:09 stays 14:05:09. The subclasses build correlationId with
            // the same pattern, so for one row the two ids are identical.
            TradeCaptureReportHeader.Add(new XElement(fpml + "messageId", string.Format("{0}-{1:yyyyMMdd-HH:mm:ss}-{2}", FileName, dateTimeConvertation, FileId)));
            TradeCaptureReportHeader.Add(new XElement(fpml + "sentBy", senderCode));
            TradeCaptureReportHeader.Add(new XElement(fpml + "sendTo", "SPB01"));
            // The T inside the pattern is not a format specifier and is written literally, giving
            // an ISO-style local time with no offset or fractional seconds.
            TradeCaptureReportHeader.Add(new XElement(fpml + "creationTimestamp", dateTimeConvertation.ToString(@"yyyy-MM-ddTHH:mm:ss")));
            TradeCaptureReportHeader.Add(new XElement(fpml + "implementationSpecification", new XElement(fpml + "version", "2")));

            return TradeCaptureReportHeader;
        }
        /// <summary>
        /// When partyId is not empty it replaces partyCode only in the id attribute that references
        /// point to; partyId and partyName always hold partyCode. An empty or REP id type gives a
        /// bare party. Any other type is written as partyIdScheme, and organizationType is added
        /// only together with a country, so it is dropped when the country is empty. Example:
        /// GetParty("ABC", "X", "P1", "RU") yields id P1, partyId ABC with scheme X, partyName ABC
        /// and country RU.
        /// </summary>
        protected static XElement GetParty(string partyCode, string partyIdType, string partyId = "", string partyCountry = "", string organizationType = "")
        {
            string partyRef = partyCode;
            if (partyId != "")
            {
                partyRef = partyId;
            }

            if (partyIdType == "" || partyIdType == "REP")
            {
                return new XElement(fpml + "party", new XAttribute("id", partyRef), new XElement(fpml + "partyId", partyCode), new XElement(fpml + "partyName", partyCode));
            }
            else
            {
                if (!string.IsNullOrEmpty(partyCountry) && !string.IsNullOrEmpty(organizationType))
                {
                    return new XElement(fpml + "party", new XAttribute("id", partyRef),
                        new XElement(fpml + "partyId", partyCode, new XAttribute("partyIdScheme", partyIdType)), 
                        new XElement(fpml + "partyName", partyCode),
                        new XElement(fpml + "country", partyCountry), new XElement(fpml + "organizationType", organizationType));
                }
                else if (!string.IsNullOrEmpty(partyCountry))
                {
                    return new XElement(fpml + "party", new XAttribute("id", partyRef),
                        new XElement(fpml + "partyId", partyCode, new XAttribute("partyIdScheme", partyIdType)), 
                        new XElement(fpml + "partyName", partyCode),
                        new XElement(fpml + "country", partyCountry));
                }
                else
                {
                    return new XElement(fpml + "party", new XAttribute("id", partyRef),
                        new XElement(fpml + "partyId", partyCode, new XAttribute("partyIdScheme", partyIdType)), 
                        new XElement(fpml + "partyName", partyCode));
                }
            }
        }
        /// <summary>
        /// The trade goes in first, then each date only when it is not null or empty; a date that
        /// parses under the current culture is rewritten as yyyy-MM-dd, otherwise it is kept
        /// verbatim.
        /// </summary>
        protected static XElement GenerateAmendment(XElement trade, string agreementDate, string effectiveDate)
        {
            var amendment = new XElement(fpml + "amendment");
            amendment.Add(trade);

            if (!string.IsNullOrEmpty(agreementDate))
            {
                DateTime dt;
                if (DateTime.TryParse(agreementDate, out dt))
                    agreementDate = dt.ToString("yyyy-MM-dd");
                amendment.Add(new XElement(fpml + "agreementDate", agreementDate));
            }
            if (!string.IsNullOrEmpty(effectiveDate))
            {
                DateTime dt;
                if (DateTime.TryParse(effectiveDate, out dt))
                    effectiveDate = dt.ToString("yyyy-MM-dd");
                amendment.Add(new XElement(fpml + "effectiveDate", effectiveDate));
            }
            return amendment;
        }
        /// <summary>
        /// Returns null for an empty id or the NONREF marker, and a null passed to XElement.Add
        /// adds nothing. A scheme other than REP or UTI yields an identifier holding only the party
        /// reference.
        /// </summary>
        protected static XElement PartyTradeIdentifier(string PartyRef, string tradeId, string tradeIdScheme)
        {
            if (tradeId != "" && tradeId != "NONREF")
            {
                XElement PartyTradeIdentifier = new XElement(fpml + "partyTradeIdentifier");
                PartyTradeIdentifier.Add(new XElement(fpml + "partyReference", new XAttribute("href", PartyRef)));
                if (tradeIdScheme == "REP")
                {
                    PartyTradeIdentifier.Add(new XElement(fpml + "tradeId", tradeId));
                }
                else if (tradeIdScheme == "UTI")
                {
                    PartyTradeIdentifier.Add(new XElement(fpml + "tradeId", new XAttribute("tradeIdScheme", "UTI"), tradeId));
                }

                return PartyTradeIdentifier;
            }
            return null;
        }
        /// <summary>
        /// Each category is added only for non-empty text, while executionDateTime and
        /// mandatorilyClearable are written as given, even when empty.
        /// </summary>
        protected static XElement PartyTradeInformationTradeRepository(string ExecutionDateTime, string MandatorilyClearable,
            string TradeSettlementType, string TradeSettlementMethod)
        {
            XElement PartyTradeInformation = new XElement(fpml + "partyTradeInformation");
            PartyTradeInformation.Add(new XElement(fpml + "partyReference", new XAttribute("href", "SPB01")));
            if (TradeSettlementType != "")
            {
                PartyTradeInformation.Add(new XElement(fpml + "category", new XAttribute("categoryScheme", @"http://www.fpml.ru/repository/trade-settlement-type"), TradeSettlementType));
            }
            if (TradeSettlementMethod != "")
            {
                PartyTradeInformation.Add(new XElement(fpml + "category", new XAttribute("categoryScheme", @"http://www.fpml.ru/repository/trade-settlement-method"), TradeSettlementMethod));
            }
            PartyTradeInformation.Add(new XElement(fpml + "executionDateTime", ExecutionDateTime));
            PartyTradeInformation.Add(new XElement(fpml + "reportingRegime",
                new XElement(fpml + "name", "RussianFederation"),
                new XElement(fpml + "mandatorilyClearable", MandatorilyClearable)));
            return PartyTradeInformation;
        }
        /// <summary>
        /// clientCode is tested with IsNullOrEmpty, but the timestamp and collateral portfolio
        /// fields are compared only with the empty string, so an empty value means absent there;
        /// pti itself must not be null.
        /// </summary>
        protected static XElement PartyTradeInformationParty(string PartyRef, PartyTradeInformation pti, string AffiliationAttr, string CounterPartyRef)
        {
            XElement PartyTradeInformation = new XElement(fpml + "partyTradeInformation");

            PartyTradeInformation.Add(new XElement(fpml + "partyReference", new XAttribute("href",PartyRef)));
            
            
            if (!string.IsNullOrEmpty(pti.clientCode))
            {
                PartyTradeInformation.Add(new XElement(fpml + "relatedParty",
                    new XElement(fpml + "partyReference", new XAttribute("href", pti.clientCode)),
                    new XElement(fpml + "role", "Client"),
                    new XElement(fpml + "type", pti.clientType)));
            }

            // The counterparty is listed as a related party only for an exact "Y" flag, and only
            // when it differs from the party being described.
            if (AffiliationAttr == "Y" && CounterPartyRef != PartyRef)
            {
               PartyTradeInformation.Add(new XElement(fpml + "relatedParty",
                 new XElement(fpml + "partyReference", new XAttribute("href", CounterPartyRef)),
                 new XElement(fpml + "role", "Party")));
            }


            // The timestamps wrapper is written only if at least one of the four values is
            // present, and then holds just those values, in the order cleared, InClearingPool,
            // InPortfolio, OutPortfolio.
            if (pti.clearedDate != "" ||
                pti.timestampInClearingPool != "" ||
                pti.timestampInPortfolio != "" ||
                pti.timestampOutPortfolio != "")
            {
                XElement timestamps = new XElement(fpml + "timestamps");

                if (pti.clearedDate != "") {
                    timestamps.Add(new XElement(fpml + "cleared", pti.clearedDate));
                }

                if (pti.timestampInClearingPool != "")
                {
                    timestamps.Add(new XElement(fpml + "timestamp", new XElement(fpml + "type", "InClearingPool"), new XElement(fpml + "value", pti.timestampInClearingPool)));
                }

                if (pti.timestampInPortfolio != "")
                {
                    timestamps.Add(new XElement(fpml + "timestamp", new XElement(fpml + "type", "InPortfolio"), new XElement(fpml + "value", pti.timestampInPortfolio)));
                }

                if (pti.timestampOutPortfolio != "")
                {
                    timestamps.Add(new XElement(fpml + "timestamp", new XElement(fpml + "type", "OutPortfolio"), new XElement(fpml + "value", pti.timestampOutPortfolio)));
                }

                PartyTradeInformation.Add(timestamps);
            }

            // collateralizationType is always written, even when empty, whereas
            // collateralPortfolio is added only when not empty.
            PartyTradeInformation.Add(new XElement(fpml + "collateralizationType", pti.collateralizationType));

            if (pti.collateralPortfolio != "")
            {
                PartyTradeInformation.Add(new XElement(fpml + "collateralPortfolio", pti.collateralPortfolio));
            }
            
            return PartyTradeInformation;
        }
    }

    /// <summary>
    /// Carries one party's clearing, collateral and client details into PartyTradeInformationParty;
    /// the parameterless constructor leaves every field null.
    /// </summary>
    public class PartyTradeInformation
    {
        public string clearedDate;
        public string timestampInClearingPool;
        public string timestampInPortfolio;
        public string timestampOutPortfolio;
        public string collateralizationType;
        public string collateralPortfolio;
        public string clientCode;
        public string clientType;
        public string clientCountryCode;
        public string clientCodeType;

        public PartyTradeInformation()
        { }

        public PartyTradeInformation(string ClearedDate, string TimestampInClearingPool, string TimestampInPortfolio,
            string TimestampOutPortfolio, string CollateralizationType, string CollateralPortfolio, 
            string ClientCode, string ClientType, string ClientCountryCode, string ClientCodeType)
        {
            clearedDate = ClearedDate;
            timestampInClearingPool = TimestampInClearingPool;
            timestampInPortfolio = TimestampInPortfolio;
            timestampOutPortfolio = TimestampOutPortfolio;
            collateralizationType = CollateralizationType;
            collateralPortfolio = CollateralPortfolio;
            clientCode = ClientCode;
            clientType = ClientType;
            clientCountryCode = ClientCountryCode;
            clientCodeType = ClientCodeType;
        }
    }
}
