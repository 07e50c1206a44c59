/*
 * Data contract for a received message, with its parties, correlation ids, flags and status.
 * SortBy marks on Id, Date, MessageType and Status name its sort keys.
 */
using System.Runtime.Serialization;
using System.Diagnostics;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("INMESSAGE {Id}")]
  [DataContract(Namespace = "", Name = "inMessage")]
  public sealed class IncomingMessage
  {
    [DataMember(Name = "id")]
    [SortBy(IncomingMessageSortBy.Id)]
    public string Id { get; set; }

    [DataMember(Name = "revision")]
    public long Revision { get; set; }

    [DataMember(Name = "date")]
    [SortBy(IncomingMessageSortBy.Date)]
    public DateTime Date { get; set; }

    /// <summary>
    /// These id strings, and the party and type fields below, use EmitDefaultValue = false, so each
    /// is omitted from the serialized output while null.
    /// </summary>
    [DataMember(Name = "messageId", EmitDefaultValue = false)]
    public string MessageId { get; set; }

    [DataMember(Name = "correlationId", EmitDefaultValue = false)]
    public string CorrelationId { get; set; }

    [DataMember(Name = "parentCorrelationId", EmitDefaultValue = false)]
    public string ParentCorrelationId { get; set; }

    /// <summary>
    /// The property name and the wire name differ here: SenderId travels as "sender", and
    /// MessageType below travels as "type".
    /// </summary>
    [DataMember(Name = "sender")]
    public string SenderId { get; set; }

    [DataMember(Name = "partyA", EmitDefaultValue = false)]
    public string PartyA { get; set; }

    [DataMember(Name = "partyB", EmitDefaultValue = false)]
    public string PartyB { get; set; }

    [DataMember(Name = "type", EmitDefaultValue = false)]
    [SortBy(IncomingMessageSortBy.MessageType)]
    public string MessageType { get; set; }

    [DataMember(Name = "isCorrection")]
    public bool IsCorrection { get; set; }

    [DataMember(Name = "isDuplicate")]
    public bool IsDuplicate { get; set; }

    [DataMember(Name = "statusDate")]
    public DateTime StatusDate { get; set; }

    /// <summary>
    /// Serialized to JSON through StringEnumConverter as the enum member name, not as a number.
    /// </summary>
    [DataMember(Name = "status")]
    [JsonConverter(typeof(StringEnumConverter))]
    [SortBy(IncomingMessageSortBy.Status)]
    public IncomingMessageStatus Status { get; set; }

    [DataMember(Name = "hasAttachment")]
    public bool HasAttachment { get; set; }
  }
}
