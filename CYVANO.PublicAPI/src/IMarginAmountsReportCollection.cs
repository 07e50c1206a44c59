/*
 * Binds MarginAmountsReport to the generic history message collection contract.
 */
namespace CYVANO.PublicAPI
{
    public interface IMarginAmountsReportCollection : IHistoryMessageCollection<MarginAmountsReport>
    {
    }
}
