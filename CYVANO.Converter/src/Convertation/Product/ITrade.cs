/*
 * Defines the text-valued trade fields that a converter reads to build FpML output, with Product
 * naming the concrete trade kind behind them. Every member is a read-only string getter, so flags,
 * dates and amounts must already be formatted as text. Fields above the repo group are shared by
 * all products, and the remaining ones depend on the product.
 */
using System;

namespace CYVANO.Converter.Convertation.Product
{
    /// <summary>
    /// The explicit values 0 and 1 fix the numeric form of each product kind.
    /// </summary>
    public enum ProductType { FxSwap = 0, Repo = 1 }

    public interface ITrade
    {
        ProductType Product { get; }

        // Общие FpML поля
        string ProductId_CodePFI { get; } // productId
        string ProductId_CodeRelationship { get; }
        string UTI { get; }
        string PartyCode { get; }
        string PartyCodeType { get; }
        string CounterpartyCode { get; }
        string CounterpartyCodeType { get; }
        string CounterpartyCountry { get; }
        string CounterpartyOrganizationType { get; }
        string PartyClientIdType { get; }
        string PartyClientId { get; }
        string PartyClient { get; }
        string PartyClientType { get; }
        string PartyClientCountry { get; }

        // Поля зависящие от продукта
        // Repo
        string AgreementDate { get; }
        string EffectiveDate { get; }
        string RepositoryTradeId { get; }
        string PartyTradeId { get; }
        string ExecutionDateTime { get; }
        string MandatorilyClearable { get; }
        string TradeSettlementType { get; }
        string TradeSettlementMethod { get; }
        string CollateralizationType { get; }
        string CollateralizationTypeCounterparty { get; }
        string MasterAgreementId { get; }
    }
}
