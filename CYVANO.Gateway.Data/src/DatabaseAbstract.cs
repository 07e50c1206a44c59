using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider;

namespace CYVANO.Gateway.Data
{
    /// <summary>
    /// A linq2db connection to one of the application's databases.
    /// </summary>
    public abstract class DatabaseAbstract : DataConnection
    {
        protected DatabaseAbstract(IDataProvider provider, string connectionString, string name)
            : base(new DataOptions().UseConnectionString(provider, connectionString))
        {
            Name = name;
        }

        /// <summary>
        /// Name of the database, as the derived class gives it.
        /// </summary>
        public string Name { get; }

        public ITable<T> GetTable<T>() where T : class
        {
            return DataExtensions.GetTable<T>(this);
        }
    }
}
