/*
 * Gives each test its own folder under the system temp path, a database file name in it and a
 * SQLite connection string, plus a helper that runs SQL and returns the first column of each row
 * as text. The file is not created here; opening it or running a command does that. Dispose clears
 * the connection pools before deleting the folder, so pooled connections are not left holding the
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace CYVANO.Gateway.Data.Tests
{
    /// <summary>
    /// A database file name in a new temp folder, its connection string, and plain SQL on it.
    /// </summary>
    internal sealed class TempDatabase : IDisposable
    {
        /// <summary>
        /// The GUID in N format is 32 hex digits, so tests running in parallel never share a
        /// folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "gwdata-" + Guid.NewGuid().ToString("N"));

        public TempDatabase(string fileName)
        {
            Directory.CreateDirectory(_folder);
            FilePath = Path.Combine(_folder, fileName);
            ConnectionString = $"Data Source={FilePath};";
        }

        public string FilePath { get; }

        public string ConnectionString { get; }

        /// <summary>
        /// Each call opens and closes its own connection. NULL becomes null and other values go
        /// through Convert.ToString, so an integer such as 10025 comes back as "10025". A statement
        /// with no result rows gives an empty list.
        /// </summary>
        public List<string> Strings(string sql)
        {
            var values = new List<string>();
            using (var connection = new SqliteConnection(ConnectionString))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        values.Add(reader.IsDBNull(0) ? null : Convert.ToString(reader.GetValue(0)));
            }
            return values;
        }

        public void Execute(string sql)
        {
            // Strings runs any statement, so its empty result is simply discarded.
            Strings(sql);
        }

        /// <summary>
        /// Schema, applied versions and rows ever inserted, to compare before and after a run.
        /// </summary>
        public string State()
        {
            // Each aggregate query returns exactly one row, so [0] always exists. On an empty
            // table group_concat and sum give NULL, which Join writes as empty text.
            return string.Join("|", Strings("select group_concat(sql, ';') from sqlite_master")[0],
                Strings("select group_concat(Version) from VersionInfo")[0], Strings("select sum(seq) from sqlite_sequence")[0]);
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }
    }
}
