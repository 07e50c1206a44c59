using System;
using FluentMigrator.Runner.Announcers;
using FluentMigrator.Runner.Logging;
using Microsoft.Extensions.Logging;
using NLog;

#pragma warning disable 612, 618 // FluentMigrator keeps announcers as obsolete; its loggers hand on to them.

namespace CYVANO.Gateway.Data
{
    /// <summary>
    /// Sends FluentMigrator's migration output (headings, SQL when ShowSql, times when
    /// ShowElapsedTime, errors) to NLog. Given to the runner as its logger provider.
    /// </summary>
    public class NLogAnnouncer : Announcer, ILoggerProvider
    {
        private static readonly NLog.ILogger Log = LogManager.GetLogger("Migration");

        public override void Write(string message, bool escaped)
        {
            Log.Info(message);
        }

        public override void Error(string message)
        {
            Log.Error(message);
        }

        Microsoft.Extensions.Logging.ILogger ILoggerProvider.CreateLogger(string categoryName)
        {
            return new AnnouncerFluentMigratorLogger(this);
        }

        void IDisposable.Dispose()
        {
        }
    }
}
