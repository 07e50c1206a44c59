using System;
using System.Reflection;
using FluentMigrator;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Announcers;
using FluentMigrator.Runner.Initialization;
using FluentMigrator.Runner.Processors;
using CYVANO.Gateway.Data.ConfigDb;
using CYVANO.Gateway.Data.MessagesDb;

namespace CYVANO.Gateway.Data.Manage
{
    /// <summary>
    /// Subclasses supply only ExecuteImplement; Execute picks the migration set and opens and
    /// disposes the processor around it.
    /// </summary>
    public abstract class MigrationCommand : CommandBase
    {
        protected abstract void ExecuteImplement(MigrationRunner runner);

        public MigrationCommand(string connectionString)
            : base(connectionString)
        {
        }

        public void Execute()
        {
            // ShowSql makes every executed statement appear in the NLog output, not just migration
            // names.
            Announcer announcer = new NLogAnnouncer
            {
                ShowSql = true,
                ShowElapsedTime = true
            };

            Assembly migrationAssembly = null;
            RunnerContext context = null;
            IMigrationProcessorFactory factory = null;

            // The database kind is chosen by a substring match on the whole connection string, and
            // ConfigDb is tested first, so a string containing both names gets the config
            // migrations.
            if (ConnectionString.Contains("ConfigDb"))
            {
                migrationAssembly = typeof(ConfigDb.ConfigDb).Assembly;
                factory = ConfigDbTools.GetMigrationProcessorFactory();
                context = new RunnerContext(announcer)
                {
                    ApplicationContext = ConfigDbTools.CreateApplicationContext(ConnectionString)
                };
            }
            else if (ConnectionString.Contains("MessagesDb"))
            {
                migrationAssembly = typeof(MessagesDb.MessagesDb).Assembly;
                factory = MessagesDbTools.GetMigrationProcessorFactory();
                context = new RunnerContext(announcer)
                {
                    ApplicationContext = MessagesDbTools.CreateApplicationContext(ConnectionString)
                };
            }
            else
            {
                throw new Exception($"ConnectionString {ConnectionString} does not define.");
            }

            ProcessorOptions options = new ProcessorOptions
            {
                Timeout = 60
            }; // 60 seconds

            // The processor is disposed once ExecuteImplement returns, so the runner must not be
            // kept or used after that call.
            using (IMigrationProcessor processor = factory.Create(ConnectionString, announcer, options))
            {
                MigrationRunner runner = new MigrationRunner(migrationAssembly, context, processor);
                ExecuteImplement(runner);
            }
        }
    }
}
