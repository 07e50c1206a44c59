/*
 * Data contract linking a party, an agent and a product; the debugger display shows them as party
 * <- agent / product.
 */
using System.Runtime.Serialization;
using System.Diagnostics;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("REPORTING_AGENT {Party} <- {Agent} / {Product}")]
  [DataContract(Namespace = "", Name = "reportingAgent")]
  public sealed class ReportingAgent
  {
    public const string AllProducts = "All";


    [DataMember(Name = "party")]
    public string Party { get; set; }

    [DataMember(Name = "agent")]
    public string Agent { get; set; }

    [DataMember(Name = "product")]
    public string Product { get; set; }
  }
}
