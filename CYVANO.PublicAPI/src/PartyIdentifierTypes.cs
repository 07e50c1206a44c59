/*
 * String codes for party identifier types, passed as identifierType to FindPartyAsync, where REP
 * is the default.
 */
using System;
using System.Diagnostics;

namespace CYVANO.PublicAPI
{
    public static class PartyIdentifierTypes
    {
        public const string REP = "REP";
        public const string ITN = "ITN";
        public const string PSRN = "PSRN";
        public const string TRRC = "TRRC";
        public const string SWIFT = "SWIFT";
        public const string RTRS = "RTRS";
        public const string BLMRG = "BLMRG";
        public const string LEI = "LEI";
        public const string INILA = "INILA";
        public const string PASS = "PASS";

        /// <summary>
        /// Because this attribute class is Conditional, a use of it is kept in metadata only when
        /// ENABLE_ATTRIBUTE is defined in the compilation that applies it.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field)]
        [Conditional("ENABLE_ATTRIBUTE")]
        private sealed class IdentifierTypeAttribute : Attribute
        {
            public IdentifierTypeAttribute(string description)
            {
                Description = description;
            }

            public string Description { get; }
        }
    }
}
