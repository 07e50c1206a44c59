using FluentMigrator;
using FluentMigrator.Runner.Announcers;
using FluentMigrator.Runner.Initialization;
using FluentMigrator.Runner.Processors;
using FluentMigrator.Runner.Processors.SqlServer;
using LinqToDB.DataProvider;
using LinqToDB.DataProvider.SqlCe;
// ReSharper disable MemberHidesStaticFromOuterClass

namespace CYVANO.Gateway.Data.MessagesDb
{
    /// <summary>
    /// Hands out MessagesDb instances that share one connection string and one SQL Server Compact
    /// data provider.
    /// </summary>
    public sealed class MessagesDbTools : Interfaces.IDatabaseTools<MessagesDb>
    {
        private readonly string _connectionString;
        private readonly IDataProvider _dataProvider;

        /// <summary>
        /// With updateToLatestMigration set, every pending migration runs before the constructor
        /// returns, so a failed migration makes construction throw.
        /// </summary>
        public MessagesDbTools(string connectionString, bool updateToLatestMigration = false)
        {
            _connectionString = connectionString;
            _dataProvider = CreateDataProvider();

            // The data provider is created first so the object is complete before migration
            // starts.
            if (updateToLatestMigration) MigrateToLatest();
        }

        public MessagesDb Create()
        {
            return new MessagesDb(_dataProvider, _connectionString);
        }

        private void MigrateToLatest()
        {
            // ShowSql sends every migration statement to the log.
            var announcer = new NLogAnnouncer {ShowSql = true};
            var runnerContext = new RunnerContext(announcer)
            {
                ApplicationContext = CreateApplicationContext(_connectionString)
            };

            var migrationAssembly = typeof(MessagesDb).Assembly;
            // Timeout is in seconds, so each migration command gets 1 second.
            var options = new ProcessorOptions
            {
                PreviewOnly = false,
                Timeout = 1
            };

            var processFactory = CreateMigrationProcessorFactory();

            // The processor owns the migration connection and is disposed once MigrateUp finishes
            // or throws.
            using (var processor = processFactory.Create(_connectionString, announcer, options))
            {
                var runner = new MigrationRunner(migrationAssembly, runnerContext, processor);
                // Applies, in version order, every migration in the MessagesDb assembly that is
                // newer than the recorded version.
                runner.MigrateUp();
            }
        }

        public static IMigrationProcessorFactory GetMigrationProcessorFactory()
        {
            return new SqlServerCeProcessorFactory();
        }

        /// <summary>
        /// Only DataSource is read from the connection string, so a string the SqlClient builder
        /// cannot parse throws here.
        /// </summary>
        public static ApplicationContext CreateApplicationContext(string connectionString)
        {
            return new ApplicationContext
            {
                DatabaseName = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString).DataSource
            };
        }

        private IMigrationProcessorFactory CreateMigrationProcessorFactory()
        {
            return GetMigrationProcessorFactory();
        }

        private IDataProvider CreateDataProvider()
        {
            return new SqlCeDataProvider();
        }
    }
}
