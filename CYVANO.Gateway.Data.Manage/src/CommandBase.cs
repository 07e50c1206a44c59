/*
 * Holds the connection string and a shared NLog logger for database commands, and checks whether
 * the database file named by its data source exists.
 */
using System.Data.SqlClient;
using System.IO;
using NLog;

namespace CYVANO.Gateway.Data.Manage
{
    public abstract class CommandBase
    {
        public static ILogger Log { get; private set; } = LogManager.GetLogger("Database Manage");

        public string ConnectionString { get; private set; }

        public CommandBase(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public bool DbIsExist()
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(ConnectionString);

            // The Data Source value is taken as a file path, and File.Exists gives false for a
            // missing or empty path.
            string fileName = sb.DataSource;

            if (File.Exists(fileName))
            {
                return true;
            }

            return false;
        }
    }
}
