using System;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB.Mapping;

namespace CYVANO.Gateway.Data
{
    /// <summary>
    /// The linq2db mapping of an entity, so migrations name tables and columns as the entities do.
    /// </summary>
    public class TableMetadata<T>
    {
        private readonly EntityDescriptor _descriptor = MappingSchema.Default.GetEntityDescriptor(typeof(T));

        public string Name => _descriptor.Name.Name;

        /// <summary>
        /// Column name mapped to the property the expression reads.
        /// </summary>
        public string Column<TValue>(Expression<Func<T, TValue>> property)
        {
            var body = property.Body is UnaryExpression conversion ? conversion.Operand : property.Body;
            var memberName = ((MemberExpression)body).Member.Name;

            return _descriptor.Columns.Single(c => c.MemberName == memberName).ColumnName;
        }

        /// <summary>
        /// Mapping of the column with this name.
        /// </summary>
        public ColumnDescriptor Column(string name)
        {
            return _descriptor.Columns.Single(c => c.ColumnName == name);
        }
    }
}
