/*
 * Generic data contract that wraps an array of history entries of type T under the name
 * "histories".
 */
using System.Runtime.Serialization;
using System.Diagnostics;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("HISTORY_LIST {Histories.Length}")]
  [DataContract(Namespace = "", Name = "historyList")]
  internal sealed class HistoryList<T>
  {
    [DataMember(Name = "histories")]
    public T[] Histories { get; set; }
  }
}
