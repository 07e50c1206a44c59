/*
 * A tabular data item: a file name, a message action and cells held as jagged rows.
 */
using System;
using CYVANO.Converter.Helpers;

namespace CYVANO.Converter.Interfaces
{
    public interface IDataItem
    {
        MessageAction Action { get; }
        string FileName { get; }
        int RowCount { get; }
        int ColumnCount { get;}
        string[][] Data { get; }
    }
}
