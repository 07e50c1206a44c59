/*
 * Holds one sheet's string rows and looks up a cell by its column letter.
 */
using CYVANO.Converter.Interfaces;
using System;

namespace CYVANO.Converter.Helpers
{
  public class ExcelSheetItem : IDataItem
  {
    public string FileName { get; set; }
    public int RowCount { get; set; }
    public int ColumnCount { get; set; }
    public string[][] Data { get; set; }
    public MessageAction Action { get; set; }

    public ExcelSheetItem()
    {

    }

    public ExcelSheetItem(string fileName, int rowCount, int columnCount, string[][] data, MessageAction action)
    {
      FileName = fileName;
      RowCount = rowCount;
      ColumnCount = columnCount;
      Data = data;
      Action = action;
    }

    /// <summary>
    /// Scans row 0 for the letter and returns that column in rowIndex. An unknown letter gives an
    /// empty string. Row 0 must hold the letters, as ExcelFileProcessor builds it.
    /// </summary>
    public string GetCellValue(string columnLetter, int rowIndex)
    {
      for (int i = 0;  i < ColumnCount; i++)
      {
        if (Data[0][i] == columnLetter)
        {
          return Data[rowIndex][i];
        }
      }
      return string.Empty;
    }
  }
}
