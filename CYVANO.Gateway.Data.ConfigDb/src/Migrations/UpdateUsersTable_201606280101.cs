/*
 * Keeps only the Users row with the highest Id and points every Application row at it.
 * Execute.WithConnection runs UpdateData on the migration's connection and transaction, and each
 * command is enlisted in that transaction. With an empty Users table, Max(Id) is NULL, userId
 * stays 0 and nothing changes.
 */
using System.Data;
using LinqToDB.Common;
using LinqToDB.Mapping;
using CYVANO.Gateway.Data.ConfigDb;

namespace CYVANO.Gateway.Data.ConfigDb.Migrations
{
    using System.Linq;
    using FluentMigrator;

    [Migration(2016, 06, 28, 1)]
    public class UpdateUsersTable_201606280101 : Migration
    {
        public override void Up() 
        {
            Execute.WithConnection(
                (conn, tran) => UpdateData(conn, tran));

        }

        public override void Down()
        {
        }

        void UpdateData(IDbConnection conn, IDbTransaction tran)
        {
            var userId = 0;
            using (var command = tran.Connection.CreateCommand())
            {
                command.Transaction = tran;
                command.CommandText = $"select Max(Id) from Users";

                var rdr = command.ExecuteReader();
                while (rdr.Read())
                {
                    if (!rdr.IsDBNull(0))
                        userId = rdr.GetInt32(0);
                }
                rdr.Close();
            }

            if (userId == 0)
                return;

            // There is no WHERE clause, so every Application row is updated. For example, with
            // Users Ids 1, 2 and 5, all rows get UserId 5, and users 1 and 2 are deleted only
            // after no row references them.
            var strSql = $"Update Application Set UserId = {userId}";

            using (var command = tran.Connection.CreateCommand())
            {
                command.Transaction = tran;
                command.CommandText = strSql;
                command.ExecuteNonQuery();
            }

            var sql = $"DELETE FROM [Users] WHERE Id <> {userId}";

            using (var command = tran.Connection.CreateCommand())
            {
                command.Transaction = tran;
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
    }
}
