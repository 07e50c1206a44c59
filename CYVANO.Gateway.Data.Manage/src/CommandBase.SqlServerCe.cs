/*
 * Base for the database management commands. It stores the connection string, shares one logger
 * across all commands, and checks whether the SQL Server Compact file named by the connection
 * string's data source exists.
 */
using NLog;
using System.Data.SqlServerCe;
using System.IO;

namespace CYVANO.Gateway.Data.Manage
{
    public abstract class CommandBase
    {
        public static NLog.ILogger Log { get; private set; } = LogManager.GetLogger("Database Manage");

        public string ConnectionString { get; private set; }

        public CommandBase(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public bool DbIsExist()
        {
            // Only the file's presence is checked; the database itself is not opened.
            var filePath = new SqlCeConnectionStringBuilder(ConnectionString).DataSource;
            if (File.Exists(filePath))
            {
                return true;
            }
            return false;
        }
    }
}
