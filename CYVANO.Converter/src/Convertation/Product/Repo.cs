/*
 * Builds FpML XML fragments for a repo trade from text fields, using namespace prefixes inherited
 * from Namespaces. The constructor fixes party and settlement settings, and the caller then fills
 * the remaining properties, both legs and the collateral before calling the Generate methods.
 * GenerateGeneral yields the product header, and GenerateNearLeg and GenerateFarLeg build one leg
 * each. Only the near leg embeds a collateral valuation, whose assetReference points at the id
 * that GenerateCollateralInstrument writes. No value is reformatted.
 */
using CYVANO.Converter.Helpers;
using System;
using System.Xml.Linq;

namespace CYVANO.Converter.Convertation.Product
{
    public class Repo : Namespaces, ITrade
    {
        #region Interface properties

        /// <summary>
        /// These three can only be set by the constructor, so they stay fixed for the trade's life.
        /// </summary>
        public ProductType Product { get; private set; }
        public string PartyCode { get; private set; }
        public string PartyCodeType { get; private set; }
        #endregion
        /// <summary>
        /// Collateral and both legs start as empty objects, so the Generate methods never find the
        /// holder itself null, but their string members stay null until set.
        /// </summary>
        public RepoCollateral Collateral = new RepoCollateral();
        public RepoLeg NearLeg { get; set; } = new RepoLeg();
        public RepoLeg FarLeg { get; set; } = new RepoLeg();

        public Repo(string partyCode, string partyCodeType, bool mandatorilyClearable, string tradeSettlementType, string tradeSettlementMethod, string collateralizationType, string collateralizationTypeCounterparty)
        {
            Product = ProductType.Repo;

            PartyCode = partyCode;
            PartyCodeType = partyCodeType;
            AgreementDate = String.Empty;
            EffectiveDate = String.Empty;
            // The flag is kept as the lowercase text "true" or "false" because every ITrade field
            // is a string.
            if (mandatorilyClearable)
            {
                MandatorilyClearable = "true";
            }
            else
            {
                MandatorilyClearable = "false";
            }
            TradeSettlementType = tradeSettlementType;
            TradeSettlementMethod = tradeSettlementMethod;
            CollateralizationType = collateralizationType;
            CollateralizationTypeCounterparty = collateralizationTypeCounterparty;
        }
        public string AgreementDate { get; set; }
        public string CollateralizationType { get; set; }
        public string CollateralizationTypeCounterparty { get; set; }
        public string CounterpartyCode { get; set; }
        public string CounterpartyCodeType { get; set; }
        public string CounterpartyCountry { get; set; }
        public string CounterpartyOrganizationType { get; set; }
        public string EffectiveDate { get; set; }
        public string ExecutionDateTime { get; set; }
        public string MandatorilyClearable { get; set; }
        public string MasterAgreementId { get; set; }
        public string PartyClient { get; set; }
        public string PartyClientCountry { get; set; }
        public string PartyClientId { get; set; }
        public string PartyClientIdType { get; set; }
        public string PartyClientType { get; set; }
        public string PartyTradeId { get; set; }
        public string ProductId_CodePFI { get; set; }
        public string ProductId_CodeRelationship { get; set; }
        public string RepositoryTradeId { get; set; }
        public string TradeSettlementMethod { get; set; }
        public string TradeSettlementType { get; set; }
        public string UTI { get; set; }

