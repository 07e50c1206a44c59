/*
 * Data contract for a fair value report. The SortBy marks on Id, TradeId and Status name the
 * fields that serve as sort keys.
 */
using System.Runtime.Serialization;
using System.Diagnostics;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("FAIR_VALUE_REPORT {Id}")]
  [DataContract(Namespace = "", Name = "fairValueReport")]
  public sealed class FairValueReport
  {
    [DataMember(Name = "id")]
    [SortBy(FairValueReportSortBy.Id)]
    public string Id { get; set; }

    [DataMember(Name = "revision")]
    public long Revision { get; set; }

    [DataMember(Name = "tradeId")]
    [SortBy(FairValueReportSortBy.TradeId)]
    public string TradeId { get; set; }

    /// <summary>
    /// EmitDefaultValue = false leaves party out of the serialized output when it is null.
    /// </summary>
    [DataMember(Name = "party", EmitDefaultValue = false)]
    public string Party { get; set; }

    [DataMember(Name = "statusDate")]
    public DateTime StatusDate { get; set; }

    /// <summary>
    /// StringEnumConverter writes the status to JSON as its enum member name, not as a number.
    /// </summary>
    [DataMember(Name = "status")]
    [JsonConverter(typeof(StringEnumConverter))]
    [SortBy(FairValueReportSortBy.Status)]
    public FairValueReportStatus Status { get; set; }

    [DataMember(Name = "hasAttachment")]
    public bool HasAttachment { get; set; }
  }
}
