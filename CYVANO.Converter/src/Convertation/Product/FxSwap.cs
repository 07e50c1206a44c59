/*
 * Models an FX swap trade as flat string properties plus two legs, and turns each leg into an FpML
 * nearLeg or farLeg element. The constructor fixes the product type, the party code and the
 * clearing flag, stored as text. The leg fields must be assigned afterwards, because
 * GenerateNearLeg and GenerateFarLeg read them directly through the shared GenerateLeg.
 * GenerateLeg in turn calls the currency and rate builders. Values are written as given, without
 * parsing or reformatting.
 */
using System;
using System.Xml.Linq;

namespace CYVANO.Converter.Convertation.Product
{
    /// <summary>
    /// fpml below is not declared here; it is reached through the Namespaces base.
    /// </summary>
    public class FxSwap : Namespaces, ITrade
    {
        /// <summary>
        /// Product, PartyCode and PartyCodeType have private setters, so only the constructor sets
        /// them; callers may change every other property.
        /// </summary>
        public ProductType Product { get; private set; }
        public string PartyCode { get; private set; }
        public string PartyCodeType { get; private set; }
        public string ProductId_CodePFI { get; set; }
        public string ProductId_CodeRelationship { get; set; }
        public string UTI { get; set; }
        public string CounterpartyCode { get; set; }
        public string CounterpartyCodeType { get; set; }
        public string CounterpartyCountry { get; set; }
        public string CounterpartyOrganizationType { get; set; }
        public string PartyClientId { get; set; }
        public string PartyClientIdType { get; set; }
        public string PartyClient { get; set; }
        public string PartyClientCountry { get; set; }
        public string PartyClientType { get; set; }
        /// <summary>
        /// These start empty from the constructor; other string properties without constructor
        /// arguments stay null until assigned.
        /// </summary>
        public string AgreementDate { get; set; }
        public string EffectiveDate { get; set; }
        public string RepositoryTradeId { get; set; }
        public string PartyTradeId { get; set; }
        public string ExecutionDateTime { get; set; }
        public string MandatorilyClearable { get; set; }
        public string TradeSettlementType { get; set; }
        public string TradeSettlementMethod { get; set; }
        public string CollateralizationType { get; set; }
        public string CollateralizationTypeCounterparty { get; set; }
        public string MasterAgreementId { get; set; }

        /// <summary>
        /// Not set by the constructor. If a leg is left null, its Generate method throws when
        /// GenerateLeg reads leg.exchangedCurrency1.
        /// </summary>
        public FxSwapLeg nearLeg;
        public FxSwapLeg farLeg;

        public FxSwap(string partyCode, string partyCodeType,
            bool mandatorilyClearable, string tradeSettlementType, string tradeSettlementMethod,
            string collateralizationType, string collateralizationTypeCounterparty)
        {
            Product = ProductType.FxSwap;
            
            PartyCode = partyCode;
            PartyCodeType = partyCodeType;
            AgreementDate = string.Empty;
            EffectiveDate = string.Empty;

            // The flag is kept as text: true becomes "true" and false becomes "false".
            if (mandatorilyClearable) MandatorilyClearable = "true"; else MandatorilyClearable = "false";
            TradeSettlementType = tradeSettlementType;
            TradeSettlementMethod = tradeSettlementMethod;
            CollateralizationType = collateralizationType;
            CollateralizationTypeCounterparty = collateralizationTypeCounterparty;
        }

        public XElement GenerateNearLeg()
        {
            return GenerateLeg("nearLeg", nearLeg);
        }

        public XElement GenerateFarLeg()
        {
            return GenerateLeg("farLeg", farLeg);
        }

        /// <summary>
        /// Emits the leg's children in a fixed order: both exchanged currencies, dealtCurrency,
        /// both value dates, then exchangeRate.
        /// </summary>
        private XElement GenerateLeg(string tagName, FxSwapLeg leg)
        {
            XElement result = new XElement(fpml + tagName);

            result.Add(GenerateExchangedCurrency("exchangedCurrency1", leg.exchangedCurrency1));
            result.Add(GenerateExchangedCurrency("exchangedCurrency2", leg.exchangedCurrency2));
            result.Add(new XElement(fpml + "dealtCurrency", leg.dealtCurrency));
            result.Add(new XElement(fpml + "currency1ValueDate", leg.currency1ValueDate));
            result.Add(new XElement(fpml + "currency2ValueDate", leg.currency2ValueDate));
            result.Add(GenerateExchangeRate(leg.exchangeRate));

            return result;
        }

        /// <summary>
        /// Payer and receiver are written as href attributes of the reference elements rather than
        /// as text. The amount is nested under paymentAmount, with currency first.
        /// </summary>
        private XElement GenerateExchangedCurrency(string tagName, FxSwapExchangedCurrency exchangedCurrency)
        {
            XElement result = new XElement(fpml + tagName);

            result.Add(new XElement(fpml + "payerPartyReference", new XAttribute("href", exchangedCurrency.payerParty)));
            result.Add(new XElement(fpml + "receiverPartyReference", new XAttribute("href", exchangedCurrency.receiverParty)));
            result.Add(new XElement(fpml + "paymentAmount",
                new XElement(fpml + "currency", exchangedCurrency.paymentAmountCurrency),
                new XElement(fpml + "amount", exchangedCurrency.paymentAmount)));

            return result;
        }

        /// <summary>
        /// The currency pair and quote basis are grouped under quotedCurrencyPair, followed by rate
        /// at the same level.
        /// </summary>
        private XElement GenerateExchangeRate(FxSwapExchangeRate exchangeRate)
        {
            XElement result = new XElement(fpml + "exchangeRate");

            result.Add(new XElement(fpml + "quotedCurrencyPair",
                new XElement(fpml + "currency1", exchangeRate.currency1),
                new XElement(fpml + "currency2", exchangeRate.currency2),
                new XElement(fpml + "quoteBasis", exchangeRate.quoteBasis)));

            result.Add(new XElement(fpml + "rate", exchangeRate.rate));

            return result;
        }
    }

    /// <summary>
    /// Data for one leg. GenerateLeg reads every field, so a null exchanged currency or exchange
    /// rate throws there.
    /// </summary>
    public class FxSwapLeg
    {
        public FxSwapExchangedCurrency exchangedCurrency1;
        public FxSwapExchangedCurrency exchangedCurrency2;
        public string dealtCurrency;
        public string currency1ValueDate;
        public string currency2ValueDate;
        public FxSwapExchangeRate exchangeRate;
    }

    /// <summary>
    /// Payer and receiver values end up as href attributes; the amount stays a string and is
    /// written unchanged.
    /// </summary>
    public class FxSwapExchangedCurrency
    {
        public string payerParty;
        public string receiverParty;
        public string paymentAmountCurrency;
        public string paymentAmount;
    }

    /// <summary>
    /// Read only by GenerateExchangeRate, which writes all four values as element text without
    /// conversion.
    /// </summary>
    public class FxSwapExchangeRate
    {
        public string currency1;
        public string currency2;
        public string quoteBasis;
        public string rate;
    }
}
