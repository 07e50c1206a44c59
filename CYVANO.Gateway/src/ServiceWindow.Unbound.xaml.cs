/*
 * Hosts the gateway's main window. On initialization it prepares the local db folder, creates and
 * upgrades the configuration and messages databases, builds the view models, binds them, and then
 * starts a local self-host server on the configured port. The Start button checks the four message
 * folders and, if all exist, builds a Service from the models and hands it to the sent and
 * received models; Stop and window closing tear it down. Button enabled states act as the running
 * flag, so a disabled Start means a service is running. Other code reports status through
 * AddNewServiceMessage, which updates the status bar and the message log.
 */
namespace CYVANO.Gateway
{
    using MahApps.Metro.Controls;
    using NLog;
    using NLog.Config;
    using NLog.Targets;
    using CYVANO.Forms;
    using CYVANO.Gateway.Data.ConfigDb;
    using CYVANO.Gateway.Data.Manage.Commands;
    using CYVANO.Gateway.Data.MessagesDb;
    using CYVANO.Gateway.Interfaces;
    using CYVANO.Gateway.Interfaces.Helpers;
    using CYVANO.Gateway.Models;
    using MahApps.Metro.Controls.Dialogs;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.IO;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading.Tasks;

    /// <summary>
    /// Логика взаимодействия для ServiceWindow.xaml
    /// </summary>
    public partial class ServiceWindow : MetroWindow, IServiceWindow
    {
        /// <summary>
        /// Assigned in Initiator right after ConfigureLogger, so it is null until then; the
        /// self-host error handler relies on Initiator having completed.
        /// </summary>
        private NLog.Logger logger;
        /// <summary>
        /// Static so other code can read the port without a window reference; set once from the
        /// service model's LocalHostPort during initialization.
        /// </summary>
        public static int SelfHostServerPort { get; private set; }
        /// <summary>
        /// Captured from the window's own Dispatcher at initialization so code on other threads can
        /// marshal work back to the UI thread.
        /// </summary>
        public Dispatcher CurrentDispatcher { get; private set; }

        /// <summary>
        /// Null until Start succeeds and again after StopService.
        /// </summary>
        public IService Service { get { return this._service; } }

        private CYVANO.Gateway.Service _service = null;
        private ServiceModel _serviceModel = null;
        private SentMessagesModel _sentMessagesModel = null;
        private ReceivedMessagesModel _receivedMessagesModel = null;
        private DraftMessagesModel _draftMessagesModel = null;
        private ServiceStatusModel _serviceStatusModel = null;
        private ServiceMessagesModel _serviceMessagesModel = null;
        private SelfHostRunner _selfHostServer = null;

        public ServiceWindow()
        {
            InitializeComponent();
        }

        private async void MetroWindow_Initialized(object sender, EventArgs e)
        {
            this.CurrentDispatcher = this.Dispatcher;

            // Инициализация данных с результатами работы сервиса
            // Дожидаемся инита данных 
            await this.Initiator();

            // Запускаем SelfHost - внутренний сервер
            try
            {
                // Runs only after Initiator has been awaited, because _serviceModel and
                // _draftMessagesModel are created there; a failure here is logged and does not
                // stop the window from loading.
                ServiceWindow.SelfHostServerPort = this._serviceModel.LocalHostPort;
                this._selfHostServer = new SelfHostRunner(ServiceWindow.SelfHostServerPort, Settings.MessagesDbConnectionString, this._draftMessagesModel);
                this._selfHostServer.Start();
            }
            catch (Exception exc)
            {
                logger.Error("SelfHost init error.");
                // Message, stack trace and inner exception are written as separate error entries.
                logger.Error(exc.Message);
                logger.Error(exc.StackTrace);
                logger.Error(exc.InnerException);
            }

            // Runs even when the self-host start above failed, since the catch swallows the
            // exception.
            this.DraftMessagesControl.CreateMessageContexMenu_Initialized(SelfHostRunner.CodeToTemplateData);
        }

