/*
 * Serialized by Json.NET as the EnumMember strings. Values run C14N 0, CYVANO 1, RR 1, Gost3410 2,
 * GostR34102012 3.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace CYVANO.Xml.Documents
{
    [JsonConverter(typeof (StringEnumConverter))]
    public enum XrDocumentCanonicalizerAlgorithm
    {
        [EnumMember(Value = "C14N")] C14N,
        [EnumMember(Value = "CYVANO")]   CYVANO,
        /// <summary>
        /// RR shares CYVANO's value, so comparisons cannot tell them apart.
        /// </summary>
        RR = CYVANO,
        // GOST R 34.10-2001 / 34.10-2012 signing: canonicalized the repository's own way, as RR.
        [EnumMember(Value = "GOST3410")] Gost3410,
        [EnumMember(Value = "GOSTR34102012")] GostR34102012
    }
}
