using System.Data.SqlClient;
using Microsoft.Data.Sqlite;

namespace CYVANO.Gateway.Data.Manage.Commands
{
    public sealed class CreateDatabaseCommand : CommandBase
    {
        public CreateDatabaseCommand(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Opening the SQLite connection creates the file; nothing here checks for an existing
        /// file, so call DbIsExist first.
        /// </summary>
        public void Execute()
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(this.ConnectionString);

            string fileName = sb.DataSource;

            Log.Info($"Creating database {fileName}.");

            using (SqliteConnection connection = new SqliteConnection(ConnectionString))
                connection.Open();

            Log.Info("Success!");
        }
    }
}
