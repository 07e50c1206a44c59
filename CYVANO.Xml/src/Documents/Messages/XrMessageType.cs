/*
 * Message kinds. Undefined comes first, so it is value 0 and the default of an unset field.
 */
namespace CYVANO.Xml.Documents.Messages
{
    public enum XrMessageType
    {
        Undefined,
        LetterOfAttorney,
        LetterOfAttorneyTermination,
        MasterAgreement,
        MasterAgreementAmendment,
        MasterAgreementTermination,
        Trade,
        TradeAmendment,
        ExecutionReport,
        FairValueReport,
        MarginAmountReport,
        Acknowledgement,
        Exception,
        ReportDifference,
        CounterpartyMessageNotification,
        Retract
    }
}
