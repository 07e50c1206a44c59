namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class MasterAgreementCollection : HistoryMessageCollectionBase<MasterAgreement>,
        IMasterAgreementCollection
    {
        private const string BASE_URL = "/api/v1/master-agreements";

        public MasterAgreementCollection(HttpClientWrapper http) : base(http)
        {
        }

        protected override string CollectionRootUrl => BASE_URL;
    }
}
