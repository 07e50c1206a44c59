/*
 * Binds Trade to the generic history message collection contract.
 */
namespace CYVANO.PublicAPI
{
    public interface ITradeCollection : IHistoryMessageCollection<Trade>
    {
    }
}
