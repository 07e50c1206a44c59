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
    /// The sent list: messages posted to the repository, with their statuses. The service writes
    /// the table and tells this list through AddOrUpdateAsync.
    /// </summary>
    public class SentMessagesModel : MessagesModelBase<SentMessage>
    {
        private IService _service;

        public SentMessageFilter Filter { get; }

        public SentMessagesModel(MessagesDbTools messagesDbTools, ServiceModel serviceModel, IServiceWindow serviceWindow)
            : base(messagesDbTools, serviceModel, serviceWindow)
        {
            Filter = new SentMessageFilter(this);
        }

        /// <summary>
        /// The service that GetAllMessages and the downloads ask; ServiceWindow sets it on Start.
        /// </summary>
        public void SetService(IService service)
        {
            _service = service;
        }

        protected override string Folder => _serviceModel.SentFolder;

        protected override string CsvName => "SentMessages";

        protected override string[] CsvHeader => new[] { "Id", "RepositoryId", "UserId", "UTI", "Type", "DateTime", "CurrentStatus", "CurrentStatusDateTime" };

        protected override object[] CsvValues(SentMessage m) => new object[] { m.Id, m.RepositoryId, m.UserId, m.UTI, m.Type, m.DateTime, m.CurrentStatus, m.CurrentStatusDateTime };

        protected override string XmlFileName(SentMessage message) => message.RepositoryId + ".xml";

        /// <summary>
        /// A file already in the folder is kept; else the repository gives the XML.
        /// </summary>
        protected override async Task<string> GetXmlAsync(SentMessage message, string path)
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

            return await _service.GetSentMessageXmlAsync(message.RepositoryId);
        }

        protected override List<SentMessage> Load(MessagesDb db)
        {
            return db.SentMessages.OrderByDescending(m => m.Id).ToList().Select(ToRow).ToList();
        }

        private static SentMessage ToRow(Data.MessagesDb.SentMessage m)
        {
            return new SentMessage
            {
                Id = m.Id,
                DateTime = m.DateTime,
                RepositoryId = m.RepositoryId,
                UserId = m.UserId,
                ReceivedMessageId = m.ReceivedMessageId,
                Type = m.Type,
                CurrentStatus = m.CurrentStatus,
                CurrentStatusDateTime = m.CurrentStatusDateTime,
                UTI = m.UTI
            };
        }

        protected override bool IsShown(SentMessage m)
        {
            return Matches(Filter.IdOrStatus, m.Id, m.RepositoryId, m.UserId, m.UTI, m.CurrentStatus)
                && InPeriod(m.DateTime, Filter.StartSentDate, Filter.EndSentDate);
        }

        public override void ClearFilters()
        {
            Filter.IdOrStatus = null;
            Filter.StartSentDate = null;
            Filter.EndSentDate = null;
        }

        /// <summary>
        /// Has the service read the repository's in-messages again, then reads the table again.
        /// </summary>
        public override async Task GetAllMessages()
        {
            if (_service == null)
            {
                _serviceWindow.AddNewServiceMessage("Start the service to get all messages.", ServiceMessageType.Error);
                return;
            }

            await _service.GetAllSentMessagesAsync();
            await InitAsync();
        }

        /// <summary>
        /// Shows a row the service has inserted or changed (status, reply, UTI) in the table; from
        /// any thread.
        /// </summary>
        public Task AddOrUpdateAsync(Data.MessagesDb.SentMessage message)
        {
            return OnDispatcherAsync(() => AddOrReplace(ToRow(message)));
        }
    }
}
