/*
 * Base for the message generators: it turns the rows of one input table into a list of FpML
 * XDocuments and supplies element builders that subclasses share. ConvertMessages stores the
 * requested action in messageAction and derives the table name from the file name. It then calls
 * the subclass's row-based GenerateMessage for each row after the header. Subclasses read
 * messageAction and dateTimeConvertation while building, so both must be set before that call.
 * GenerateMessageHeader gives each message its id and timestamps, and the static helpers build
 * party, amendment, trade-identifier and partyTradeInformation elements from plain strings and
 * PartyTradeInformation values.
 */
using System;
using CYVANO.Converter.Interfaces;
using CYVANO.Converter.Helpers;
using System.Xml.Linq;
using System.Collections.Generic;
using CYVANO.Converter.Convertation.Product;

namespace CYVANO.Converter.Convertation
{
    abstract class GenerateFpML : Namespaces
    {
        /// <summary>
        /// One conversion instant shared by every message of a run: it feeds messageId,
        /// correlationId and creationTimestamp, so rows of one file carry the same time and differ
        /// only by row number.
        /// </summary>
        protected DateTime dateTimeConvertation;
        protected string senderCode;

        protected XElement party1;
        protected XElement party2;
        protected XElement tradeRepository;

        public DateTime DateTimeConvertation { get => dateTimeConvertation; }
        public string SenderCode { get => senderCode;}

        /// <summary>
        /// Assigned at the start of each ConvertMessages call and read by subclasses to set their
        /// correction flag; it holds the last action used by this instance.
        /// </summary>
        protected MessageAction messageAction; 

        public GenerateFpML(string SenderCode, DateTime DateTimeConvertation)
        {
            // The repository party uses the same fixed code that GenerateMessageHeader writes to
            // sendTo and PartyTradeInformationTradeRepository references by href.
            tradeRepository = new XElement(fpml + "party",
                         new XAttribute("id", "SPB01"),
                         new XElement(fpml + "partyId", "SPB01"),
                         new XElement(fpml + "partyName", "SPB01"));

            senderCode = SenderCode;
            dateTimeConvertation = DateTimeConvertation;
        }

        abstract protected XDocument GenerateMessage(int ItemId, string TableName, int StartColumnIndex, string[] HeaderRow, string[] ValuesRow);
        /// <summary>
        /// Two ways to build one message: from a raw header and value row, or from a trade object;
        /// the ConvertMessages shown here calls only the row form.
        /// </summary>
        abstract protected XDocument GenerateMessage(int ItemId, string TableName, ITrade tradeInfo);

        public virtual List<XDocument> ConvertMessages(MessageAction MessageAction, IDataItem FileItem, out string error)
        {
            List<XDocument> listMessages = new List<XDocument>();

            messageAction = MessageAction;
            string[] header = FileItem.Data[0];
            // The data start column depends on the action: 34 by default, 36 for Amendment, and 1
            // for the execution-status and fair-value actions and their corrections.
            int StartColumnIndex = 34;

            if (messageAction == MessageAction.Amendment) StartColumnIndex = 36;
            else if (messageAction == MessageAction.ExecutionStatus || messageAction == MessageAction.ExecutionStatusCorr || messageAction == MessageAction.FairValue || messageAction == MessageAction.FairValueCorr)  StartColumnIndex = 1;

            string TableName = "";
            // The table name is the file name up to the last '#', else up to the last '.':
            // "Deals#2.csv" and "Deals.csv" both give "Deals". A name with neither character makes
            // Substring throw outside the try, so the caller gets the exception instead of an
            // error string.
            if (FileItem.FileName.Contains("#")) TableName = FileItem.FileName.Substring(0, FileItem.FileName.LastIndexOf('#'));
            else TableName = FileItem.FileName.Substring(0, FileItem.FileName.LastIndexOf('.'));

            try
            {
                // Row 0 is the header, so data starts at row 1 and the row index doubles as ItemId
                // in the ids; with RowCount of 1 or less the list stays empty and error is empty.
                for (int i = 1; i < FileItem.RowCount; i++)
                {
                    XDocument message = GenerateMessage(i, TableName, StartColumnIndex, header, FileItem.Data[i]);
                    listMessages.Add(message);
                }
            }
            catch (Exception ex)
            {
                // A failure in any row (bad header, unknown product) is returned as the error.
                error = ex.Message;
                // The list then holds the messages for rows before the failing one, so a non-empty
                // error means the result covers only those earlier rows.
                return listMessages;
            }

            // An empty error string signals that every data row converted.
            error = String.Empty;
            return listMessages;
        }

