/*
 * Binds MasterAgreement to the generic history message collection contract.
 */
namespace CYVANO.PublicAPI
{
    public interface IMasterAgreementCollection : IHistoryMessageCollection<MasterAgreement>
    {
    }
}