        /// <summary>
        /// Order matters: logging is configured first so later steps can log, the db folder must
        /// exist before any database is created or searched, and the config database must be ready
        /// before ServiceModel is built over it, because all three message models take that
        /// ServiceModel.
        /// </summary>
        private async Task Initiator()
        {
            // Init models
            this._serviceMessagesModel = new CYVANO.Gateway.Models.ServiceMessagesModel();
            ConfigureLogger();
            this.logger = LogManager.GetLogger("MainWindow");

            // Также проверяем корректность базы данных
            string dbpath = ".\\db";
            // The path is relative to the current working directory, the same base Settings uses
            // for its db paths; Directory.GetFiles in Settings.CheckMessagesDb throws if this
            // folder is missing.
            if (!System.IO.Directory.Exists(dbpath))
                System.IO.Directory.CreateDirectory(dbpath);

            CreateDatabaseCommand createCmd = new CreateDatabaseCommand(Settings.ConfigDbConnectionString);
            // Creation happens only when the database is absent; the upgrade that follows runs on
            // every start regardless.
            if (!createCmd.DbIsExist())
                createCmd.Execute();
                
            UpgradeCommand upCmd = new UpgradeCommand(Settings.ConfigDbConnectionString);
            upCmd.Execute();
                
            ConfigDbTools tools = new ConfigDbTools(Settings.ConfigDbConnectionString, false);
            this._serviceModel = new ServiceModel(tools);
            this._serviceStatusModel = new ServiceStatusModel();

            // Must precede the next line: it sets MessagesDbConnectionString, choosing which dated
            // messages file this session uses.
            Settings.CheckMessagesDb();
            CreateDatabaseCommand createCmd2 = new CreateDatabaseCommand(Settings.MessagesDbConnectionString);
            if (!createCmd2.DbIsExist())
                createCmd2.Execute();

            UpgradeCommand upCmd2 = new UpgradeCommand(Settings.MessagesDbConnectionString);
            upCmd2.Execute();
                
            // One MessagesDbTools instance is shared by the sent, received and draft models; each
            // model is awaited in turn, so they initialize one after another rather than in
            // parallel.
            var messagesDbTools = new MessagesDbTools(Settings.MessagesDbConnectionString, false);
            this._sentMessagesModel = new SentMessagesModel(messagesDbTools, _serviceModel, this);
            await this._sentMessagesModel.InitAsync();
            this._receivedMessagesModel = new ReceivedMessagesModel(messagesDbTools, _serviceModel, this);
            await this._receivedMessagesModel.InitAsync();
            this._draftMessagesModel = new DraftMessagesModel(messagesDbTools, _serviceModel, this);
            await this._draftMessagesModel.InitAsync();

            // Bindings look these property names up by reflection, so renaming one breaks every
            // binding path that uses it.
            this.DataContext = new
            {
                ServiceModelContext = this._serviceModel,
                ServiceStatusModelContext = this._serviceStatusModel,
                SentMessagesContext = this._sentMessagesModel,
                ReceivedMessagesContext = this._receivedMessagesModel,
                DraftMessagesContext = this._draftMessagesModel,
                ServiceMessagesContext = this._serviceMessagesModel,
            };
            
            // Устанавливаем заголовок приложения
            Version curVersion = typeof(ServiceWindow).Assembly.GetName().Version;
            string curFileVersion = FileVersionInfo.GetVersionInfo(typeof(ServiceWindow).Assembly.Location).ProductVersion;
            if (curVersion.Build != 0) this.Title = this.Title + string.Format(" ({0})", curFileVersion);
        }

        /// <summary>
        /// Конфигурация логгера
        /// </summary>
        private static void ConfigureLogger()
        {
            // Builds a fresh configuration and assigns it to LogManager.Configuration, replacing
            // any earlier one; every logger ("*") from Trace upward writes to one file under the
            // base directory's logs folder, named by ${shortdate} so each day gets a new file.
            var config = new LoggingConfiguration();
            var fileTarget = new NLog.Targets.FileTarget();
            fileTarget.FileName = "${basedir}/logs/${shortdate}.log";
            // Each entry holds the time with milliseconds, the logger name in brackets, the level,
            // the message, and the full exception text when one is attached.
            fileTarget.Layout =
                "${date:format=HH\\:mm\\:ss.fff} [${logger}] ${level} ${message} ${exception:format=tostring}";
            config.AddTarget("file", fileTarget);
            var rule = new LoggingRule("*", LogLevel.Trace, fileTarget);
            config.LoggingRules.Add(rule);
            LogManager.Configuration = config;
        }

        private async void Button_Start_Click(object sender, RoutedEventArgs e)
        {
            // Ignores a click that arrives while a service is already running.
            if (this.Button_Start.IsEnabled)
            {
                // Nothing is created unless all four folders exist; otherwise PreStartChecking has
                // already shown its dialog.
                bool startService = await this.PreStartChecking();
                if (startService) 
                {
                    this._service = new Service(this._serviceStatusModel, this._serviceModel, this._sentMessagesModel, this._receivedMessagesModel, this._draftMessagesModel, this);
                    this.Button_Start.IsEnabled = false;
                    // Locking the settings flyout keeps the user from editing configuration under
                    // a running service.
                    this.SettingsFlyout.IsEnabled = false;
                    // Only the sent and received models get the service here; the draft model is
                    // passed to the Service constructor but not given it through SetService.
                    this._sentMessagesModel?.SetService(this._service);
                    this._receivedMessagesModel?.SetService(this._service);
                    this._service?.Start();
                    this.Button_Stop.IsEnabled = true;
                    this.Button_GetAllMessage.IsEnabled = true;
                }
            }
        }

