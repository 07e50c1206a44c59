using System;
using System.Data.SqlClient;
using System.Reflection;
using FluentMigrator;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Announcers;
using FluentMigrator.Runner.Initialization;
using FluentMigrator.Runner.Processors;
using Microsoft.Extensions.DependencyInjection;
using LinqToDB.DataProvider;
using LinqToDB.DataProvider.SQLite;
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

            // Migrations are found by scanning the assembly that holds ConfigDb, so a new
            // migration class must live there to be picked up.
            var asm = typeof(ConfigDb).Assembly;

            // The statements run for real; Timeout is the per-command limit of 60 seconds.
            // The runner holds the database connection and is disposed once MigrateUp returns
            // or throws.
            using (var services = MigrationServices.Create(_connectionString, asm, announcer, TimeSpan.FromSeconds(60)))
            {
                var runner = services.GetRequiredService<IMigrationRunner>();
                runner.MigrateUp();
            }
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

        private IDataProvider CreateDataProvider()
        {
            return SQLiteTools.GetDataProvider(SQLiteProvider.Microsoft);
        }

    }
}
