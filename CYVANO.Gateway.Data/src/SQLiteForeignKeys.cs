using System;
using System.Collections.Generic;
using System.Linq;
using FluentMigrator.Expressions;
using FluentMigrator.Runner.Conventions;

namespace CYVANO.Gateway.Data
{
    /// <summary>
    /// SQLite takes foreign keys only inside CREATE TABLE, so FluentMigrator's SQLite generator refuses
    /// a key created on its own. A key that a migration creates on a table created earlier in the same
    /// run is moved onto that table's column, before anything runs: the generator then writes it into
    /// the CREATE TABLE and leaves out the key's own statement. Any other key is still refused.
    /// </summary>
    public sealed class SQLiteForeignKeys : IColumnsConvention, IForeignKeyConvention
    {
        private readonly Dictionary<string, CreateTableExpression> _createdTables =
            new Dictionary<string, CreateTableExpression>(StringComparer.OrdinalIgnoreCase);

        public IColumnsExpression Apply(IColumnsExpression expression)
        {
            if (expression is CreateTableExpression table)
                _createdTables[table.TableName] = table;

            return expression;
        }

        public IForeignKeyExpression Apply(IForeignKeyExpression expression)
        {
            var key = expression.ForeignKey;

            if (expression is CreateForeignKeyExpression && key.ForeignColumns.Count == 1
                && _createdTables.TryGetValue(key.ForeignTable, out var table))
            {
                var column = table.Columns.Single(c => c.Name == key.ForeignColumns.Single());
                column.IsForeignKey = true;
                column.ForeignKey = key;
            }

            return expression;
        }
    }
}
