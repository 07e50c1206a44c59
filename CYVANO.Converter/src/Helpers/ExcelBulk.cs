/*
 * Holds a sender code with the parsed sheets of an Excel workbook.
 */
using CYVANO.Converter.Interfaces;
using System.Collections.Generic;

namespace CYVANO.Converter.Helpers
{
  internal class ExcelBulk : IExcelItem, IBulkItem
  {
    public string SenderCode { get; set; }
    public List<IDataItem> Sheets { get; set; }
  }
}
