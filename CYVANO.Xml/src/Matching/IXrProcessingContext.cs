/*
 * Yes-or-no lookups a message comparison can consult, keyed by repository ids.
 */
namespace CYVANO.Xml.Matching
{
    public interface IXrProcessingContext
    {
        bool HasLetterOfAttorney(string grantorRepositoryId, string agentRepositoryId);
        bool IsReportingAgent(string agentRepositoryId, string partyRepostioryId, string product, string masterAgreementId);
    }
}
