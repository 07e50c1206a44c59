/*
 * Keeps the draft list in step with the DraftMessages table. Load reads every row, newest first,
 * into list items, and IsShown applies Filter to them. The post, delete and copy actions work on
 * the checked drafts and write the database before they change the list. Posting goes through the
 * window's running service one draft at a time, and a draft is marked sent only after its post has
 * returned. Calls from other threads reach the list through OnDispatcherAsync:
 * UpdateXmlModelMessage waits on it and AddAsync returns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using LinqToDB;
using CYVANO.Gateway.Data.MessagesDb;
using CYVANO.Gateway.Filters;
using CYVANO.Gateway.Interfaces;

namespace CYVANO.Gateway.Models
{
    /// <summary>
    /// The draft list: drafts made in the browser (XmlController) or copied here, sent on demand.
    /// XmlController writes the database itself and then only tells this list.
    /// </summary>
    public class DraftMessagesModel : MessagesModelBase<DraftMessage>
    {
        /// <summary>
        /// local-name() ignores namespaces, so the header's messageId is found whatever namespace
        /// or prefix the draft uses. The first match in document order is taken.
        /// </summary>
        private const string MessageIdXPath = "//*[local-name()='header']/*[local-name()='messageId']";

        public DraftMessageFilter Filter { get; }

        public DraftMessagesModel(MessagesDbTools messagesDbTools, ServiceModel serviceModel, IServiceWindow serviceWindow)
            : base(messagesDbTools, serviceModel, serviceWindow)
        {
            // The filter is given the model. ClearFilters resets its four criteria to null, and a
            // null criterion no longer restricts the list.
            Filter = new DraftMessageFilter(this);
        }

        protected override string Folder => _serviceModel.DraftFolder;

        protected override string CsvName => "DraftMessages";

        protected override string[] CsvHeader => new[] { "Id", "UserId", "FileName", "PacketName", "Type", "DateTime", "IsSent", "ValidationErrors" };

        protected override object[] CsvValues(DraftMessage m) => new object[] { m.Id, m.UserId, m.FileName, m.PacketName, m.Type, m.DateTime, m.IsSent, m.ValidationErrors };

        protected override string XmlFileName(DraftMessage message) => message.FileName;

        protected override Task<string> GetXmlAsync(DraftMessage message, string path) => Task.FromResult(message.XmlContent);

        protected override List<DraftMessage> Load(MessagesDb db)
        {
            // ToList runs the query first, so the rows, ordered by descending Id (newest insert
            // first), are mapped to list items in memory.
            return db.DraftMessages.OrderByDescending(m => m.Id).ToList().Select(m => new DraftMessage
            {
                Id = m.Id,
                FileName = m.FileName,
                DateTime = m.DateTime,
                PacketName = m.PacketName,
                Type = m.Type,
                UserId = m.UserId,
                ValidationErrors = m.ValidationErrors,
                XmlContent = m.XmlContent,
                IsSent = m.IsSent
            }).ToList();
        }

        protected override bool IsShown(DraftMessage m)
        {
            // All three criteria must hold. A null IsSent admits both states, true admits only
            // Yes, and false admits only rows that are not Yes.
            return (Filter.IsSent == null || (m.IsSent == YesNoEnum.Yes) == Filter.IsSent.Value)
                && Matches(Filter.IdOrFileOrPacketOrType, m.Id, m.UserId, m.FileName, m.PacketName, m.Type)
                && InPeriod(m.DateTime, Filter.StartGenerateDate, Filter.EndGenerateDate);
        }

        public override void ClearFilters()
        {
            Filter.IsSent = null;
            Filter.IdOrFileOrPacketOrType = null;
            Filter.StartGenerateDate = null;
            Filter.EndGenerateDate = null;
        }

        /// <summary>
        /// Drafts have no copy in the repository: this reads the table again.
        /// </summary>
        public override Task GetAllMessages()
        {
            return InitAsync();
        }

        /// <summary>
        /// Posts each checked draft not yet sent through the running service and marks it sent.
        /// </summary>
        public async Task PostMessages()
        {
            var service = _serviceWindow.Service;

            if (service == null)
            {
                _serviceWindow.AddNewServiceMessage("Start the service to send drafts.", ServiceMessageType.Error);
                return;
            }

            // Drafts already sent are skipped, so pressing send again sends only the rest.
            foreach (var message in CheckedMessages.Where(m => m.IsSent == YesNoEnum.No))
            {
                try
                {
                    // A failed post reports the error and moves on to the next draft. That draft
                    // stays unsent in both the table and the list.
                    await service.PostXmlAsync(message.FileName, message.XmlContent);
                }
                catch (Exception ex)
                {
                    _serviceWindow.AddNewServiceMessage($"Draft {message.FileName} was not sent: {ex.Message}", ServiceMessageType.Error);
                    continue;
                }

                // The row is updated by Id after each successful post, so drafts sent before a
                // later failure stay marked as sent.
                using (var db = _messagesDbTools.Create())
                {
                    db.DraftMessages.Where(m => m.Id == message.Id).Set(m => m.IsSent, YesNoEnum.Yes).Update();
                }

                message.IsSent = YesNoEnum.Yes;
            }

            // Runs once after the loop, whether or not any post succeeded.
            Refresh();
        }

        public void DeleteSelectedMessages()
        {
            // Read once, so the same drafts are deleted from the table and then removed from the
            // list.
            var messages = CheckedMessages;

            using (var db = _messagesDbTools.Create())
            {
                foreach (var message in messages)
                {
                    // All deletes share one connection. A draft whose row is already gone deletes
                    // nothing.
                    db.DraftMessages.Delete(m => m.Id == message.Id);
                }
            }

            messages.ForEach(Remove);
            CheckCurrentItem();
        }

        /// <summary>
        /// Stores each checked draft again under a new header messageId (its UserId and file name),
        /// since PUT /xml refuses a second draft with the same UserId.
        /// </summary>
        public async Task CopySelectedMessagesAsync()
        {
            foreach (var message in CheckedMessages)
            {
                // Copy parses the XML and inserts a row on the thread pool. AddAsync then puts the
                // copy into the list on the dispatcher, one draft after another.
                var copy = await Task.Run(() => Copy(message));
                await AddAsync(copy);
            }
        }

        private DraftMessage Copy(DraftMessage message)
        {
            var document = XDocument.Parse(message.XmlContent, LoadOptions.PreserveWhitespace);
            // A draft without header/messageId gives null here and throws at the next line, which
            // ends the copying. Copies made before it stay.
            var messageId = document.XPathSelectElement(MessageIdXPath);

            // Format N writes the Guid as 32 hex digits without hyphens. The same value serves as
            // messageId, UserId and, with ".xml" added, file name.
            messageId.Value = Guid.NewGuid().ToString("N");

            var copy = new DraftMessage
            {
                FileName = messageId.Value + ".xml",
                DateTime = message.DateTime,
                PacketName = message.PacketName,
                Type = message.Type,
                UserId = messageId.Value,
                ValidationErrors = message.ValidationErrors,
                XmlContent = document.Declaration + document.ToString(SaveOptions.DisableFormatting),
                IsSent = YesNoEnum.No
            };

            using (var db = _messagesDbTools.Create())
            {
                // The copy takes the new identity as its Id, so Find and later deletes reach its
                // row.
                copy.Id = db.InsertWithInt64Identity(new Data.MessagesDb.DraftMessage
                {
                    FileName = copy.FileName,
                    DateTime = copy.DateTime,
                    PacketName = copy.PacketName,
                    Type = copy.Type,
                    UserId = copy.UserId,
                    ValidationErrors = copy.ValidationErrors,
                    XmlContent = copy.XmlContent,
                    IsSent = copy.IsSent
                });
            }

            return copy;
        }

        /// <summary>
        /// Takes the XML and messageId PUT /xml has stored for a draft; from any thread.
        /// </summary>
        public void UpdateXmlModelMessage(long id, string xml, string userId)
        {
            // Blocks the calling thread until the dispatcher has applied the change.
            OnDispatcherAsync(() =>
            {
                var message = Find(id);

                // A draft not in the list, for example one removed meanwhile, is left alone.
                if (message != null)
                {
                    message.XmlContent = xml;
                    message.UserId = userId;
                }
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Adds a draft already stored in the database to the list; from any thread.
        /// </summary>
        public Task AddAsync(DraftMessage message)
        {
            return OnDispatcherAsync(() => AddOrReplace(message));
        }
    }
}