        private async Task<bool> PreStartChecking()
        {
            // currentCheck is never set true, so each result &= currentCheck clears result; any
            // missing folder therefore makes the method return false.
            bool currentCheck = false;
            bool result = true;
            string message = "Please see: ";
            // All four checks run rather than stopping at the first failure, so the message names
            // every missing folder; with the In and Error folders missing it reads: Please see:
            // 'Received messages folder'; 'Error messages folder';
            if (!Directory.Exists(this._serviceModel.OutFolder))
            { 
                message += "'Outgoing messages folder'; ";
                result &= currentCheck;
            }

            if (!Directory.Exists(this._serviceModel.InFolder))
            {
                message += "'Received messages folder'; ";
                result &= currentCheck;
            }

            if (!Directory.Exists(this._serviceModel.SentFolder))
            {
                message += "'Sent messages folder'; ";
                result &= currentCheck;
            }

            if (!Directory.Exists(this._serviceModel.ErrorFolder))
            {
                message += "'Error messages folder'; ";
                result &= currentCheck;
            }

            var mySettings = new MetroDialogSettings()
            {
                AffirmativeButtonText = "Ok",
                AnimateShow = true,
                AnimateHide = false
            };

            if (!result)
            {
                // The dialog is awaited, so the caller gets false only after the user dismisses
                // it.
                var dlg = await DialogManager.ShowMessageAsync(this, "Incorrect paths of folders", message, MessageDialogStyle.Affirmative, mySettings);
            }

            return result;
        }

        private void Button_Stop_Click(object sender, RoutedEventArgs e)
        {
            // A disabled Start button is the only marker that a service is running.
            if (!this.Button_Start.IsEnabled)
            {
                this.StopService();
            }
        }

        private void StopService()
        {
            // Tolerates a null _service, so the closing handler can call this even when nothing
            // was started; the buttons always return to the stopped layout.
            this._service?.Stop();
            this._service = null;
            this.Button_Start.IsEnabled = true;
            this.SettingsFlyout.IsEnabled = true;
            this.Button_Stop.IsEnabled = false;
            this.Button_GetAllMessage.IsEnabled = false;
        }

        private void Button_Settings_Click(object sender, RoutedEventArgs e)
        {
            this.ToggleFlyout(0);
        }

        private void ToggleFlyout(int index)
        {
            // Returns silently when the item at that position is not a Flyout; index 0 is the one
            // toggled by the settings button.
            var flyout = this.Flyouts.Items[index] as Flyout;
            if (flyout == null)
            {
                return;
            }

            flyout.IsOpen = !flyout.IsOpen;
        }

        private async void Button_GetAllMessage_Click(object sender, RoutedEventArgs e)
        {
            if (!this.Button_Start.IsEnabled)
            {
                // The button stays disabled for the whole fetch, so a second click cannot start an
                // overlapping one.
                this.Button_GetAllMessage.IsEnabled = false;
                try
                {
                    await this._sentMessagesModel.GetAllMessages();
                }
                finally
                {
                    // Nested finally blocks make the received fetch run even if the sent fetch
                    // throws, and they re-enable the button whatever happens; any exception still
                    // leaves this async void handler after they run.
                    try
                    {
                        await this._receivedMessagesModel.GetAllMessages();
                    }
                    finally
                    {
                        this.Button_GetAllMessage.IsEnabled = true;
                    }
                }
            }
        }

        private async void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            // Set before the first await, because WPF reads Cancel when the handler returns at
            // that await; the close is therefore always cancelled, and the Yes path shuts the
            // application down itself.
            e.Cancel = true;

            var mySettings = new MetroDialogSettings()
            {
                AffirmativeButtonText = "Yes",
                NegativeButtonText = "Cancel",
                AnimateShow = true,
                AnimateHide = false
            };

            var result = await DialogManager.ShowMessageAsync(this, "", "Do you want to close application?",
                MessageDialogStyle.AffirmativeAndNegative, mySettings);
            // Cancel leaves the window open; on Yes the self-host server stops first, then the
            // service, and then Application.Current.Shutdown ends the application.
            if (result == MessageDialogResult.Affirmative)
            {
                // останов сервера на закрытие (для внутреннего сервера).
                this._selfHostServer?.Stop();

                // Завершение работы сервиса
                this.StopService();

                // Закрытие приложения
                Application.Current.Shutdown();
            }
        }

        #region Interface IServiceWindow

        /// <summary>
        /// Добавление нового сообщения в панель статуса сервиса.
        /// </summary>
        /// <param name="message">Текст сообщения.</param>
        /// <param name="type">Тип сообщения.</param>
        public void AddNewServiceMessage(string message, ServiceMessageType type)
        {
            // Info and Error differ only in the red-tinted foreground; any other type leaves the
            // status bar untouched but is still recorded in the log below.
            if (type == ServiceMessageType.Info)
            {
                // Creates WPF elements, so this must run on the UI thread; callers on other
                // threads can go through CurrentDispatcher.
                this.LastServiceMessage.Content = new TextBlock() { Text = String.Format("{0} {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), message), SnapsToDevicePixels = true };
            }
            else if (type == ServiceMessageType.Error)
            {
                this.LastServiceMessage.Content = new TextBlock() { Text = String.Format("{0} {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), message), SnapsToDevicePixels = true, Foreground = Brushes.LightCoral };
            }

            // DateTime.Now is read again here, so the stored time can differ slightly from the one
            // shown.
            this._serviceMessagesModel.Messages.Add(new ServiceMessage() { Type = type, DateTime = DateTime.Now, Text = message });
        }

        #endregion
    }
}
