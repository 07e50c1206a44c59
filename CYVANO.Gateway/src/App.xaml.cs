/*
 * Logs any exception that escapes a dispatcher handler as fatal under the "Application" logger.
 */
namespace CYVANO.Gateway
{
    using NLog;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App
    {
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var loggerErrors = LogManager.GetLogger("Application");
            // Handled is left false, so WPF's default crash handling still runs after this entry
            // is written.
            loggerErrors.Fatal(e.Exception, "DispatcherUnhandledException");
        }
    }
}
