namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class TradeCollection : HistoryMessageCollectionBase<Trade>, ITradeCollection
    {
        private const string BASE_URL = "/api/v1/registered-trades";

        public TradeCollection(HttpClientWrapper http) : base(http)
        {
        }

        protected override string CollectionRootUrl => BASE_URL;
    }
}
