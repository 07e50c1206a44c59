using System;

namespace CYVANO.Converter.Helpers
{
  /// <summary>
  /// Определяет тип действия по описанной логики
  /// </summary>
  public static class MessageActionGet
  {
    /// <summary>
    /// Определяет тип действия по описанной логики
    /// </summary>
    /// <param name="messageAction"> Входной параметр</param>
    public static MessageAction GetAction(string messageAction)
    {
      // Matching ignores case. Any unlisted code gives Undef, which the callers treat as an error.
      // A null argument throws.
      switch (messageAction.ToUpper())
      {
        case "TRADE": return MessageAction.Trade;
        case "TRCORR": return MessageAction.TradeCorr;
        case "AMEND": return MessageAction.Amendment;
        case "EXEC": return MessageAction.ExecutionStatus;
        case "EXECCORR": return MessageAction.ExecutionStatusCorr;
        case "FV": return MessageAction.FairValue;
        case "FVCORR": return MessageAction.FairValueCorr;
        default:
          return MessageAction.Undef;
      }
    }
  }

}
