using System;
using System.Reflection;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Conventions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace CYVANO.Gateway.Data
{
    /// <summary>
    /// FluentMigrator's runner for one SQLite database and the migrations of one assembly; the
    /// runner is taken from the returned services and lives as long as they do. Foreign keys are
    /// written as <see cref="SQLiteForeignKeys"/> tells.
    /// </summary>
    public static class MigrationServices
    {
        public static ServiceProvider Create(string connectionString, Assembly migrationAssembly, NLogAnnouncer announcer, TimeSpan commandTimeout)
        {
            var foreignKeys = new SQLiteForeignKeys();
            var conventions = new DefaultConventionSet();
            conventions.ColumnsConventions.Add(foreignKeys);
            conventions.ForeignKeyConventions.Add(foreignKeys);

            return new ServiceCollection()
                .AddFluentMigratorCore()
                .ConfigureRunner(runner => runner
                    .AddSQLite()
                    .WithGlobalConnectionString(connectionString)
                    .WithGlobalCommandTimeout(commandTimeout)
                    .ScanIn(migrationAssembly).For.Migrations())
                .AddSingleton<IConventionSet>(conventions)
                .AddLogging(logging => logging.AddProvider(announcer))
                .BuildServiceProvider(false);
        }
    }
}
