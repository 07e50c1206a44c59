using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Threading;
using CYVANO.Gateway.Data.MessagesDb;
using CYVANO.Gateway.Interfaces;

namespace CYVANO.Gateway.Models
{
    /// <summary>
    /// A message list loaded from one table of the messages database: all rows, the rows the filter
    /// shows, their check boxes and their downloads. Rows added or changed from other threads go
    /// through the window's dispatcher.
    /// </summary>
    public abstract class MessagesModelBase<T> : IModel, INotifyPropertyChanged where T : CheckableMessage
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected readonly MessagesDbTools _messagesDbTools;
        protected readonly ServiceModel _serviceModel;
        protected readonly IServiceWindow _serviceWindow;

        /// <summary>
        /// The messages database the list is read from; the service writes the same one.
        /// </summary>
        public MessagesDbTools MessagesDbTools => _messagesDbTools;

        /// <summary>
        /// Every row of the table, newest first.
        /// </summary>
        private List<T> _allMessages = new List<T>();

        /// <summary>
        /// The rows the filter shows, in the order of all rows.
        /// </summary>
        public ObservableCollection<T> Messages { get; } = new ObservableCollection<T>();

        private bool hasCheckedItems;
        /// <summary>
        /// True while a row shown is checked: the actions on the checked rows have something to do.
        /// </summary>
        public bool HasCheckedItems
        {
            get
            {
                return hasCheckedItems;
            }
            private set
            {
                hasCheckedItems = value;
                NotifyPropertyChanged();
            }
        }

        protected MessagesModelBase(MessagesDbTools messagesDbTools, ServiceModel serviceModel, IServiceWindow serviceWindow)
        {
            _messagesDbTools = messagesDbTools;
            _serviceModel = serviceModel;
            _serviceWindow = serviceWindow;
        }

        /// <summary>
        /// The folder of the settings where this kind of message is kept; downloads go there.
        /// </summary>
        protected abstract string Folder { get; }

        /// <summary>
        /// The start of the .csv file's name.
        /// </summary>
        protected abstract string CsvName { get; }

        protected abstract string[] CsvHeader { get; }

        protected abstract List<T> Load(MessagesDb db);

        protected abstract bool IsShown(T message);

        protected abstract object[] CsvValues(T message);

        protected abstract string XmlFileName(T message);

        /// <summary>
        /// The XML of a row to download, or null when the file is already there.
        /// </summary>
        protected abstract Task<string> GetXmlAsync(T message, string path);

        public abstract void ClearFilters();

        /// <summary>
        /// Reads the table again; the rows shown follow the filter.
        /// </summary>
        public async Task InitAsync()
        {
            var messages = await Task.Run(() =>
            {
                using (var db = _messagesDbTools.Create())
                {
                    return Load(db);
                }
            }).ConfigureAwait(false);

            await OnDispatcherAsync(() =>
            {
                _allMessages = messages;
                Refresh();
            });
        }

        public abstract Task GetAllMessages();

        public void Refresh()
        {
            Messages.Clear();

            foreach (var message in _allMessages.Where(IsShown))
            {
                Messages.Add(message);
            }

            CheckCurrentItem();
        }

        public void CheckCurrentItems(bool isChecked)
        {
            foreach (var message in Messages)
            {
                message.IsChecked = isChecked;
            }

            CheckCurrentItem();
        }

        public void CheckCurrentItem()
        {
            HasCheckedItems = Messages.Any(m => m.IsChecked);
        }

        /// <summary>
        /// The checked rows among those shown.
        /// </summary>
        protected List<T> CheckedMessages => Messages.Where(m => m.IsChecked).ToList();

        /// <summary>
        /// A failure (the folder missing, say) is reported as an Error service message.
        /// </summary>
        public async Task DownloadXmlSelectedMessages()
        {
            var saved = 0;

            try
            {
                foreach (var message in CheckedMessages)
                {
                    var path = Path.Combine(Folder, XmlFileName(message));
                    var xml = await GetXmlAsync(message, path);

                    if (xml != null)
                    {
                        File.WriteAllText(path, xml);
                    }

                    saved += File.Exists(path) ? 1 : 0;
                }
            }
            catch (Exception ex)
            {
                _serviceWindow.AddNewServiceMessage($"XML download failed: {ex.Message}", ServiceMessageType.Error);
                return;
            }

            _serviceWindow.AddNewServiceMessage($"{saved} message(s) saved to {Folder}", ServiceMessageType.Info);
        }

        public void DownloadCsvSelectedMessages()
        {
            var path = Path.Combine(Folder, $"{CsvName}_{DateTime.Now:yyyyMMdd_HHmmss}.csv");
            var lines = new List<string> { string.Join(";", CsvHeader) };

            lines.AddRange(CheckedMessages.Select(m => string.Join(";", CsvValues(m).Select(CsvField))));

            try
            {
                File.WriteAllLines(path, lines, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                _serviceWindow.AddNewServiceMessage($"CSV download failed: {ex.Message}", ServiceMessageType.Error);
                return;
            }

            _serviceWindow.AddNewServiceMessage($"{lines.Count - 1} message(s) saved to {path}", ServiceMessageType.Info);
        }

        /// <summary>
        /// A field with the separator, a quote or a line break is quoted, its quotes doubled.
        /// </summary>
        private static string CsvField(object value)
        {
            var text = value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(value);

            if (text.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0)
            {
                text = "\"" + text.Replace("\"", "\"\"") + "\"";
            }

            return text;
        }

        /// <summary>
        /// Adds a row, or replaces the row with its id keeping its check box; call on the dispatcher.
        /// </summary>
        protected void AddOrReplace(T message)
        {
            var old = _allMessages.FirstOrDefault(m => m.Id == message.Id);

            if (old == null)
            {
                _allMessages.Insert(0, message);

                if (IsShown(message))
                {
                    Messages.Insert(0, message);
                }

                return;
            }

            message.IsChecked = old.IsChecked;
            _allMessages[_allMessages.IndexOf(old)] = message;

            var index = Messages.IndexOf(old);

            if (index >= 0 && IsShown(message))
            {
                Messages[index] = message;
            }
            else if (index >= 0)
            {
                Messages.RemoveAt(index);
                CheckCurrentItem();
            }
            else if (IsShown(message))
            {
                Refresh();
            }
        }

        protected void Remove(T message)
        {
            _allMessages.Remove(message);
            Messages.Remove(message);
        }

        protected T Find(long id)
        {
            return _allMessages.FirstOrDefault(m => m.Id == id);
        }

        /// <summary>
        /// True when the text is empty or one of the values holds it, case aside.
        /// </summary>
        protected static bool Matches(string text, params object[] values)
        {
            return string.IsNullOrEmpty(text)
                || values.Any(v => v != null && v.ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// The end date counts as a whole day.
        /// </summary>
        protected static bool InPeriod(DateTime dateTime, DateTime? start, DateTime? end)
        {
            return (start == null || dateTime >= start.Value)
                && (end == null || dateTime < end.Value.Date.AddDays(1));
        }

        /// <summary>
        /// Runs the action on the window's dispatcher: at once on its thread, else queued with
        /// BeginInvoke (the form Mono supports); the task ends when the action has run.
        /// </summary>
        protected Task OnDispatcherAsync(Action action)
        {
            var dispatcher = _serviceWindow.CurrentDispatcher;

            if (dispatcher.CheckAccess())
            {
                action();
                return Task.CompletedTask;
            }

            var done = new TaskCompletionSource<bool>();

            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }));

            return done.Task;
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