        /// <summary>
        /// Генерация заголовка сообщения
        /// </summary>
        protected XElement GenerateMessageHeader(int FileId, string FileName)
        {
            // Message Header
            XElement headerMessage = new XElement(fpml + "header");
            // The id has the form TableName-yyyyMMdd-HH:mm:ss-ItemId, on the 24-hour clock like
            // creationTimestamp.
            headerMessage.Add(new XElement(fpml + "messageId", 
                string.Format("{0}-{1:yyyyMMdd-HH:mm:ss}-{2}", FileName, dateTimeConvertation, FileId)));
            headerMessage.Add(new XElement(fpml + "sentBy", senderCode));
            headerMessage.Add(new XElement(fpml + "sendTo", "SPB01"));
            // creationTimestamp uses the same instant as messageId: 2021-03-05 14:07:09 gives
            // "2021-03-05T14:07:09" here and "Deals-20210305-14:07:09-3" as the id of row 3 of
            // table Deals.
            headerMessage.Add(new XElement(fpml + "creationTimestamp", dateTimeConvertation.ToString("yyyy-MM-ddTHH:mm:ss")));
            headerMessage.Add(new XElement(fpml + "implementationSpecification", 
                new XElement(Namespaces.fpml + "version", "2")));

            return headerMessage;
        }

        /// <summary>
        /// Генерация тега party 
        /// </summary>
        protected static XElement GetParty(string partyCode, string partyIdType, string partyId = "", string partyCountry = "", string organizationType = "")
        {
            // partyCode fills partyId and partyName, while a non-empty partyId replaces it only in
            // the id attribute, which other elements reference through href.
            string _partyId = partyCode;
            if (partyId != "") _partyId = partyId;

            // An empty or "REP" id type yields a party without partyIdScheme; any other type
            // becomes the scheme. organizationType is written only together with a country, so it
            // is dropped when the country is empty. Example: GetParty("C1", "X", "", "RU") gives
            // id C1, partyId C1 with scheme X, partyName C1 and country RU.
            if (partyIdType == "" || partyIdType == "REP")
            {
                // participantParty
                return new XElement(fpml + "party",
                    new XAttribute("id",_partyId),
                     new XElement(fpml + "partyId", partyCode),
                     new XElement(fpml + "partyName", partyCode));
            }
            else if (!string.IsNullOrEmpty(partyCountry) && !string.IsNullOrEmpty(organizationType))
            {
                // client
                return new XElement(fpml + "party",
                    new XAttribute("id", _partyId),
                    new XElement(fpml + "partyId", new XAttribute("partyIdScheme", partyIdType), partyCode),
                    new XElement(fpml + "partyName", partyCode),
                    new XElement(fpml + "country", partyCountry),
                    new XElement(fpml + "organizationType", organizationType));
            }
            else if(!string.IsNullOrEmpty(partyCountry))
            {
                // client
                return new XElement(fpml + "party",
                    new XAttribute("id", _partyId),
                    new XElement(fpml + "partyId", new XAttribute("partyIdScheme", partyIdType), partyCode),
                    new XElement(fpml + "partyName", partyCode),
                    new XElement(fpml + "country", partyCountry));
            }
            else
                return new XElement(fpml + "party",
                    new XAttribute("id",_partyId),
                     new XElement(fpml + "partyId", new XAttribute("partyIdScheme", partyIdType), partyCode),
                     new XElement(fpml + "partyName", partyCode));
        }

