/*
 * Maps the short action codes used in file and sheet names to MessageAction values.
 */
using CYVANO.Converter.Interfaces;
using System;

namespace CYVANO.Converter.Helpers
{
    public static class MessageActionGet
    {
        /// <summary>
        /// Matching ignores case, so "trcorr" gives TradeCorr. Seven codes are known, and anything
        /// else, including the empty string, gives Undef.
        /// </summary>
        public static MessageAction GetAction(string messageAction)
        {
           switch (messageAction.ToUpper())
            {
                case "TRADE": return MessageAction.Trade;
                case "TRCORR": return MessageAction.TradeCorr;
                case "AMEND": return MessageAction.Amendment;
                case "EXEC": return MessageAction.ExecutionStatus;
                case "EXECCORR": return MessageAction.ExecutionStatusCorr;
                case "FV": return MessageAction.FairValue;
                case "FVCORR": return MessageAction.FairValueCorr;
            }

           return MessageAction.Undef;
        }
    }
}
