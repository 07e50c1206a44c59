/*
 * Runs FluentMigrator migrations against a database chosen by its connection string. Execute picks
 * the assembly holding the migrations and builds a service provider with an NLog announcer. It
 * then hands the resolved runner to the subclass's ExecuteImplement, which decides which migration
 * calls to make.
 */
using System;
using System.Reflection;
using FluentMigrator;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Announcers;
using FluentMigrator.Runner.Initialization;
using FluentMigrator.Runner.Processors;
using Microsoft.Extensions.DependencyInjection;
using CYVANO.Gateway.Data.ConfigDb;
using CYVANO.Gateway.Data.MessagesDb;

namespace CYVANO.Gateway.Data.Manage
{
    public abstract class MigrationCommand : CommandBase
    {
        protected abstract void ExecuteImplement(MigrationRunner runner);

        public MigrationCommand(string connectionString)
            : base(connectionString)
        {
        }

        public void Execute()
        {
            var announcer = new NLogAnnouncer
            {
                ShowSql = true,
                ShowElapsedTime = true
            };

            Assembly migrationAssembly = null;

            // The assembly is picked by a substring match on the whole connection string, and
            // ConfigDb is tested first. A string holding both names uses the ConfigDb migrations,
            // and one holding neither throws.
            if (ConnectionString.Contains("ConfigDb"))
            {
                migrationAssembly = typeof(ConfigDb.ConfigDb).Assembly;
            }
            else if (ConnectionString.Contains("MessagesDb"))
            {
                migrationAssembly = typeof(MessagesDb.MessagesDb).Assembly;
            }
            else
            {
                throw new Exception($"ConnectionString {ConnectionString} does not define.");
            }

            // Commands time out after 60 seconds. The runner and its processor are disposed once
            // ExecuteImplement returns, so the runner must not be kept or used after that call.
            using (var services = MigrationServices.Create(ConnectionString, migrationAssembly, announcer, TimeSpan.FromSeconds(60)))
            {
                // The cast needs the registered IMigrationRunner to be a MigrationRunner, or it
                // throws InvalidCastException.
                MigrationRunner runner = (MigrationRunner)services.GetRequiredService<IMigrationRunner>();
                ExecuteImplement(runner);
            }
        }
    }
}
