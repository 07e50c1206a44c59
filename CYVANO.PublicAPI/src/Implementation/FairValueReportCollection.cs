namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class FairValueReportCollection : HistoryMessageCollectionBase<FairValueReport>,
        IFairValueReportCollection
    {
        private const string BASE_URL = "/api/v1/fair-value-reports";

        public FairValueReportCollection(HttpClientWrapper http) : base(http)
        {
        }

        protected override string CollectionRootUrl => BASE_URL;
    }
}
