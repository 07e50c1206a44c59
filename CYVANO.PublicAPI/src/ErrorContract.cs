/*
 * Data contract for an error report: a code, a message, the method and resource it concerns, and a
 * request id.
 */
using System.Runtime.Serialization;
using System.Diagnostics;
using Newtonsoft.Json;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("ERROR {Code} {Message} <{Method} {Resource}> [{RequestId}]")]
  [DataContract(Namespace = "", Name = "error")]
  internal sealed class ErrorContract
  {
    public ErrorContract()
    {
    }

    /// <summary>
    /// Fills all five fields in one call; the parameterless constructor serves serializers that set
    /// the properties afterwards.
    /// </summary>
    public ErrorContract(string code, string message, string method, string resource, string requestId)
    {
      Code = code;
      Message = message;
      Method = method;
      Resource = resource;
      RequestId = requestId;
    }

    /// <summary>
    /// DefaultValueHandling.Ignore makes Newtonsoft JSON leave out this property and the other
    /// string properties while they are null, so a partly filled error serializes only the fields
    /// that were set.
    /// </summary>
    [DataMember(Name = "code")]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Code { get; set; }

    [DataMember(Name = "message")]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Message { get; set; }

    [DataMember(Name = "method")]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Method { get; set; }

    [DataMember(Name = "resource")]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Resource { get; set; }

    [DataMember(Name = "requestId")]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string RequestId { get; set; }
  }
}
