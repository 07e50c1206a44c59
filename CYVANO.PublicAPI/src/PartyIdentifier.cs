/*
 * One identifier of a party as a type and value pair, shown in the debugger as Type=Value.
 */
using System.Runtime.Serialization;
using System.Diagnostics;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("PARTYID {Type}={Value}")]
  [DataContract(Namespace = "", Name = "partyId")]
  public sealed class PartyIdentifier
  {
    [DataMember(Name = "type")]
    public string Type { get; set; }

    [DataMember(Name = "value")]
    public string Value { get; set; }
  }
}
