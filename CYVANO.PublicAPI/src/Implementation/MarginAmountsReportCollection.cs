namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class MarginAmountsReportCollection : HistoryMessageCollectionBase<MarginAmountsReport>,
        IMarginAmountsReportCollection
    {
        private const string BASE_URL = "/api/v1/margin-amounts-reports";

        public MarginAmountsReportCollection(HttpClientWrapper http) : base(http)
        {
        }

        protected override string CollectionRootUrl => BASE_URL;
    }
}
