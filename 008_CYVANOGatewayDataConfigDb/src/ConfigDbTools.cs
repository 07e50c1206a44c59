using System.Data.SqlClient;
using System.Reflection;
using FluentMigrator;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Announcers;
using FluentMigrator.Runner.Initialization;
using FluentMigrator.Runner.Processors;
using FluentMigrator.Runner.Processors.SqlServer;
using LinqToDB.DataProvider;
using LinqToDB.DataProvider.SqlCe;
using CYVANO.Gateway.Data.Interfaces;

namespace CYVANO.Gateway.Data.ConfigDb
{
    /// <summary>
    /// ConfigDb database helper class 
    /// </summary>
    public sealed class ConfigDbTools : IDatabaseTools<ConfigDb>
    {
        /// <summary>
        /// Kept so each ConfigDb made by Create receives the same connection string the migrations
        /// ran against.
        /// </summary>
        private readonly string _connectionString;
        private readonly IDataProvider _dataProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigDbTools"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="updateToLatestMigration">if set to <c>true</c> [update to latest migration].</param>
        public ConfigDbTools(string connectionString, bool updateToLatestMigration = false)
        {
            _connectionString = connectionString;
            // The provider is made once and shared by every ConfigDb this instance creates.
            _dataProvider = CreateDataProvider();

            // Migration runs inside the constructor, so a failed upgrade throws here and no tools
            // instance is returned.
            if (updateToLatestMigration)
                MigrateToLatest();
        }

        /// <summary>
        /// Creates new instance of <see cref="ConfigDb"/>
        /// </summary>
        public ConfigDb Create()
        {
            return new ConfigDb(_dataProvider, _connectionString);
        }

        /// <summary>
        /// Applies every migration in the ConfigDb assembly that the database has not yet recorded,
        /// in version order. Migrations already applied are skipped, so calling this again on an
        /// up-to-date file does nothing.
        /// </summary>
        private void MigrateToLatest()
        {
            // ShowSql sends each executed statement to the log through the announcer.
            var announcer = new NLogAnnouncer {ShowSql = true};
            var runnerContext = new RunnerContext(announcer)
            {
                ApplicationContext = CreateApplicationContext(_connectionString)
            };

            // Migrations are found by scanning the assembly that holds ConfigDb, so a new
            // migration class must live there to be picked up.
            var asm = typeof(ConfigDb).Assembly;

            // PreviewOnly false makes the statements run for real; Timeout is the per-command
            // limit of 60.
            var processorOptions = new ProcessorOptions { PreviewOnly = false, Timeout = 60 };
            var factory = CreateMigrationProcessorFactory();

            // The processor holds the database connection and is disposed once MigrateUp returns
            // or throws.
            using (var processor = factory.Create(_connectionString, announcer, processorOptions))
            {
                var runner = new MigrationRunner(asm, runnerContext, processor);
                runner.MigrateUp();
            }
        }

        public static IMigrationProcessorFactory GetMigrationProcessorFactory()
        {
            //SqlServerCe support
            return new SqlServerCeProcessorFactory();
        }

        /// <summary>
        /// The database name is the DataSource part of the connection string, parsed with the SQL
        /// Server builder; a string it cannot parse throws here.
        /// </summary>
        public static ApplicationContext CreateApplicationContext(string connectionString)
        {
            return new ApplicationContext
            {
                DatabaseName = new SqlConnectionStringBuilder(connectionString).DataSource
            };
        }


        private IMigrationProcessorFactory CreateMigrationProcessorFactory()
        {
            //SqlServerCe support
            return GetMigrationProcessorFactory();
        }

        private IDataProvider CreateDataProvider()
        {
            return SqlCeTools.GetDataProvider();
        }

    }
}
