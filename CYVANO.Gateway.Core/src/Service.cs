/*
 * Runs the gateway's connection and polling loop along with on-demand reads and posts, serialized
 * by one SemaphoreSlim. Start takes the semaphore before RunAsync begins, and RunAsync frees it
 * once the connection has succeeded or failed, so LockedAsync callers wait for that outcome and
 * then find _adapter set or null. Each poll pass and each LockedAsync call then holds the
 * semaphore in turn. Stop cancels the loop, waits for it, and takes the semaphore before disposing
 * the adapter. Every message is written to MessagesDb first, after which the list models and
 * service messages are updated through the window's dispatcher without waiting. The stream
 * revisions kept in ServiceModel only grow.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using LinqToDB;
using NLog;
using CYVANO.Gateway.Data.MessagesDb;
using CYVANO.Gateway.Interfaces;
using CYVANO.Gateway.Models;
using CYVANO.PublicAPI;
using CYVANO.PublicAPI.Adapter;
using CYVANO.Xml.Documents.Messages;

namespace CYVANO.Gateway
{
    /// <summary>
    /// The gateway service: connects to the repository with the settings' user and certificate,
    /// then every PollingRateSec seconds until Stop sends the files of the outgoing folder and reads
    /// the repository's in-message (statuses of sent messages) and out-message (replies) streams.
    /// One pass, Get all messages or a draft's post runs at a time; the lists and the service
    /// messages change on the window's dispatcher.
    /// </summary>
    public class Service : IService
    {
        /// <summary>
        /// One logger named Service for all instances. Errors are logged with their exception
        /// before they are shown in the window.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetLogger("Service");

        /// <summary>
        /// A trade's UTI: the repository's trade id of scheme UTI.
        /// </summary>
        private const string UtiXPath = "//fpml:partyTradeIdentifier[fpml:partyReference/@href='SPB01']/fpml:tradeId[@tradeIdScheme='UTI']";

        private readonly ServiceStatusModel _serviceStatusModel;
        private readonly ServiceModel _serviceModel;
        private readonly SentMessagesModel _sentMessagesModel;
        private readonly ReceivedMessagesModel _receivedMessagesModel;
        private readonly DraftMessagesModel _draftMessagesModel;
        private readonly IServiceWindow _serviceWindow;
        private readonly MessagesDbTools _messagesDbTools;

        /// <summary>
        /// Count 1, maximum 1: one holder at a time among Start's connection, the poll passes and
        /// the LockedAsync calls. GetXmlAsync does not take it.
        /// </summary>
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Cancelled only by Stop. It ends the while loop and cuts short the delay between passes.
        /// </summary>
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        /// <summary>
        /// Set only after a successful connection, and reset to null by Stop under the semaphore.
        /// Null means not connected.
        /// </summary>
        private AdapterWrapper _adapter;
        /// <summary>
        /// The task of RunAsync. It is null before the first Start.
        /// </summary>
        private Task _loop;

        public Service(ServiceStatusModel serviceStatusModel, ServiceModel serviceModel, SentMessagesModel sentMessagesModel,
            ReceivedMessagesModel receivedMessagesModel, DraftMessagesModel draftMessagesModel, IServiceWindow serviceWindow)
        {
            _serviceStatusModel = serviceStatusModel;
            _serviceModel = serviceModel;
            _sentMessagesModel = sentMessagesModel;
            _receivedMessagesModel = receivedMessagesModel;
            _draftMessagesModel = draftMessagesModel;
            _serviceWindow = serviceWindow;
            // The service writes through the sent list model's database helper.
            _messagesDbTools = sentMessagesModel.MessagesDbTools;
        }

        /// <summary>
        /// True from Start until RunAsync returns, including while connecting. A failed connection
        /// ends the task, so it then turns false.
        /// </summary>
        public bool IsRunning => _loop != null && !_loop.IsCompleted;

        /// <summary>
        /// Connects and polls on the thread pool; what asks the service meanwhile waits for the
        /// connection.
        /// </summary>
        public void Start()
        {
            var token = _cancellation.Token;
            // Taken here and released by RunAsync's finally after the connection attempt. If a
            // LockedAsync call holds it, Start blocks until that call ends.
            _lock.Wait();
            _loop = Task.Run(() => RunAsync(token));
        }

        /// <summary>
        /// Ends the loop after the pass in progress, then closes the connection once no post or
        /// read asked for meanwhile still uses it.
        /// </summary>
        public void Stop()
        {
            // Never started: there is nothing to cancel or close, and no stopped message is shown.
            if (_loop == null)
            {
                return;
            }

            _cancellation.Cancel();
            // Blocks the caller until the current pass, if any, has finished. A pending delay ends
            // at once on cancellation.
            _loop.Wait();
            // Waiting for the semaphore lets a post or read begun through LockedAsync finish
            // before its adapter is disposed.
            _lock.Wait();
            _adapter?.Dispose();
            _adapter = null;
            _lock.Release();

            OnDispatcher(() => _serviceStatusModel.IsRunning = false);
            AddServiceMessage("Service stopped.", ServiceMessageType.Info);
        }

        private async Task RunAsync(CancellationToken token)
        {
            // Read once, so the started and failure messages name the same URL.
            var url = _serviceModel.ServiceUrl;

            try
            {
                var adapter = new AdapterWrapper(url, _serviceModel.Login, _serviceModel.Password, _serviceModel.Certificate.Thumbprint,
                    _serviceModel.VerboseLog, _serviceModel.Certificate.StoreName, _serviceModel.Certificate.StoreLocation);
                // Any exception from construction or Initialize lands in the catch, so _adapter
                // stays null and the loop never starts.
                await adapter.Initialize().ConfigureAwait(false);

                AddServiceMessage($"Service started: {url}, user {adapter.Username}, party {adapter.PartyRepCode}, certificate {adapter.Thumbprint}, " +
                    $"server version {adapter.ServerVersion}, API adapter version {adapter.ApiAdapterVersion}.", ServiceMessageType.Info);
                // Assigned only after Initialize and the started message, while the semaphore is
                // still held, so no LockedAsync caller sees a half-ready adapter.
                _adapter = adapter;
                OnDispatcher(() => _serviceStatusModel.IsRunning = true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Connection failed.");
                AddServiceMessage($"The service could not connect to {url}: {ex.Message}", ServiceMessageType.Error);
                return;
            }
            finally
            {
                // Releases the hold taken in Start on both paths. On failure it runs before the
                // return.
                _lock.Release();
            }

            while (!token.IsCancellationRequested)
            {
                // Waits while a LockedAsync call, such as a draft post or a Get all, is running.
                await _lock.WaitAsync().ConfigureAwait(false);

                try
                {
                    // The three steps run in order. An exception in one skips the rest and
                    // LastPollDateTime, and the next pass starts from the revisions saved so far.
                    await SendOutgoingFolderAsync().ConfigureAwait(false);
                    await ReadSentMessagesAsync(_serviceModel.LastReceivedRevisionOfSentMessage).ConfigureAwait(false);
                    await ReadReceivedMessagesAsync(_serviceModel.LastReceivedRevisionOfReceivedMessage).ConfigureAwait(false);
                    // Set only after a pass without error.
                    OnDispatcher(() => _serviceStatusModel.LastPollDateTime = DateTime.Now);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Polling failed.");
                    AddServiceMessage($"Polling failed: {ex.Message}", ServiceMessageType.Error);
                }
                finally
                {
                    // Freed before the delay, so on-demand calls can run between passes.
                    _lock.Release();
                }

                try
                {
                    // Waits PollingRateSec seconds. Stop's cancellation throws
                    // OperationCanceledException, which is caught here, and the while test then
                    // ends the loop. A rate of 0 starts the next pass at once.
                    await Task.Delay(TimeSpan.FromSeconds(_serviceModel.PollingRateSec), token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// Each file is posted and moved to the sent folder, or on failure to the error folder.
        /// </summary>
        private async Task SendOutgoingFolderAsync()
        {
            // Only files directly in OutFolder are sent, one at a time, in order of full path by
            // the default string comparison.
            foreach (var path in Directory.GetFiles(_serviceModel.OutFolder).OrderBy(p => p))
            {
                var name = Path.GetFileName(path);

                try
                {
                    // A file is moved only after PostAsync has returned. A failure in posting or
                    // recording sends it to ErrorFolder, so it is not retried on the next pass. If
                    // that move itself throws, the pass fails.
                    var incoming = await PostAsync(_adapter.CreateFileContent(path)).ConfigureAwait(false);
                    MoveFile(path, _serviceModel.SentFolder);
                    AddServiceMessage($"{name} sent, repository id {incoming.Id}.", ServiceMessageType.Info);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "{0} was not sent.", name);
                    MoveFile(path, _serviceModel.ErrorFolder);
                    AddServiceMessage($"{name} was not sent: {ex.Message}", ServiceMessageType.Error);
                }
            }
        }

        private static void MoveFile(string path, string folder)
        {
            // Copies with overwrite and then deletes, so a file of the same name already in the
            // target folder is replaced. If the copy throws, the source stays.
            var target = Path.Combine(folder, Path.GetFileName(path));
            File.Copy(path, target, true);
            File.Delete(path);
        }

        public async Task PostXmlAsync(string fileName, string xml)
        {
            // Runs under the semaphore like a poll pass. When not connected, LockedAsync throws
            // InvalidOperationException to the caller.
            await LockedAsync(() => PostAsync(_adapter.CreateFileContent(xml, fileName))).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts a signed file and records it as sent, with the header's messageId and the UTI of a
        /// trade.
        /// </summary>
        private async Task<IncomingMessage> PostAsync(FileContent file)
        {
            // Parsed before posting to take the header messageId and the UTI. An exception from
            // parsing leaves the file unposted, and a null result records neither value.
            var message = XrMessageFactory.GetXrMessage(file.ToByteArray());
            var incoming = await _adapter.PostMessageAsync(file).ConfigureAwait(false);

            // The POST answer is stored at once, so the row already exists when the in-message
            // stream reports the same repository id, which then only updates it.
            SaveSentMessage(incoming, message?.MessageId?.Id, message?[UtiXPath]?.AsString);
            return incoming;
        }

        public async Task GetAllSentMessagesAsync()
        {
            try
            {
                // Revision 0 re-reads the whole in-message stream. Rows already present are
                // updated, not duplicated, and the saved revision does not move back.
                await LockedAsync(() => ReadSentMessagesAsync(0)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Get all sent messages failed.");
                AddServiceMessage($"Get all sent messages failed: {ex.Message}", ServiceMessageType.Error);
            }
        }

        public async Task GetAllReceivedMessagesAsync()
        {
            try
            {
                await LockedAsync(() => ReadReceivedMessagesAsync(0)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Get all received messages failed.");
                AddServiceMessage($"Get all received messages failed: {ex.Message}", ServiceMessageType.Error);
            }
        }

        public Task<string> GetSentMessageXmlAsync(string repositoryId)
        {
            // Sent messages are the repository's incoming stream and replies are its outgoing one,
            // hence the crossed adapter calls.
            return GetXmlAsync(repositoryId, adapter => adapter.GetIncomingXmlAsync(repositoryId));
        }

        public Task<string> GetReceivedMessageXmlAsync(string repositoryId)
        {
            return GetXmlAsync(repositoryId, adapter => adapter.GetOutgoingXmlAsync(repositoryId));
        }

        /// <summary>
        /// Null when the service is not connected or the repository does not give the XML.
        /// </summary>
        private async Task<string> GetXmlAsync(string repositoryId, Func<AdapterWrapper, Task<FileContent>> get)
        {
            // Read once without the semaphore, so a concurrent Stop that nulls the field cannot
            // turn this into a null call. The read may then run while a pass is in progress.
            var adapter = _adapter;
            // get is called only when connected. A missing connection and a null file from get
            // both report an error and return null.
            var file = adapter == null ? null : await get(adapter).ConfigureAwait(false);

            if (file == null)
            {
                AddServiceMessage($"The XML of message {repositoryId} could not be read.", ServiceMessageType.Error);
                return null;
            }

            return ToText(file.ToByteArray());
        }

        private async Task LockedAsync(Func<Task> action)
        {
            await _lock.WaitAsync().ConfigureAwait(false);

            try
            {
                // Checked under the semaphore, after Start's connection and any Stop reset have
                // completed.
                if (_adapter == null)
                {
                    throw new InvalidOperationException("The service is not connected.");
                }

                await action().ConfigureAwait(false);
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// Adds or updates the sent messages of the in-message stream after the revision and saves
        /// the last revision read.
        /// </summary>
        private async Task ReadSentMessagesAsync(long sinceRevision)
        {
            // Chunks are paged: each chunk is saved, then the next is fetched while RemainingCount
            // is positive.
            var chunk = await _adapter.GetIncomingMessageSinceAsync(sinceRevision, null).ConfigureAwait(false);

            while (chunk != null)
            {
                foreach (var incoming in chunk.Messages)
                {
                    SaveSentMessage(incoming, null, null);
                }

                // Math.Max keeps the position from moving back: with 120 saved, a Get all chunk
                // ending at 50 leaves 120.
                _serviceModel.LastReceivedRevisionOfSentMessage = Math.Max(_serviceModel.LastReceivedRevisionOfSentMessage, chunk.LastRevision);
                // Saved after every chunk, so if a later chunk fails, the next pass resumes from
                // here.
                _serviceModel.Update();

                chunk = chunk.RemainingCount > 0 ? await chunk.GetNextChunkAsync().ConfigureAwait(false) : null;
            }
        }

        /// <summary>
        /// Adds the replies of the out-message stream after the revision that are not yet in the
        /// table and saves the last revision read.
        /// </summary>
        private async Task ReadReceivedMessagesAsync(long sinceRevision)
        {
            // Same paging and revision handling as the in-message stream.
            var chunk = await _adapter.GetOutgoingMessageSinceAsync(sinceRevision).ConfigureAwait(false);

            while (chunk != null)
            {
                foreach (var outgoing in chunk.Messages)
                {
                    await SaveReceivedMessageAsync(outgoing).ConfigureAwait(false);
                }

                _serviceModel.LastReceivedRevisionOfReceivedMessage = Math.Max(_serviceModel.LastReceivedRevisionOfReceivedMessage, chunk.LastRevision);
                _serviceModel.Update();

                chunk = chunk.RemainingCount > 0 ? await chunk.GetNextChunkAsync().ConfigureAwait(false) : null;
            }
        }

        /// <summary>
        /// Inserts the row of a message the repository has, or updates its status and type (the
        /// POST answer has no type yet); the user id and UTI are known only when posting.
        /// </summary>
        private void SaveSentMessage(IncomingMessage incoming, string userId, string uti)
        {
            Data.MessagesDb.SentMessage row;

            using (var db = _messagesDbTools.Create())
            {
                // Matched by repository id, so a message posted here and later read from the
                // stream gives one row.
                row = db.SentMessages.FirstOrDefault(m => m.RepositoryId == incoming.Id);

                if (row == null)
                {
                    row = new Data.MessagesDb.SentMessage
                    {
                        DateTime = incoming.Date,
                        RepositoryId = incoming.Id,
                        UserId = userId ?? incoming.MessageId ?? ""
                    };
                }

                // A null MessageType or uti keeps the stored value instead of clearing it.
                row.Type = incoming.MessageType ?? row.Type;
                // Converted by enum name: a status whose name SentMessageStatus lacks becomes
                // UNDEFINED.
                row.CurrentStatus = Enum.TryParse(incoming.Status.ToString(), out SentMessageStatus status) ? status : SentMessageStatus.UNDEFINED;
                row.CurrentStatusDateTime = incoming.StatusDate;
                row.UTI = uti ?? row.UTI;

                // Id 0 marks a row built above and not yet inserted.
                if (row.Id == 0)
                {
                    row.Id = db.InsertWithInt64Identity(row);
                }
                else
                {
                    db.Update(row);
                }
            }

            // Not awaited: the list update is queued and this method returns without it.
            _ = _sentMessagesModel.AddOrUpdateAsync(row);
        }

        /// <summary>
        /// Keeps the XML of a reply in the received folder as {repository id}.xml and records it,
        /// linked both ways to the sent message it answers.
        /// </summary>
        private async Task SaveReceivedMessageAsync(OutgoingMessage outgoing)
        {
            using (var db = _messagesDbTools.Create())
            {
                // A reply already stored ends here before any download, so re-reading the stream
                // fetches no XML again.
                if (db.ReceivedMessages.Any(m => m.RepositoryId == outgoing.Id))
                {
                    return;
                }
            }

            var file = await _adapter.GetOutgoingXmlAsync(outgoing.Id).ConfigureAwait(false);

            if (file == null)
            {
                // The exception ends the pass before the chunk's revision is saved, so the reply
                // is tried again on the next pass.
                throw new InvalidOperationException($"The XML of message {outgoing.Id} could not be read.");
            }

            var bytes = file.ToByteArray();
            // The file is written before the row. If a later step fails, the file stays and is
            // overwritten on retry.
            File.WriteAllBytes(Path.Combine(_serviceModel.InFolder, outgoing.Id + ".xml"), bytes);

            var message = ReadMessage(bytes);
            // The as casts give null for other kinds, so at most one of exception and
            // acknowledgement is non-null.
            var exception = message as XrOutException;
            var acknowledgement = message as XrOutAcknowledgement;
            // An acknowledgement carries the message it answers. Its XElement is serialized to
            // UTF-8 and read again to learn that message's type for ContentType. The result is
            // null when there is no such message or it cannot be read.
            var original = acknowledgement?.OriginalMessage == null ? null : ReadMessage(Encoding.UTF8.GetBytes(acknowledgement.OriginalMessage.XElement.ToString()));

            Data.MessagesDb.SentMessage sent;
            Data.MessagesDb.ReceivedMessage row;

            using (var db = _messagesDbTools.Create())
            {
                // The reply is linked by the repository id of the message it answers. The result
                // is null when that message has no row here.
                sent = db.SentMessages.FirstOrDefault(m => m.RepositoryId == outgoing.IncomingMessageRepositoryId);

                row = new Data.MessagesDb.ReceivedMessage
                {
                    DateTime = outgoing.Date,
                    RepositoryId = outgoing.Id,
                    SentMessageId = sent?.Id,
                    Type = ToReceivedMessageType(message?.MessageType),
                    ContentType = ToContentType(original?.MessageType),
                    Details = exception != null ? $"{exception.Reason}: {exception.ErrorMessage}" : outgoing.MessageType ?? ""
                };
                // Inserted first so its new Id can be written into the sent row, linking both ways
                // within one connection.
                row.Id = db.InsertWithInt64Identity(row);

                if (sent != null)
                {
                    sent.ReceivedMessageId = row.Id;
                    db.Update(sent);
                }
            }

            _ = _receivedMessagesModel.AddOrUpdateAsync(row);

            if (sent != null)
            {
                _ = _sentMessagesModel.AddOrUpdateAsync(sent);
            }

            AddServiceMessage($"Message {outgoing.Id} received ({row.Type}).", ServiceMessageType.Verbose);
        }

        /// <summary>
        /// CYVANO.Xml's reading of a message, or null when it reads none.
        /// </summary>
        private static XrMessage ReadMessage(byte[] xml)
        {
            try
            {
                // Any exception is logged as a warning and turned into null, so callers use ?. on
                // the result.
                return XrMessageFactory.GetXrMessage(xml);
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "The message could not be read.");
                return null;
            }
        }

        /// <summary>
        /// Maps reply kinds. A null or other type gives Undefined.
        /// </summary>
        private static ReceivedMessageType ToReceivedMessageType(XrMessageType? type)
        {
            switch (type)
            {
                case XrMessageType.Acknowledgement:
                    return ReceivedMessageType.Acknowledgement;
                case XrMessageType.Exception:
                    return ReceivedMessageType.Exception;
                case XrMessageType.CounterpartyMessageNotification:
                    return ReceivedMessageType.CounterpartyMessageNotification;
                default:
                    return ReceivedMessageType.Undefined;
            }
        }

        /// <summary>
        /// Several message types fold into one content type. A null or unlisted type gives
        /// Undefined.
        /// </summary>
        private static MessageContentType ToContentType(XrMessageType? type)
        {
            switch (type)
            {
                case XrMessageType.MasterAgreement:
                case XrMessageType.MasterAgreementAmendment:
                case XrMessageType.MasterAgreementTermination:
                    return MessageContentType.MasterAgreement;
                case XrMessageType.Trade:
                case XrMessageType.TradeAmendment:
                    return MessageContentType.Trade;
                case XrMessageType.MarginAmountReport:
                    return MessageContentType.MarginAmountReport;
                case XrMessageType.FairValueReport:
                    return MessageContentType.FairValueReport;
                case XrMessageType.ExecutionReport:
                    return MessageContentType.ExecutionStatusReport;
                case XrMessageType.LetterOfAttorney:
                case XrMessageType.LetterOfAttorneyTermination:
                    return MessageContentType.LetterOfAttorney;
                default:
                    return MessageContentType.Undefined;
            }
        }

        /// <summary>
        /// The text of XML bytes, by their byte order mark, else UTF-8.
        /// </summary>
        private static string ToText(byte[] bytes)
        {
            // The byte order mark itself is not part of the returned text.
            using (var reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }

        private void AddServiceMessage(string message, ServiceMessageType type)
        {
            OnDispatcher(() => _serviceWindow.AddNewServiceMessage(message, type));
        }

        /// <summary>
        /// Queues the action on the window's dispatcher, with BeginInvoke (the form Mono supports).
        /// </summary>
        private void OnDispatcher(Action action)
        {
            // Returns at once without waiting. Actions queued at the same priority run in the
            // order they were queued.
            _serviceWindow.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }
    }
}
