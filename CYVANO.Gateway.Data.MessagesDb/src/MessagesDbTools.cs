/*
 * Creates messages database connections that reuse one connection string and one SQLite provider,
 * both fixed in the constructor. When asked, the constructor first runs every pending migration
 * found in the MessagesDb assembly, so the schema is current before Create can be called.
 */
using System;
using FluentMigrator;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Announcers;
using FluentMigrator.Runner.Initialization;
using FluentMigrator.Runner.Processors;
using Microsoft.Extensions.DependencyInjection;
using LinqToDB.DataProvider;
using LinqToDB.DataProvider.SQLite;
// ReSharper disable MemberHidesStaticFromOuterClass

namespace CYVANO.Gateway.Data.MessagesDb
{
    /// <summary>
    /// Hands out MessagesDb instances that share one connection string and one SQLite data
    /// provider.
    /// </summary>
    public sealed class MessagesDbTools : Interfaces.IDatabaseTools<MessagesDb>
    {
        private readonly string _connectionString;
        private readonly IDataProvider _dataProvider;

        public MessagesDbTools(string connectionString, bool updateToLatestMigration = false)
        {
            _connectionString = connectionString;
            // Built once and shared by every MessagesDb that Create returns.
            _dataProvider = CreateDataProvider();

            // The migration runs synchronously here, so a failing migration throws out of the
            // constructor and no tools object is produced.
            if (updateToLatestMigration) MigrateToLatest();
        }

        public MessagesDb Create()
        {
            // Each call returns a new instance. Nothing is cached or reused between calls.
            return new MessagesDb(_dataProvider, _connectionString);
        }

        private void MigrateToLatest()
        {
            // ShowSql makes the announcer log every statement the migrations execute.
            var announcer = new NLogAnnouncer {ShowSql = true};

            var migrationAssembly = typeof(MessagesDb).Assembly;
            // Each migration command gets 1 second.
            // The runner owns the migration connection and is disposed once MigrateUp finishes
            // or throws.
            using (var services = MigrationServices.Create(_connectionString, migrationAssembly, announcer, TimeSpan.FromSeconds(1)))
            {
                var runner = services.GetRequiredService<IMigrationRunner>();
                runner.MigrateUp();
            }
        }

        /// <summary>
        /// The connection string is parsed with the SQL Server builder and its Data Source value
        /// becomes DatabaseName. A keyword that builder does not recognise makes the constructor
        /// throw ArgumentException.
        /// </summary>
        public static ApplicationContext CreateApplicationContext(string connectionString)
        {
            return new ApplicationContext
            {
                DatabaseName = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString).DataSource
            };
        }

        private IDataProvider CreateDataProvider()
        {
            // Selects the SQLite provider that is built on the Microsoft data client.
            return SQLiteTools.GetDataProvider(SQLiteProvider.Microsoft);
        }
    }
}
