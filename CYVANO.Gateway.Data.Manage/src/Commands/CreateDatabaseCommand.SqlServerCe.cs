/*
 * Creates an empty SQL Server Compact database file at the connection string's data source,
 * logging the path before and a success message after.
 */
using System.Data.SqlServerCe;

namespace CYVANO.Gateway.Data.Manage.Commands
{
    /// <summary>
    /// Create SQL Server Compact database.
    /// </summary>
    public sealed class CreateDatabaseCommand : CommandBase
    {
        public CreateDatabaseCommand(string connectionString) : base(connectionString)
        {
        }

        public void Execute()
        {
            string filePath = new SqlCeConnectionStringBuilder(ConnectionString).DataSource;
            Log.Info("Creating database " + filePath + ".");

            var engine = new SqlCeEngine(ConnectionString);

            // If creation throws, the success message is not logged.
            engine.CreateDatabase();

            Log.Info("Success!");
        }
    }
}
