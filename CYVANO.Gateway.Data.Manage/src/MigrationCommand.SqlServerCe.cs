/*
 * Template for migration commands. Execute looks for "ConfigDb" or "MessagesDb" in the connection
 * string to choose the migration assembly, processor factory and application context. It then
 * opens a processor with an announcer that logs SQL and elapsed time, builds a MigrationRunner,
 * and hands it to the subclass's ExecuteImplement. The processor is disposed once ExecuteImplement
 * returns or throws.
 */
using FluentMigrator.Runner;
using FluentMigrator.Runner.Announcers;
using FluentMigrator.Runner.Initialization;
using FluentMigrator.Runner.Processors;
using CYVANO.Gateway.Data.ConfigDb;
using CYVANO.Gateway.Data.MessagesDb;
using System;
using System.Linq;

namespace CYVANO.Gateway.Data.Manage
{
    public abstract class MigrationCommand : CommandBase
    {
        public MigrationCommand(string connectionString)
            : base(connectionString)
        {
        }

        public void Execute()
        {
            // Configure the announcer to use the built in logger
            var announcer = new NLogAnnouncer() { ShowSql = true, ShowElapsedTime = true };

            var assembly = (System.Reflection.Assembly)null;
            var runnerContext = (RunnerContext)null;
            // Create the factory to use for processing the database migrations
            var processorFactory = (IMigrationProcessorFactory)null;
            // This is a plain substring match and ConfigDb is tested first, so a string containing
            // both names is treated as ConfigDb.
            if (ConnectionString.Contains("ConfigDb"))
            {
                assembly = typeof(ConfigDb.ConfigDb).Assembly;
                processorFactory = ConfigDbTools.GetMigrationProcessorFactory();
                runnerContext = new RunnerContext(announcer)
                {
                    ApplicationContext = ConfigDbTools.CreateApplicationContext(ConnectionString)
                };
            }
            else if (ConnectionString.Contains("MessagesDb"))
            {
                assembly = typeof(MessagesDb.MessagesDb).Assembly;
                processorFactory = MessagesDbTools.GetMigrationProcessorFactory();
                runnerContext = new RunnerContext(announcer)
                {
                    ApplicationContext = MessagesDbTools.CreateApplicationContext(ConnectionString)
                };
            }
            else
            {
                // Any other connection string fails here, before a processor is created.
                throw new Exception("ConnectionString " + ConnectionString + " does not define.");
            }

            var options = new ProcessorOptions { Timeout = 60 };

            // Execute the migrations  
            using (var processor = processorFactory.Create(ConnectionString, announcer, options))
            {
                // The runner reads migrations from the assembly chosen above and applies them
                // through this processor.
                var runner = new MigrationRunner(assembly, runnerContext, processor);

                ExecuteImplement(runner);
            }
        }

        /// <summary>
        /// Subclasses decide which migrations to run, and the runner is usable only during this
        /// call because its processor is disposed afterward.
        /// </summary>
        protected abstract void ExecuteImplement(MigrationRunner runner);
    }
}