        /// <summary>
        /// Генерация amendment
        /// </summary>
        protected static XElement GenerateAmendment(XElement trade, string agreementDate, string effectiveDate)
        {
            // The trade element comes first, followed by the optional dates in this order; an
            // empty or null date adds no element.
            XElement amendment = new XElement(fpml + "amendment");
            amendment.Add(trade);

            if (!string.IsNullOrEmpty(agreementDate))
            {
                DateTime date;
                // A date that parses under the current culture is rewritten as yyyy-MM-dd; text
                // that does not parse is written as given. The effectiveDate block below follows
                // the same rule.
                if (DateTime.TryParse(agreementDate, out date))
                {
                    agreementDate = date.ToString("yyyy-MM-dd");
                }

                amendment.Add(new XElement(fpml + "agreementDate", agreementDate));
            }

            if (!string.IsNullOrEmpty(effectiveDate))
            {
                DateTime date;
                if (DateTime.TryParse(effectiveDate, out date))
                {
                    effectiveDate = date.ToString("yyyy-MM-dd");
                }

                amendment.Add(new XElement(fpml + "effectiveDate", effectiveDate));
            }

            return amendment;
        }

        /// <summary>
        /// Генерация тега partyTradeIdentifier
        /// </summary>
        protected static XElement PartyTradeIdentifier(string PartyRef, string tradeId, string tradeIdScheme)
        {
            // An empty id or "NONREF" yields null, which XElement.Add ignores, so callers can add
            // the result without checking it.
            if (tradeId != "" && tradeId != "NONREF")
            {
                XElement ptId = new XElement(fpml + "partyTradeIdentifier");
                ptId.Add(new XElement(fpml + "partyReference",  new XAttribute("href", PartyRef)));
                            
                // "REP" writes a plain tradeId and "UTI" writes one with tradeIdScheme UTI; any
                // other scheme leaves the identifier with only its partyReference.
                if (tradeIdScheme == "REP")
                    ptId.Add(new XElement(fpml + "tradeId", tradeId));
                else if (tradeIdScheme == "UTI")
                    ptId.Add(new XElement(fpml + "tradeId", new XAttribute("tradeIdScheme", "UTI"), tradeId));

                return ptId;
            }
            else
                return null;
        }

        /// <summary>
        /// Генерация тега partyTradeInformation как параметра сообщения trade-репозитория
        /// </summary>
        protected static XElement PartyTradeInformationTradeRepository(string ExecutionDateTime, string MandatorilyClearable, string TradeSettlementType, string TradeSettlementMethod)
        {
            XElement ptiTradeRepository = new XElement(fpml + "partyTradeInformation");
            ptiTradeRepository.Add(new XElement(fpml + "partyReference", new XAttribute("href", "SPB01")));

            // Settlement type and method become category elements only when they are not "", and
            // both come before executionDateTime.
            if (TradeSettlementType != "")
                ptiTradeRepository.Add(new XElement(fpml + "category",
                    new XAttribute("categoryScheme", "http://www.fpml.ru/repository/trade-settlement-type"),
                    TradeSettlementType));

            if (TradeSettlementMethod != "")
                ptiTradeRepository.Add(new XElement(fpml + "category",
                    new XAttribute("categoryScheme", "http://www.fpml.ru/repository/trade-settlement-method"),
                    TradeSettlementMethod));

            ptiTradeRepository.Add(new XElement(fpml + "executionDateTime", ExecutionDateTime));

            // reportingRegime always names RussianFederation and carries the clearability flag
            // exactly as passed.
            ptiTradeRepository.Add(new XElement(fpml + "reportingRegime",
                new XElement(fpml + "name", "RussianFederation"), 
                new XElement(fpml + "mandatorilyClearable", MandatorilyClearable)));

            return ptiTradeRepository;
        }

