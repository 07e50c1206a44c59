/*
 * Describes one database's connection: starting transactions, reaching the current connection and
 * transaction, and running raw SQL whose rows map to T.
 */
using System.Collections.Generic;
using System.Data;
using LinqToDB.Data;

namespace CYVANO.Gateway.Data
{
    /// <summary>
    /// Connection, transactions and raw SQL of one database.
    /// </summary>
    public interface IDatabase
    {
        DataConnectionTransaction BeginTransaction();

        DataConnectionTransaction BeginTransaction(IsolationLevel isolationLevel);

        IDbConnection Connection { get; }

        IDbTransaction Transaction { get; }

        IEnumerable<T> Query<T>(string sql, params DataParameter[] parameters);
    }
}
