/*
 * An Excel bulk item that exposes each sheet as a data item.
 */
using System;
using System.Collections.Generic;

namespace CYVANO.Converter.Interfaces
{
    // Файл Excel
    interface IExcelItem : IBulkItem
    {
        List<IDataItem> Sheets { get; }
    }
}
