/*
 * Linq to DB data connection for the configuration database. It exposes the Application, Users and
 * ServiceUrls tables as queryable ITable properties. It implements IDatabase explicitly, so each
 * interface member forwards to the inherited DatabaseAbstract member. Instances are made by
 * ConfigDbTools.Create with that class's provider and connection string.
 */
using System.Collections.Generic;
using System.Data;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider;
using CYVANO.Gateway.Data.Interfaces;

namespace CYVANO.Gateway.Data.ConfigDb
{
    /// <summary>
    /// Технологическая служба база данных
    /// </summary>
    public class ConfigDb : DatabaseAbstract, IDatabase
    {
        /// <summary>
        /// Used only by the parameterless IDatabase.BeginTransaction; the overload that takes a
        /// level passes the caller's level through unchanged.
        /// </summary>
        private const IsolationLevel DefaultIsolationLevel = IsolationLevel.Snapshot;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigDb"/> class.
        /// </summary>
        /// <param name="provider">Data provider instance</param>
        /// <param name="connection">Connection string</param>
        internal ConfigDb(IDataProvider provider, string connection)
            : base(provider, connection, "ConfigDB")
        {
        }

        /// <summary>
        /// Each access calls GetTable, which returns a query source; the database is not touched
        /// until a query built on it is enumerated.
        /// </summary>
        public ITable<Application> Application => GetTable<Application>();
        public ITable<User> Users => GetTable<User>();

        public ITable<ServiceUrl> ServiceUrls => GetTable<ServiceUrl>();

        #region IDatabase

        DataConnectionTransaction IDatabase.BeginTransaction()
        {
            return BeginTransaction(DefaultIsolationLevel);
        }

        DataConnectionTransaction IDatabase.BeginTransaction(IsolationLevel isolationLevel)
        {
            return BeginTransaction(isolationLevel);
        }

        IDbConnection IDatabase.Connection => Connection;
        IDbTransaction IDatabase.Transaction => Transaction;

        IEnumerable<T> IDatabase.Query<T>(string sql, params DataParameter[] parameters)
        {
            return this.Query<T>(sql, parameters);
        }
        #endregion
    }
}
