/*
 * Holds the enumerations for input file kinds and for message action kinds.
 */
namespace CYVANO.Converter.Helpers
{
    internal enum FileType
    {
        CSV = 0,
        XLS = 1
    }
    public enum MessageAction {Undef, Trade, TradeCorr, Amendment, ExecutionStatus, 
        ExecutionStatusCorr, FairValue, FairValueCorr } ;
}
