using System.Data.SqlClient;
using System.Data.SqlServerCe;

namespace CYVANO.Gateway.Data.Manage.Commands
{
    public sealed class CreateDatabaseCommand : CommandBase
    {
        public CreateDatabaseCommand(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Nothing here checks for an existing file; call DbIsExist first, since the engine fails
        /// on a file that already exists.
        /// </summary>
        public void Execute()
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(this.ConnectionString);

            string fileName = sb.DataSource;

            Log.Info($"Creating database {fileName}.");

            SqlCeEngine engine = new SqlCeEngine(ConnectionString);
            engine.CreateDatabase();

            Log.Info("Success!");
        }
    }
}
