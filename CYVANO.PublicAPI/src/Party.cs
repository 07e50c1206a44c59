/*
 * Data contract for a party with short and full names, each in an En and a Ru variant, plus a
 * non-reporting flag and its identifiers. The debugger display shows the two short names.
 */
using System.Runtime.Serialization;
using System.Diagnostics;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("PARTY {ShortNameEn} {ShortNameRu}")]
  [DataContract(Namespace = "", Name = "party")]
  public sealed class Party
  {
    [DataMember(Name = "id")]
    public int Id { get; set; }

    [DataMember(Name = "shortNameEn")]
    public string ShortNameEn { get; set; }

    [DataMember(Name = "shortNameRu")]
    public string ShortNameRu { get; set; }

    [DataMember(Name = "fullNameEn")]
    public string FullNameEn { get; set; }

    [DataMember(Name = "fullNameRu")]
    public string FullNameRu { get; set; }

    [DataMember(Name = "isNonReportingParty")]
    public bool IsNonReportingParty { get; set; }

    /// <summary>
    /// Each entry is a PartyIdentifier holding a type and value pair.
    /// </summary>
    [DataMember(Name = "identifiers")]
    public PartyIdentifier[] Identifiers { get; set; }
  }
}
