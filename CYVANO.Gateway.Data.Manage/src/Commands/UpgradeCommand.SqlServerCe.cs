/*
 * Migrates the database upward, either to a chosen version or to the latest, using the runner that
 * MigrationCommand.Execute builds and disposes.
 */
using FluentMigrator.Runner;
using System;

namespace CYVANO.Gateway.Data.Manage.Commands
{
    /// <summary>
    ///   Upgrade database to latest version.
    /// </summary>
    public sealed class UpgradeCommand : MigrationCommand
    {
        public UpgradeCommand(string connectionString) : base(connectionString)
        {
        }

        public long? Version { get; set; }

        protected override void ExecuteImplement(MigrationRunner runner)
        {
            // A null Version runs every pending migration, while a set Version, for example 5,
            // migrates up to version 5 and stops.
            if (Version != null)
            {
                Log.Info("Updating database to version " + Version.Value + ".");
                runner.MigrateUp(Version.Value);
            }
            else
            {
                Log.Info("Updating database to latest.");
                runner.MigrateUp();
            }

            Log.Info("Success!");
        }
    }
}
