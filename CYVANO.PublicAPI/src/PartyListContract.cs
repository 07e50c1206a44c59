/*
 * Wraps an array of parties under "parties"; the array-taking constructor stores the given
 * reference as it is.
 */
using System.Runtime.Serialization;


namespace CYVANO.PublicAPI
{
  [DataContract(Namespace = "", Name = "partyList")]
  internal sealed class PartyListContract
  {
    public PartyListContract()
    {
    }

    public PartyListContract(Party[] parties)
    {
      Parties = parties;
    }

    [DataMember(Name = "parties")]
    public Party[] Parties { get; set; }
  }
}
