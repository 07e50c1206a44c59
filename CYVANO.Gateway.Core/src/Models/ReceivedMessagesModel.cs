using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CYVANO.Gateway.Data.MessagesDb;
using CYVANO.Gateway.Filters;
using CYVANO.Gateway.Interfaces;

namespace CYVANO.Gateway.Models
{
    /// <summary>
    /// The received list: messages from the repository. The service writes the table (and the
    /// message files into the received folder) and tells this list through AddOrUpdateAsync.
    /// </summary>
    public class ReceivedMessagesModel : MessagesModelBase<ReceivedMessage>
    {
        private IService _service;

        public ReceivedMessageFilter Filter { get; }

        public ReceivedMessagesModel(MessagesDbTools messagesDbTools, ServiceModel serviceModel, IServiceWindow serviceWindow)
            : base(messagesDbTools, serviceModel, serviceWindow)
        {
            Filter = new ReceivedMessageFilter(this);
        }

        /// <summary>
        /// The service that GetAllMessages and the downloads ask; ServiceWindow sets it on Start.
        /// </summary>
        public void SetService(IService service)
        {
            _service = service;
        }

        protected override string Folder => _serviceModel.InFolder;

        protected override string CsvName => "ReceivedMessages";

        protected override string[] CsvHeader => new[] { "Id", "RepositoryId", "SentMessageId", "Type", "ContentType", "DateTime", "Details" };

        protected override object[] CsvValues(ReceivedMessage m) => new object[] { m.Id, m.RepositoryId, m.SentMessageId, m.Type, m.ContentType, m.DateTime, m.Details };

        protected override string XmlFileName(ReceivedMessage message) => message.RepositoryId + ".xml";

        /// <summary>
        /// A file already in the folder (the service keeps replies there) is kept; else the
        /// repository gives the XML.
        /// </summary>
        protected override async Task<string> GetXmlAsync(ReceivedMessage message, string path)
        {
            if (File.Exists(path))
            {
                return null;
            }

            if (_service == null)
            {
                _serviceWindow.AddNewServiceMessage($"Start the service to download message {message.RepositoryId}.", ServiceMessageType.Error);
                return null;
            }

            return await _service.GetReceivedMessageXmlAsync(message.RepositoryId);
        }

        protected override List<ReceivedMessage> Load(MessagesDb db)
        {
            return db.ReceivedMessages.OrderByDescending(m => m.Id).ToList().Select(ToRow).ToList();
        }

        private static ReceivedMessage ToRow(Data.MessagesDb.ReceivedMessage m)
        {
            return new ReceivedMessage
            {
                Id = m.Id,
                DateTime = m.DateTime,
                RepositoryId = m.RepositoryId,
                SentMessageId = m.SentMessageId,
                Type = m.Type,
                ContentType = m.ContentType,
                Details = m.Details
            };
        }

        protected override bool IsShown(ReceivedMessage m)
        {
            return Matches(Filter.IdOrTypeOrContent, m.Id, m.RepositoryId, m.Type, m.ContentType, m.Details)
                && InPeriod(m.DateTime, Filter.StartDate, Filter.EndDate);
        }

        public override void ClearFilters()
        {
            Filter.IdOrTypeOrContent = null;
            Filter.StartDate = null;
            Filter.EndDate = null;
        }

        /// <summary>
        /// Has the service read the repository's out-messages again, then reads the table again.
        /// </summary>
        public override async Task GetAllMessages()
        {
            if (_service == null)
            {
                _serviceWindow.AddNewServiceMessage("Start the service to get all messages.", ServiceMessageType.Error);
                return;
            }

            await _service.GetAllReceivedMessagesAsync();
            await InitAsync();
        }

        /// <summary>
        /// Shows a row the service has inserted or changed in the table; from any thread.
        /// </summary>
        public Task AddOrUpdateAsync(Data.MessagesDb.ReceivedMessage message)
        {
            return OnDispatcherAsync(() => AddOrReplace(ToRow(message)));
        }
    }
}