        public string InitialValue { get; set; }
        public string DayCountFraction { get; set; }
        public XElement[] GenerateGeneral()
        {
            // The elements come in a fixed order: productId, then the rate schedule holding
            // InitialValue, then the day count fraction. A null value gives an empty element
            // rather than an error.
            XElement[] products = new XElement[]
            { 
            new XElement(fpml+"productId", new XAttribute("productIdScheme", "DerivativeСode"), ProductId_CodePFI),
            new XElement(fpmlext+"fixedRateSchedule", new XElement(fpml+"initialValue", InitialValue)),
            new XElement(fpmlext+"dayCountFraction", DayCountFraction)
            };
            return products;
        }
        public XElement GenerateNearLeg()
        {
            return GenerateLeg("spotLeg", "rtsrep:RepoTransactionLeg", NearLeg);
        }
        public XElement GenerateFarLeg()
        {
            return GenerateLeg("forwardLeg", "rtsrep:ForwardRepoTransactionLeg", FarLeg);
        }
        private XElement GenerateLeg(string tagName, string legType, RepoLeg repoLeg)
        {
            // Children are appended in output order: buyer, seller, settlement date, settlement
            // amount, optional collateral, then delivery date. Both party references must be set,
            // since XAttribute rejects a null value.
            XElement leg = new XElement(fpmlext + tagName, new XAttribute(xsi+"type", legType));
            leg.Add(new XElement(fpml+ "buyerPartyReference", new XAttribute("href", repoLeg.BuyerPartyReference)));
            leg.Add(new XElement(fpml + "sellerPartyReference", new XAttribute("href", repoLeg.SellerPartyReference)));
            leg.Add(new XElement(fpmlext + "settlementDate", new XElement(fpml + "adjustableDate", new XElement(fpml + "unadjustedDate", repoLeg.SettlementDate))));
            leg.Add(new XElement(fpml + "settlementAmount", new XElement(fpml + "currency", repoLeg.SettlementAmountCurrency), new XElement(fpml + "amount", repoLeg.SettlementAmount)));
            // Only GenerateNearLeg passes "spotLeg", so collateral appears on the near leg and
            // never on the far leg.
            if (tagName == "spotLeg")
            {
                leg.Add(GenerateCollateral());
            }
            leg.Add(new XElement(rtsrep + "deliveryDate", new XElement(fpml + "adjustableDate", new XElement(fpml + "unadjustedDate", repoLeg.DeliveryDate))));
            return leg;
        }
        public XElement GenerateCollateralInstrument()
        {
            // Collateral.Type becomes the element name, so it must be a valid XML name. For
            // example, Type "bond" and InstrumentId "X1" yield a bond element with id "X1" that
            // wraps an instrumentId of "X1".
            return new XElement(fpml + Collateral.Type, new XAttribute("id", Collateral.InstrumentId),
                new XElement(fpml + "instrumentId", new XAttribute("instrumentIdScheme", ""), Collateral.InstrumentId)
                );
        }
        private XElement GenerateCollateral()
        {
            XElement collateral = new XElement(fpmlext + "collateral", new XAttribute(xsi + "type", "rtsrep:CollateralValuation"));
            // Type picks the valuation fields: bond writes the nominal amount, equity writes the
            // unit count and unit price, and any other value leaves only the asset reference.
            if (Collateral.Type == "bond")
            {
                collateral.Add(new XElement(fpmlext + "nominalAmount", new XElement(fpml+"currency",Collateral.NominalAmountCurrency),new XElement(fpml+"amount",Collateral.NominalAmount)));
            }
            else if (Collateral.Type == "equity")
            {
                collateral.Add(new XElement(fpmlext + "numberOfUnits", Collateral.NumberOfUnits));
                collateral.Add(new XElement(fpmlext + "unitPrice", new XElement(fpml + "currency", Collateral.UnitPriceCurrency), new XElement(fpml + "amount", Collateral.UnitPrice)));
            }
            // The href repeats InstrumentId, the value GenerateCollateralInstrument puts in its id
            // attribute, which links this valuation to that instrument. InstrumentId must
            // therefore not be null.
            collateral.Add(new XElement(fpmlext + "assetReference", new XAttribute("href", Collateral.InstrumentId)));
            return collateral;
        }

    }
    /// <summary>
    /// Holds one leg's values, which are written verbatim, so dates and amounts must already be
    /// formatted.
    /// </summary>
    public class RepoLeg
    {
        public string BuyerPartyReference { get; set; }
        public string SellerPartyReference{ get; set; }
        public string SettlementDate{ get; set; }
        public string SettlementAmount{ get; set; }
        public string SettlementAmountCurrency { get; set; }
        public string DeliveryDate { get; set; }
    }
    /// <summary>
    /// Describes the collateral. Which amount fields GenerateCollateral reads depends on Type.
    /// </summary>
    public class RepoCollateral
    {
        public string Type { get; set; }
        public string InstrumentId { get; set; }
        public string NominalAmount { get; set; }
        public string NominalAmountCurrency { get; set; }
        public string NumberOfUnits { get; set; }
        public string UnitPrice { get; set; }
        public string UnitPriceCurrency { get; set; }
    }
}
