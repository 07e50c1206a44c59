/*
 * Gives a connection to the messages database its four mapped tables and exposes that connection
 * through IDatabase. Each IDatabase member is implemented explicitly and forwards to the
 * connection's own member of the same name.
 */
using System.Data;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider;

namespace CYVANO.Gateway.Data.MessagesDb
{
    public class MessagesDb : DatabaseAbstract, IDatabase
    {
        #region Defaults

        /// <summary>
        /// Used only by the parameterless IDatabase.BeginTransaction below.
        /// </summary>
        private const IsolationLevel DefaultIsolationLevel = IsolationLevel.Snapshot;

        #endregion

        #region Construction

        /// <summary>
        /// The constructor is internal, so code outside this assembly gets instances through
        /// MessagesDbTools.Create, which passes the shared provider and connection string.
        /// </summary>
        internal MessagesDb(IDataProvider provider, string connection) 
            : base(provider, connection, "MessagesDB")
        {
        }

        #endregion

        #region Tables

        /// <summary>
        /// GetTable runs on every access. It only builds a queryable table, and no rows are read
        /// until a query on it is enumerated.
        /// </summary>
        public ITable<SentMessage> SentMessages => GetTable<SentMessage>();

        public ITable<ReceivedMessage> ReceivedMessages => GetTable<ReceivedMessage>();

        public ITable<DraftMessage> DraftMessages => GetTable<DraftMessage>();

        public ITable<XmlContent> XmlContents => GetTable<XmlContent>();

        #endregion

        #region Implementation of IDatabase

        /// <summary>
        /// The implementation is explicit, so the Snapshot default applies only when a call goes
        /// through an IDatabase reference. A call on MessagesDb itself reaches the base
        /// BeginTransaction directly.
        /// </summary>
        DataConnectionTransaction IDatabase.BeginTransaction()
        {
            return BeginTransaction(DefaultIsolationLevel);
        }

        DataConnectionTransaction IDatabase.BeginTransaction(
            IsolationLevel isolationLevel)
        {
            return BeginTransaction(isolationLevel);
        }

        /// <summary>
        /// The explicit interface member is not reachable through this, so this.Query binds to
        /// LinqToDB's Query extension and does not call itself again.
        /// </summary>
        System.Collections.Generic.IEnumerable<T> IDatabase.Query<T>(string sql,
            params DataParameter[] parameters)
        {
            return this.Query<T>(sql, parameters);
        }

        IDbConnection IDatabase.Connection
        {
            get => Connection;
        }

        IDbTransaction IDatabase.Transaction
        {
            get => Transaction;
        }

        #endregion
    }
}
