/*
 * Data contract for a margin amounts report tied to a portfolio. Id, RegisteredDate and Status
 * carry SortBy marks that name the sort keys.
 */
using System.Runtime.Serialization;
using System.Diagnostics;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("MARGIN_AMOUNTS_REPORT {Id}")]
  [DataContract(Namespace = "", Name = "marginAmountsReport")]
  public sealed class MarginAmountsReport
  {
    [DataMember(Name = "id")]
    [SortBy(MarginAmountsReportSortBy.Id)]
    public string Id { get; set; }

    [DataMember(Name = "revision")]
    public long Revision { get; set; }

    [DataMember(Name = "portfolio")]
    public string Portfolio { get; set; }

    [DataMember(Name = "registeredDate")]
    [SortBy(MarginAmountsReportSortBy.RegisteredDate)]
    public DateTime RegisteredDate { get; set; }

    /// <summary>
    /// Only party sets EmitDefaultValue = false in this class, so it alone is dropped from the
    /// serialized output when null; portfolio is written even if it is null.
    /// </summary>
    [DataMember(Name = "party", EmitDefaultValue = false)]
    public string Party { get; set; }

    [DataMember(Name = "statusDate")]
    public DateTime StatusDate { get; set; }

    /// <summary>
    /// Written to JSON as the enum member name through StringEnumConverter.
    /// </summary>
    [DataMember(Name = "status")]
    [JsonConverter(typeof(StringEnumConverter))]
    [SortBy(MarginAmountsReportSortBy.Status)]
    public MarginAmountsReportStatus Status { get; set; }

    [DataMember(Name = "hasAttachment")]
    public bool HasAttachment { get; set; }
  }
}
