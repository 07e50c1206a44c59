/*
 * String constants for termination reasons; Closed's text is "Close".
 */
namespace CYVANO.Xml.Documents.Messages
{
    public static class XrInMasterAgreementTerminationReason
    {
        public const string Closed = "Close";
        public const string Withdrawal = "Withdrawal";
    }
}
