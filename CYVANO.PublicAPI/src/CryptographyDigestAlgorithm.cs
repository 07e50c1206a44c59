using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Алгоритмы при подписании и проверке отчетности.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CryptographyDigestAlgorithm
    {
        /// <summary>SHA1.</summary>
        [EnumMember(Value = "SHA1")]
        SHA1,

        /// <summary>ГОСТ 34.11.</summary>
        [EnumMember(Value = "GOST_3411")]
        GOST_3411,

        /// <summary>ГОСТ Р 34.11-2012, 512 бит.</summary>
        [EnumMember(Value = "GOST_3411_2012_512")]
        GostR34112012_512,
    }
}
