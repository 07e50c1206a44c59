using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI.Implementation
{
    internal abstract class HistoryMessageCollectionBase<T> : MessageCollectionBase<T>, IHistoryMessageCollection<T>
    {
        protected HistoryMessageCollectionBase(HttpClientWrapper http) : base(http)
        {
        }

        public async Task<IReadOnlyList<T>> GetMessageHistoryListAsync(string id,
            CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));

            var url = GetCollectionUrl(id);
            var request = Request.Create(url);
            var response = await Http.GetAsync<HistoryList<T>>(request, cancellationToken);

            return response.Histories;
        }

        public async Task<T> GetMessageHistoryAsync(string id, int historyNumber,
            CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            if (historyNumber < 0)
                throw new ArgumentOutOfRangeException(nameof(historyNumber));

            var url = GetResourceUrl(id, historyNumber);
            var request = Request.Create(url);

            return await Http.GetAsync<T>(request, cancellationToken);
        }

        public async Task<FileContent> GetMessageHistoryXmlAsync(string id, int historyNumber,
            CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            if (historyNumber < 0)
                throw new ArgumentOutOfRangeException(nameof(historyNumber));

            var url = GetXmlResourceUrl(id, historyNumber);
            var request = Request.Create(url);

            return await Http.GetFileAsync(request, cancellationToken);
        }

        public async Task<FileContent> GetMessageHistoryPrintFormAsync(string id, int historyNumber,
            CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            if (historyNumber < 0)
                throw new ArgumentOutOfRangeException(nameof(historyNumber));

            var url = GetPrintFormResourceUrl(id, historyNumber);
            var request = Request.Create(url);

            return await Http.GetFileAsync(request, cancellationToken);
        }

        public async Task<FileContent> GetMessageHistoryAttachmentAsync(string id, int historyNumber,
            CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            if (historyNumber < 0)
                throw new ArgumentOutOfRangeException(nameof(historyNumber));

            var url = GetAttachmentResourceUrl(id, historyNumber);
            var request = Request.Create(url);

            return await Http.GetFileAsync(request, cancellationToken);
        }

        private string GetCollectionUrl(string id)
        {
            return $"{CollectionRootUrl}/{Uri.EscapeDataString(id)}/history";
        }

        private string GetResourceUrl(string id, int historyNumber)
        {
            return $"{CollectionRootUrl}/{Uri.EscapeDataString(id)}/history/{historyNumber}";
        }

        private string GetXmlResourceUrl(string id, int historyNumber)
        {
            return $"{GetResourceUrl(id, historyNumber)}/xml";
        }

        private string GetPrintFormResourceUrl(string id, int historyNumber)
        {
            return $"{GetResourceUrl(id, historyNumber)}/xml-print-form";
        }

        private string GetAttachmentResourceUrl(string id, int historyNumber)
        {
            return $"{GetResourceUrl(id, historyNumber)}/attachment";
        }
    }
}
