using CYVANO.Converter.Interfaces;
using System;

namespace CYVANO.Converter.Helpers
{
  /// <summary>
  /// One parsed delimited file. When built by CsvFileProcessor, Data[0] is the file's first line
  /// and every row is ColumnCount wide.
  /// </summary>
  public class CsvFileItem : IDataItem
  {
    public MessageAction Action { get; set; }
    public string FileName { get; set; }
    public int RowCount { get; set; }
    public int ColumnCount { get; set; }
    public string[][] Data { get; set; }

    public CsvFileItem()
    {
    }

    public CsvFileItem(MessageAction action, string fileName, int rowCount, int columnCount, string[][] data)
    {
      Action = action;
      FileName = fileName;
      RowCount = rowCount;
      ColumnCount = columnCount;
      Data = data;
    }
  }
}
