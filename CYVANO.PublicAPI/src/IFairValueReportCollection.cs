/*
 * Binds FairValueReport to the generic history message collection contract.
 */
namespace CYVANO.PublicAPI
{
    public interface IFairValueReportCollection : IHistoryMessageCollection<FairValueReport>
    {
    }
}
