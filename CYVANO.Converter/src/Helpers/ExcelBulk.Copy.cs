/*
 * Groups the sheets read from one workbook with their sender code.
 */
using CYVANO.Converter.Interfaces;
using System;
using System.Collections.Generic;

namespace CYVANO.Converter.Helpers
{
    internal class ExcelBulk: IExcelItem, IBulkItem
    {
        public string SenderCode { get; set; }
        public List<IDataItem> Sheets { get; set; }

    }
}
