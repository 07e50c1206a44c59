/*
 * Data contract for a master agreement between two parties, with its dates, type, version, status
 * and the reporting agents attached to it. Id, RegisteredDate and Status are marked as sort keys.
 */
using System.Runtime.Serialization;
using System.Diagnostics;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("MASTER_AGREEMENT {Id}")]
  [DataContract(Namespace = "", Name = "masterAgreement")]
  public sealed class MasterAgreement
  {
    [DataMember(Name = "id")]
    [SortBy(MasterAgreementSortBy.Id)]
    public string Id { get; set; }

    [DataMember(Name = "revision")]
    public long Revision { get; set; }

    /// <summary>
    /// The two party fields are left out of the serialized output when null.
    /// </summary>
    [DataMember(Name = "partyA", EmitDefaultValue = false)]
    public string PartyA { get; set; }

    [DataMember(Name = "partyB", EmitDefaultValue = false)]
    public string PartyB { get; set; }

    [DataMember(Name = "registeredDate")]
    [SortBy(MasterAgreementSortBy.RegisteredDate)]
    public DateTime RegisteredDate { get; set; }

    [DataMember(Name = "masterAgreementDate")]
    public DateTime MasterAgreementDate { get; set; }

    /// <summary>
    /// Nullable, so an agreement without a termination date holds null instead of
    /// DateTime.MinValue.
    /// </summary>
    [DataMember(Name = "terminationDate")]
    public DateTime? TerminationDate { get; set; }

    [DataMember(Name = "masterAgreementType")]
    public string MasterAgreementType { get; set; }

    [DataMember(Name = "masterAgreementVersion")]
    public string MasterAgreementVersion { get; set; }

    [DataMember(Name = "statusDate")]
    public DateTime StatusDate { get; set; }

    /// <summary>
    /// Serialized to JSON as the enum member name through StringEnumConverter.
    /// </summary>
    [DataMember(Name = "status")]
    [JsonConverter(typeof(StringEnumConverter))]
    [SortBy(MasterAgreementSortBy.Status)]
    public MasterAgreementStatus Status { get; set; }

    /// <summary>
    /// Each ReportingAgent links a party, an agent and a product.
    /// </summary>
    [DataMember(Name = "reportingAgents")]
    public ReportingAgent[] ReportingAgents { get; set; }

    [DataMember(Name = "hasAttachment")]
    public bool HasAttachment { get; set; }
  }
}
