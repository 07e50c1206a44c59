/*
 * Drives the gateway's main window. Initialization prepares the db folder, creates or upgrades the
 * configuration and messages databases, builds the view models, binds them to the window, and
 * starts a local self-host server. Starting the service first confirms that the outgoing,
 * received, sent and error folders exist, then wires a new Service into the sent and received
 * models; stopping or closing the window undoes this. Whether a service is running is read from
 * the Start button's enabled state. AddNewServiceMessage lets other components push status lines
 * into the status bar and the message history.
 */
namespace CYVANO.Gateway
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;
    using System.Web;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;

    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;

    using NLog;
    using NLog.Layouts;
    using NLog.Targets;
    
    using Data.Manage.Commands;
    using Data.MessagesDb;
    using Data.ConfigDb;
    using Gateway.Controls;
    using Forms;
    using Gateway.Models;
    using Interfaces;

    public partial class ServiceWindow : MetroWindow, IServiceWindow
    {
        /// <summary>
        /// Set in Initiator right after ConfigureLogger and null before that, so the self-host
        /// error handler depends on Initiator having run.
        /// </summary>
        private Logger logger;

        /// <summary>
        /// Read statically by other code; filled from the service model's LocalHostPort once
        /// initialization finishes.
        /// </summary>
        public static int SelfHostServerPort { get; private set; }

        /// <summary>
        /// Created and started at initialization, and stopped only when the user confirms closing.
        /// </summary>
        private SelfHostRunner _selfHostServer;

        /// <summary>
        /// Holds this window's Dispatcher for code that runs off the UI thread.
        /// </summary>
        public Dispatcher CurrentDispatcher { get; private set; }

        private Service _service;
        /// <summary>
        /// Null whenever no service is running.
        /// </summary>
        public IService Service => _service;

        private ServiceModel _serviceModel;
        private SentMessagesModel _sentMessagesModel;
        private ReceivedMessagesModel _receivedMessagesModel;
        private DraftMessagesModel _draftMessagesModel;
        private ServiceStatusModel _serviceStatusModel;
        private ServiceMessagesModel _serviceMessagesModel;

        public ServiceWindow()
        {
            this.InitializeComponent();
        }

        private async void MetroWindow_Initialized(object sender, System.EventArgs e)
        {
            this.CurrentDispatcher = this.Dispatcher;

            // Awaited so the models used by the self-host server exist before it is constructed.
            await this.Initiator();

            try
            {
                // Any exception here is logged and swallowed, so the window still finishes loading
                // without the internal server.
                SelfHostServerPort = _serviceModel.LocalHostPort;
                _selfHostServer = new SelfHostRunner(SelfHostServerPort, Settings.MessagesDbConnectionString, _draftMessagesModel);
                _selfHostServer.Start();
            }
            catch (Exception ex)
            {
                this.logger.Error("SelfHost init error.");
                this.logger.Error(ex.Message);
                this.logger.Error(ex.StackTrace);
                this.logger.Error(ex.InnerException);
            }

            // Executed whether or not the server started.
            this.DraftMessagesControl.CreateMessageContexMenu_Initialized(SelfHostRunner.CodeToTemplateData);
        }

        /// <summary>
        /// The step order is required: logging before anything that may log, the db folder before
        /// creating or scanning database files, the config database before ServiceModel, and
        /// ServiceModel before the three message models built on it.
        /// </summary>
        private async Task Initiator()
        {
            _serviceMessagesModel = new ServiceMessagesModel();
            ConfigureLogger();
            this.logger = LogManager.GetLogger("MainWindow");
       
            // Relative to the working directory, matching the relative db paths in Settings;
            // Settings.CheckMessagesDb lists this folder and would throw without it.
            if (!Directory.Exists(@".\db"))
            {
                Directory.CreateDirectory(@".\db");
            }
            
            var configCreateDatabaseCommand = new CreateDatabaseCommand(Settings.ConfigDbConnectionString);
            
            // The database is created only when missing; the upgrade below runs on every start.
            if (!configCreateDatabaseCommand.DbIsExist())
            {
                configCreateDatabaseCommand.Execute();
            }
            
            new UpgradeCommand(Settings.ConfigDbConnectionString).Execute();

            var configDbTools = new ConfigDbTools(Settings.ConfigDbConnectionString, false);
            _serviceModel = new ServiceModel(configDbTools);
            _serviceStatusModel = new ServiceStatusModel();

            // Selects this session's messages file and sets MessagesDbConnectionString, which the
            // next line reads.
            Settings.CheckMessagesDb();

            var createDatabaseCommand = new CreateDatabaseCommand(Settings.MessagesDbConnectionString);
            
            if (!createDatabaseCommand.DbIsExist())
            {
                createDatabaseCommand.Execute();
            }
            
            new UpgradeCommand(Settings.MessagesDbConnectionString).Execute();
            
            // Shared by the sent, received and draft models, which are initialized one at a time
            // in this order.
            var messagesDbTools = new MessagesDbTools(Settings.MessagesDbConnectionString, false);
            
            _sentMessagesModel = new SentMessagesModel(messagesDbTools, _serviceModel, this);
            await _sentMessagesModel.InitAsync();

            _receivedMessagesModel = new ReceivedMessagesModel(messagesDbTools, _serviceModel, this);
            await _receivedMessagesModel.InitAsync();

            _draftMessagesModel = new DraftMessagesModel(messagesDbTools, _serviceModel, this);
            await _draftMessagesModel.InitAsync();

            // The property names here are the binding paths resolved against DataContext, so
            // renaming one breaks the bindings that use it.
            this.DataContext = new
                    {
                        Settings = _serviceModel,
                        ServiceStatusModel = _serviceStatusModel,
                        SentMessages = _sentMessagesModel,
                        ReceivedMessages = _receivedMessagesModel,
                        DraftMessages = _draftMessagesModel,
                        ServiceMessages = _serviceMessagesModel
                    };

            // Version info in title
            var version = typeof(ServiceWindow).Assembly.GetName().Version;

            var productVersion = FileVersionInfo.GetVersionInfo(typeof(ServiceWindow).Assembly.Location).ProductVersion;

            if (version.Build != 0)
            {
                this.Title += $" ({productVersion})";
            }
        }

        private static void ConfigureLogger()
        {
            // Replaces NLog's whole configuration: all loggers at Trace and above go to one daily
            // file, logs/${shortdate}.log under the base directory.
            var config = new NLog.Config.LoggingConfiguration();
            var fileTarget = new FileTarget();
            fileTarget.FileName = @"${basedir}/logs/${shortdate}.log";
            // Each line holds the time to the millisecond, the bracketed logger name, the level,
            // the message and any exception's full text.
            fileTarget.Layout = @"${date:format=HH\:mm\:ss.fff} [${logger}] ${level} ${message} ${exception:format=tostring}";
            config.AddTarget("file", fileTarget);
            NLog.Config.LoggingRule rule = new NLog.Config.LoggingRule("*", LogLevel.Trace, fileTarget);
            config.LoggingRules.Add(rule);
            NLog.LogManager.Configuration = config;
        }

        #region Service control

        #region Buttons handlers

        private async void Button_Start_Click(object sender, RoutedEventArgs e)
        {
            // The && short-circuits, so the folder check and its dialog run only while Start is
            // enabled, that is, while no service is running.
            if (this.Button_Start.IsEnabled && await this.PreStartChecking())
            {
                this._service = new Service(_serviceStatusModel, this._serviceModel, this._sentMessagesModel, _receivedMessagesModel, _draftMessagesModel, this);
                this.Button_Start.IsEnabled = false;

                // Disabling the settings flyout keeps configuration from being edited while the
                // service runs.
                this.SettingsFlyout.IsEnabled = false;

                // The draft model receives the service only through the Service constructor, not
                // through SetService.
                this._sentMessagesModel?.SetService(this._service);
                _receivedMessagesModel?.SetService(this._service);

                // Stop and GetAllMessage become usable only after Start has been called.
                this._service?.Start();

                this.Button_Stop.IsEnabled = true;

                this.Button_GetAllMessage.IsEnabled = true;
            }
        }

        private async Task<bool> PreStartChecking()
        {
            // Every check runs, so the message lists all missing folders; with only Sent missing
            // it reads: Please see: 'Sent messages folder';
            var okToStart = true;
            var message = "Please see: ";

            if (!Directory.Exists(this._serviceModel.OutFolder))
            {
                message += "'Outgoing messages folder'; ";
                okToStart = false;
            }

            if (!Directory.Exists(this._serviceModel.InFolder))
            {
                message += "'Received messages folder'; ";
                okToStart = false;
            }

            if (!Directory.Exists(this._serviceModel.SentFolder))
            {
                message += "'Sent messages folder'; ";
                okToStart = false;
            }

            if (!Directory.Exists(this._serviceModel.ErrorFolder))
            {
                message += "'Error messages folder'; ";
                okToStart = false;
            }

            MetroDialogSettings mySettings = new MetroDialogSettings()
            {
                AffirmativeButtonText = "Ok",
                AnimateShow = true,
                AnimateHide = false
            };

            if (!okToStart)
            {
                // Awaited so false is returned only after the user closes the dialog.
                await this.ShowMessageAsync("Incorrect paths of folders", message, MessageDialogStyle.Affirmative, mySettings);
            }
            
            return okToStart;
        }

        private void Button_Stop_Click(object sender, RoutedEventArgs e)
        {
            // A disabled Start button is taken to mean that a service is running.
            if (!this.Button_Start.IsEnabled)
            {
                this.StopService();
            }
        }

        private void StopService()
        {
            // The null check lets the closing handler call this when no service was started; the
            // buttons always return to the stopped layout.
            if (this._service != null)
            {
                this._service.Stop();
            }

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
            // A non-Flyout item at that position makes the toggle a no-op.
            var flyout = this.Flyouts.Items[index] as Flyout;

            if (flyout == null)
            {
                return;
            }

            flyout.IsOpen = !flyout.IsOpen;
        }

        private async void Button_GetAllMessage_Click(object sender, RoutedEventArgs e)
        {
            if (!this.Button_Start.IsEnabled) {

                // Disabled for the duration so that clicks cannot start overlapping fetches.
                this.Button_GetAllMessage.IsEnabled = false;
                try
                {
                    await this._sentMessagesModel.GetAllMessages();
                }
                finally
                {
                    // The received fetch runs even if the sent fetch threw, and the button is
                    // re-enabled in every case; any exception then propagates from this async void
                    // handler.
                    try
                    {
                        await _receivedMessagesModel.GetAllMessages();
                    }
                    finally
                    {
                        this.Button_GetAllMessage.IsEnabled = true;
                    }
                }
            }
        }

        #endregion Buttons handlers

        private async void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Must be set before the await: WPF reads Cancel when the handler returns at its first
            // await, so the window never closes on its own and the Affirmative branch shuts down
            // the application instead.
            e.Cancel = true;

            MetroDialogSettings mySettings = new MetroDialogSettings()
            {
                AffirmativeButtonText = "Yes",
                NegativeButtonText = "Cancel",
                AnimateShow = true,
                AnimateHide = false
            };

            var result = await this.ShowMessageAsync(string.Empty,
              "Do you want to close application?",
              MessageDialogStyle.AffirmativeAndNegative,
              mySettings);

            switch (result)
            {
                // Negative (the Cancel button) leaves the window open.
                case MessageDialogResult.Negative:
                break;
                case MessageDialogResult.Affirmative:
                    // Order: internal server first, then the service, then application shutdown.
                    this._selfHostServer?.Stop();
                    StopService();
                    System.Windows.Application.Current.Shutdown();
                break;
            }
        }

        #endregion Service control

        public void AddNewServiceMessage(string message, ServiceMessageType type)
        {
            // Only Info and Error update the status bar, with Error shown in light coral; other
            // types are still added to the history below.
            switch (type)
            {
                case ServiceMessageType.Info:
                    // Creating WPF elements requires the UI thread; callers on other threads
                    // should go through CurrentDispatcher.
                    this.LastServiceMessage.Content = new TextBlock() 
                    { 
                        Text = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}", 
                        SnapsToDevicePixels = true 
                    };
                break;
                case ServiceMessageType.Error:
                    this.LastServiceMessage.Content = new TextBlock() 
                    { 
                        Text = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}", 
                        SnapsToDevicePixels = true,
                        Foreground = Brushes.LightCoral
                    };
                break;
            }

            // DateTime.Now is read a second time, so the recorded time may be slightly later than
            // the displayed one.
            this._serviceMessagesModel.Messages.Add(new ServiceMessage
            {
                Type = type,
                DateTime = DateTime.Now,
                Text = message
            });
        }
    }
}
