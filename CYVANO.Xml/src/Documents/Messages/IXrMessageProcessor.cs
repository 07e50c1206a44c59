/*
 * Declares one Handle overload per message class, so a processor receives each message as its
 * concrete type. C# picks the overload at compile time from the argument's static type. A call
 * whose argument is typed only as XrMessage therefore goes to the last overload.
 */
namespace CYVANO.Xml.Documents.Messages
{
    public interface IXrMessageProcessor
    {
        void Handle(XrInExecutionStatus message);
        void Handle(XrInFairValueReport message);
        void Handle(XrInLetterOfAttorney message);
        void Handle(XrInLetterOfAttorneyTermination message);
        void Handle(XrInMarginAmountReport message);
        void Handle(XrInMasterAgreement message);
        void Handle(XrInMasterAgreementAmendment message);
        void Handle(XrInMasterAgreementTermination message);
        void Handle(XrInRetract message);
        void Handle(Trade.XrInTrade message);
        void Handle(Trade.XrInTradeAmendment message);
        void Handle(XrOutAcknowledgement message);
        void Handle(XrOutCounterpartyMessageNotification message);
        void Handle(XrOutException message);
        void Handle(XrMessage message);
    }
}
