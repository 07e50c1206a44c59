using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace CYVANO.Xml.Documents
{
    /// <summary>
    /// Serialized to JSON as the EnumMember text instead of the number.
    /// </summary>
    [JsonConverter(typeof (StringEnumConverter))]
    public enum XrDocumentCanonicalizerAlgorithm
    {
        [EnumMember(Value = "C14N")] C14N,
        [EnumMember(Value = "CYVANO")]   CYVANO 
    }
}
