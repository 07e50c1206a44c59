/*
 * Data contract for a trade with its product, date, master agreement link, UTI, parties, status
 * and local trade ids. Id, Product, TradeDate, UTI and Status are marked as sort keys.
 */
using System.Runtime.Serialization;
using System.Diagnostics;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("TRADE {Id}")]
  [DataContract(Namespace = "", Name = "trade")]
  public sealed class Trade
  {
    [DataMember(Name = "id")]
    [SortBy(TradeSortBy.Id)]
    public string Id { get; set; }

    [DataMember(Name = "revision")]
    public long Revision { get; set; }

    [DataMember(Name = "product")]
    [SortBy(TradeSortBy.Product)]
    public string Product { get; set; }

    [DataMember(Name = "tradeDate")]
    [SortBy(TradeSortBy.TradeDate)]
    public DateTime TradeDate { get; set; }

    /// <summary>
    /// The master agreement id, UTI and both party fields are omitted from the serialized output
    /// while null.
    /// </summary>
    [DataMember(Name = "masterAgreementId", EmitDefaultValue = false)]
    public string MasterAgreementId { get; set; }

    [DataMember(Name = "uti", EmitDefaultValue = false)]
    [SortBy(TradeSortBy.UTI)]
    public string UTI { get; set; }

    [DataMember(Name = "partyA", EmitDefaultValue = false)]
    public string PartyA { get; set; }

    [DataMember(Name = "partyB", EmitDefaultValue = false)]
    public string PartyB { get; set; }

    [DataMember(Name = "statusDate")]
    public DateTime StatusDate { get; set; }

    /// <summary>
    /// Sent to JSON as the enum member name through StringEnumConverter.
    /// </summary>
    [DataMember(Name = "status")]
    [JsonConverter(typeof(StringEnumConverter))]
    [SortBy(TradeSortBy.Status)]
    public TradeStatus Status { get; set; }

    [DataMember(Name = "hasAttachment")]
    public bool HasAttachment { get; set; }

    /// <summary>
    /// An array of local ids. It has no EmitDefaultValue setting, so a null array is still written.
    /// </summary>
    [DataMember(Name = "localTradeIds")]
    public string[] LocalTradeIds { get; set; }
  }
}