        /// <summary>
        /// Генерация тега partyTradeInformation как параметра сообщения об участии предприятия в сделке
        /// </summary>
        protected static XElement PartyTradeInformationParty(string PartyRef, PartyTradeInformation pti, string AffiliationAttr, string CounterPartyRef)
        {

            XElement ptiParty = new XElement(fpml + "partyTradeInformation");
            ptiParty.Add(new XElement(fpml + "partyReference", new XAttribute("href", PartyRef)));

            // A client relatedParty is added only when clientCode is set; clientType is written as
            // given, even when empty.
            if (!string.IsNullOrEmpty(pti.clientCode))
            {
                ptiParty.Add(new XElement(fpml + "relatedParty",
                    new XElement(fpml + "partyReference", new XAttribute("href", pti.clientCode)),
                    new XElement(fpml + "role", "Client"),
                    new XElement(fpml + "type", pti.clientType)));
            }

            // The counterparty is linked as a related Party only when the affiliation flag is
            // exactly "Y" and its reference differs from the party's own.
            if (AffiliationAttr == "Y" && CounterPartyRef != PartyRef)
            {
                ptiParty.Add(new XElement(fpml + "relatedParty",
                    new XElement(fpml + "partyReference", new XAttribute("href", CounterPartyRef)),
                    new XElement(fpml + "role", "Party")));
            }

            // The fields are compared with "", so a null field, as left by the parameterless
            // constructor, counts as present and yields an empty element. The timestamps block
            // appears only when at least one of the four fields differs from "".
            if (pti.clearedDate != "" || pti.timestampInClearingPool != "" || pti.timestampInPortfolio != "" || pti.timestampOutPortfolio != "")
            {
                XElement timestamps = new XElement(fpml + "timestamps");

                if (pti.clearedDate != "")
                {
                    timestamps.Add(new XElement(Namespaces.fpml + "cleared", pti.clearedDate));
                }

                if (pti.timestampInClearingPool != "")
                {
                    timestamps.Add(new XElement(Namespaces.fpml + "timestamp",
                        new XElement(fpml + "type", "InClearingPool"),
                        new XElement(fpml + "value", pti.timestampInClearingPool)));
                }

                if (pti.timestampInPortfolio != "")
                {
                    timestamps.Add(new XElement(Namespaces.fpml + "timestamp",
                        new XElement(fpml + "type", "InPortfolio"),
                        new XElement(fpml + "value", pti.timestampInPortfolio)));
                }

                if (pti.timestampOutPortfolio != "")
                {
                    timestamps.Add(new XElement(Namespaces.fpml + "timestamp",
                        new XElement(fpml + "type", "OutPortfolio"),
                        new XElement(fpml + "value", pti.timestampOutPortfolio)));
                }

                ptiParty.Add(timestamps);
            }

            // collateralizationType is always written, while collateralPortfolio follows only when
            // it is not "".
            ptiParty.Add(new XElement(fpml + "collateralizationType", pti.collateralizationType));

            if (pti.collateralPortfolio !="")
            {
                ptiParty.Add(new XElement(fpml + "collateralPortfolio", pti.collateralPortfolio));
            }

            return ptiParty; 
        }
    }

    /// <summary>
    /// Класс с информацией стороны по сделке
    /// </summary>
    public class PartyTradeInformation
    {
        /// <summary>
        /// Plain public fields with no validation; PartyTradeInformationParty reads all of them
        /// except clientCountryCode and clientCodeType.
        /// </summary>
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

        /// <summary>
        /// Leaves every field null, which the "" checks in PartyTradeInformationParty treat as set
        /// values.
        /// </summary>
        public PartyTradeInformation()
        { }
        
        /// <summary>
        /// Arguments map one to one, in order, onto the fields of the same name.
        /// </summary>
        public PartyTradeInformation(string ClearedDate, 
            string TimestampInClearingPool, 
            string TimestampInPortfolio,
            string TimestampOutPortfolio,
            string CollateralizationType,
            string CollateralPortfolio,
            string ClientCode,
            string ClientType,
            string ClientCountryCode,
            string ClientCodeType)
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
