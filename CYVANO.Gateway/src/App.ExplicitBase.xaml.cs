/*
 * Logs every exception that escapes the WPF dispatcher as Fatal through NLog's "Application"
 * logger, and leaves e.Handled unset.
 */
using NLog;
using System.Windows;
using System.Windows.Threading;

namespace CYVANO.Gateway
{
    public partial class App : Application
    {
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var logger = LogManager.GetLogger("Application");
            logger.Fatal(e.Exception, "DispatcherUnhandledException");
        }
    }
}
