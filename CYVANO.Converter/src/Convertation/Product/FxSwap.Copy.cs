/*
 * Holds an FX swap trade: party and reporting attributes exposed through the ITrade members, plus
 * two legs that callers fill in before asking for XML. GenerateNearLeg and GenerateFarLeg each
 * hand one leg to GenerateLeg. GenerateLeg emits the exchanged currencies, dealt currency, value
 * dates and exchange rate in that fixed order, delegating the nested parts to
 * GenerateExchangedCurrency and GenerateExchangeRate. All leg values are strings written as given.
 */
using CYVANO.Converter.Helpers;
using System;
using System.Xml.Linq;

namespace CYVANO.Converter.Convertation.Product
{
    public class FxSwap : Namespaces, ITrade
    {
        /// <summary>
        /// Set to ProductType.FxSwap by the constructor and read-only from outside the class.
        /// </summary>
        public ProductType Product { get; private set; }

        /// <summary>
        /// Both legs start null and must be assigned before GenerateNearLeg or GenerateFarLeg is
        /// called, otherwise GenerateLeg fails on its first member access.
        /// </summary>
        public FxSwapLeg nearLeg;
        public FxSwapLeg farLeg;

        #region Интерфейс ITrade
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
        #endregion




        #region Конструкторы
        /// <summary>
        /// Sets the product type, the party code and code type, and the settlement and collateral
        /// values. AgreementDate and EffectiveDate start empty, while every other settable property
        /// stays null until assigned.
        /// </summary>
        public FxSwap(string partyCode, string partyCodeType,
            bool mandatorilyClearable, string tradeSettlementType, string tradeSettlementMethod, 
            string collateralizationType, string collateralizationTypeCounterparty)
        {
            this.Product = ProductType.FxSwap;

            this.PartyCode = partyCode;
            this.PartyCodeType = partyCodeType;

            this.AgreementDate = string.Empty;
            this.EffectiveDate = string.Empty;

            // The flag is stored as the text "true" or "false", the same text form the row
            // converter writes for this value.
            if (mandatorilyClearable) this.MandatorilyClearable = "true"; else this.MandatorilyClearable = "false";
            this.TradeSettlementType = tradeSettlementType;
            this.TradeSettlementMethod = tradeSettlementMethod;
            this.CollateralizationType = collateralizationType;
            this.CollateralizationTypeCounterparty = collateralizationTypeCounterparty;
        }
        #endregion



        public XElement GenerateNearLeg()
        {
            return GenerateLeg("nearLeg", this.nearLeg);
        }
        public XElement GenerateFarLeg()
        {
            return GenerateLeg("farLeg", this.farLeg);
        }

        /// <summary>
        /// Builds one leg element named by tagName. exchangedCurrency1, exchangedCurrency2 and
        /// exchangeRate must be non-null, while null string fields just produce empty elements
        /// because XElement ignores null content.
        /// </summary>
        private XElement GenerateLeg(string tagName, FxSwapLeg leg)
        {
            XElement nearLegElement = new XElement(Namespaces.fpml + tagName);
            nearLegElement.Add(GenerateExchangedCurrency("exchangedCurrency1", leg.exchangedCurrency1));
            nearLegElement.Add(GenerateExchangedCurrency("exchangedCurrency2", leg.exchangedCurrency2));
            nearLegElement.Add(new XElement(Namespaces.fpml + "dealtCurrency", leg.dealtCurrency));
            nearLegElement.Add(new XElement(Namespaces.fpml + "currency1ValueDate", leg.currency1ValueDate));
            nearLegElement.Add(new XElement(Namespaces.fpml + "currency2ValueDate", leg.currency2ValueDate));
            nearLegElement.Add(GenerateExchangeRate(leg.exchangeRate));
            return nearLegElement;
        }

        /// <summary>
        /// Party references are written as href attributes, so a null payerParty or receiverParty
        /// throws ArgumentNullException from XAttribute. The currency and amount go into a nested
        /// paymentAmount element.
        /// </summary>
        private XElement GenerateExchangedCurrency(string tagName, FxSwapExchangedCurrency exchangedCurrency)
        {
            XElement exchangedCurrencyElement = new XElement(Namespaces.fpml + tagName);
            exchangedCurrencyElement.Add(new XElement(Namespaces.fpml + "payerPartyReference",
                new XAttribute("href", exchangedCurrency.payerParty)));
            exchangedCurrencyElement.Add(new XElement(Namespaces.fpml + "receiverPartyReference",
                new XAttribute("href", exchangedCurrency.receiverParty)));
            exchangedCurrencyElement.Add(new XElement(Namespaces.fpml + "paymentAmount",
                new XElement(Namespaces.fpml + "currency",
                    exchangedCurrency.paymentAmountCurrency),
                new XElement(Namespaces.fpml + "amount",
                    exchangedCurrency.paymentAmount)
                    ));
            return exchangedCurrencyElement;
        }

        /// <summary>
        /// Wraps currency1, currency2 and quoteBasis in quotedCurrencyPair, with rate following it
        /// as a sibling inside exchangeRate.
        /// </summary>
        private XElement GenerateExchangeRate(FxSwapExchangeRate exchangeRate)
        {
            XElement exchangeRateElement = new XElement(Namespaces.fpml + "exchangeRate");
            exchangeRateElement.Add(new XElement(Namespaces.fpml + "quotedCurrencyPair",
                new XElement(Namespaces.fpml + "currency1", exchangeRate.currency1),
                new XElement(Namespaces.fpml + "currency2", exchangeRate.currency2),
                new XElement(Namespaces.fpml + "quoteBasis", exchangeRate.quoteBasis)
                ));
            exchangeRateElement.Add(new XElement(Namespaces.fpml + "rate", exchangeRate.rate));

            return exchangeRateElement;
        }
    }
}
