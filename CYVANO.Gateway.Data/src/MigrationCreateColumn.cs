/*
 * Builds a FluentMigrator column definition from a linq2db column mapping. Create adds the named
 * column to the table being created and has WithType choose its SQL type. It then marks the column
 * nullable or not nullable from CanBeNull. WithType takes the mapping's DataType or, when that is
 * Undefined, asks the mapping schema about the member type. Any type the switch does not list
 * makes the migration throw NotSupportedException, naming the table and column.
 */
using System;
using FluentMigrator.Builders.Create.Table;
using LinqToDB;
using LinqToDB.Mapping;

namespace CYVANO.Gateway.Data
{
    /// <summary>
    /// Adds a column to a table being created with the type, length and nullability that the
    /// linq2db mapping gives it.
    /// </summary>
    public static class MigrationCreateColumn
    {
        public static void Create(ICreateTableWithColumnSyntax table, string tableName, ColumnDescriptor column)
        {
            var typed = WithType(table.WithColumn(column.ColumnName), tableName, column);

            if (column.CanBeNull)
                typed.Nullable();
            else
                typed.NotNullable();
        }

        private static ICreateTableColumnOptionOrWithColumnSyntax WithType(ICreateTableColumnAsTypeSyntax column, string tableName, ColumnDescriptor mapping)
        {
            var dataType = mapping.DataType;
            // Nullable<T> is unwrapped before the lookup, so an int? member with no DataType maps
            // like an int column; its nullability comes from CanBeNull in Create, not from this
            // type.
            if (dataType == DataType.Undefined)
                dataType = mapping.MappingSchema.GetDataType(Nullable.GetUnderlyingType(mapping.MemberType) ?? mapping.MemberType).Type.DataType;

            var length = mapping.Length;

            switch (dataType)
            {
                case DataType.NChar:
                    // A fixed-length string with no mapped length gets length 1, in both the
                    // Unicode and the ANSI case.
                    return column.AsFixedLengthString(length ?? 1);
                case DataType.Char:
                    return column.AsFixedLengthAnsiString(length ?? 1);
                case DataType.NVarChar:
                    // With no mapped length, the parameterless overload leaves the column size to
                    // FluentMigrator.
                    return length.HasValue ? column.AsString(length.Value) : column.AsString();
                case DataType.VarChar:
                    return length.HasValue ? column.AsAnsiString(length.Value) : column.AsAnsiString();
                case DataType.NText:
                    // NText and Text have no call of their own here, so both become strings sized
                    // int.MaxValue.
                    return column.AsString(int.MaxValue);
                case DataType.Text:
                    return column.AsAnsiString(int.MaxValue);
                case DataType.Boolean:
                    return column.AsBoolean();
                case DataType.Int32:
                    return column.AsInt32();
                case DataType.Int64:
                    return column.AsInt64();
                case DataType.Decimal:
                    return column.AsDecimal();
                case DataType.Double:
                    return column.AsDouble();
                case DataType.DateTime:
                case DataType.DateTime2:
                    return column.AsDateTime();
                case DataType.Guid:
                    return column.AsGuid();
                // Every other DataType, such as Int16, Byte or Binary, ends in this exception
                // rather than in a guessed column type.
                default:
                    throw new NotSupportedException($"Column {tableName}.{mapping.ColumnName}: no migration type for {dataType}.");
            }
        }
    }
}
