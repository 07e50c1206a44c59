/*
 * Describes an outgoing message as a data contract with fixed camel-case wire names, and tags the
 * Id, Date and MessageType properties with keys from OutgoingMessageSortBy.
 */
using System.Runtime.Serialization;
using System.Diagnostics;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("OUT_MESSAGE {Id}")]
  [DataContract(Namespace = "", Name = "outMessage")]
  public sealed class OutgoingMessage
  {
    [DataMember(Name = "id")]
    [SortBy(OutgoingMessageSortBy.Id)]
    public string Id { get; set; }

    [DataMember(Name = "revision")]
    public long Revision { get; set; }

    [DataMember(Name = "date")]
    [SortBy(OutgoingMessageSortBy.Date)]
    public DateTime Date { get; set; }

    /// <summary>
    /// Wire name "inReplyTo"; holds the repository id of the incoming message answered.
    /// </summary>
    [DataMember(Name = "inReplyTo")]
    public string IncomingMessageRepositoryId { get; set; }

    [DataMember(Name = "receiver")]
    public string ReceiverId { get; set; }

    /// <summary>
    /// EmitDefaultValue = false leaves this member out of the serialized output when MessageType is
    /// null; the other members here keep the default and are always written.
    /// </summary>
    [DataMember(Name = "type", EmitDefaultValue = false)]
    [SortBy(OutgoingMessageSortBy.MessageType)]
    public string MessageType { get; set; }

    [DataMember(Name = "hasAttachment")]
    public bool HasAttachment { get; set; }
  }
}
