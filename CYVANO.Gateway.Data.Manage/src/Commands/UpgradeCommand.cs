/*
 * Migrates the database up through the runner that MigrationCommand.Execute supplies, either to a
 * chosen version or to the newest available.
 */
using FluentMigrator.Runner;

namespace CYVANO.Gateway.Data.Manage.Commands
{
    public sealed class UpgradeCommand : MigrationCommand
    {
        public long? Version { get; set; }

        public UpgradeCommand(string connectionString)
            : base(connectionString)
        {
        }

        protected override void ExecuteImplement(MigrationRunner runner)
        {
            // A null Version means no target was set, so every pending migration is applied; with
            // a value such as 5, migrations run only up to version 5.
            if (Version.HasValue)
            {
                Log.Info($"Updating database to version {Version.Value.ToString()}.");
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
