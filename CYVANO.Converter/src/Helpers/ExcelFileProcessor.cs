/*
 * Reads an Excel workbook from a stream and turns each worksheet into an ExcelSheetItem of string
 * rows. The constructor loads the workbook, and Process calls GetWorksheet for each sheet in
 * order. One failing sheet throws out of Process, and no partial list is returned. Date-formatted
 * cells become yyyy-MM-dd text, and other values have commas turned into dots. The part of the
 * sheet name before the first '#' selects the action.
 */
using ExcelLibrary.SpreadSheet;
using System;
using System.IO;

namespace CYVANO.Converter.Helpers
{
  public class ExcelFileProcessor
  {
    private Workbook workBook;
    private string wbName;

    public ExcelFileProcessor(Stream buffer, string workBookName)
    {
      workBook = Workbook.Load(buffer);
      wbName = workBookName;
    }

    public System.Collections.Generic.List<ExcelSheetItem> Process()
    {
      System.Collections.Generic.List<ExcelSheetItem> result = new System.Collections.Generic.List<ExcelSheetItem>();
      foreach(Worksheet sheet in workBook.Worksheets)
      {
        result.Add(GetWorksheet(sheet));
      }
      return result;
    }
    /// <summary>
    /// Процедура извлечения листа 
    /// </summary>
    /// <returns> Данные листа, количество строк и столбцов </returns>
    private ExcelSheetItem GetWorksheet(Worksheet sheet)
    {
      int i = 0;
      int j = 0;
      System.Collections.Generic.List<string[]> result = new System.Collections.Generic.List<string[]>();
      // Row 0 is LastColIndex + 1 wide and is filled from ExcelColumnHeaders.ColIndexToColLetter,
      // starting at FirstColIndex.
      result.Add(new string[(sheet.Cells.LastColIndex + 1)]);

      for (j = sheet.Cells.FirstColIndex; j <= sheet.Cells.LastColIndex; j++)
      {
        result[0][j] = ExcelColumnHeaders.ColIndexToColLetter[j];
      }

      // The sheet's first row is skipped, because the letter header takes its place. Every later
      // row up to the last one, blank ones included, is at result[i - FirstRowIndex].
      for (i = sheet.Cells.FirstRowIndex + 1; i <= sheet.Cells.LastRowIndex; i++)
      {
        Row row = sheet.Cells.GetRow(i);
        result.Add(new string[(sheet.Cells.LastColIndex + 1)]);
        // Cells run only to this row's own LastColIndex, so a shorter row keeps null, not empty
        // strings, in its trailing entries.
        for (j = sheet.Cells.FirstColIndex; j <= row.LastColIndex; j++)
        {
          Cell cell = row.GetCell(j);
          if (cell != null)
          {
            try
            {
              // A custom dd.mm.yyyy format and the Date or DateTime types all produce the same
              // yyyy-MM-dd text.
              if (cell.Format.FormatType == CellFormatType.Custom && cell.Format.FormatString == @"dd\.mm\.yyyy")
              {
                result[i - sheet.Cells.FirstRowIndex][j] = cell.DateTimeValue.ToString("yyyy-MM-dd");
              }
              else if (cell.Format.FormatType == CellFormatType.Date || cell.Format.FormatType == CellFormatType.DateTime)
              {
                result[i - sheet.Cells.FirstRowIndex][j] = cell.DateTimeValue.ToString("yyyy-MM-dd");
              }
              else
                result[i - sheet.Cells.FirstRowIndex][j] = cell.StringValue.Replace(",",".");
            }
            catch (Exception ex)
            {
              // The reported row is i + 1, a one-based sheet row, while the column j stays
              // zero-based.
              throw new Exception(string.Format("Ошибка {0} при обработке ячейки. Cтрока: {1}, столбец: {2}, значение: {3}", ex.Message, i + 1, j, cell.StringValue));
            }
          }

          else
            result[i - sheet.Cells.FirstRowIndex][j] = "";
        }
      }

      MessageAction action = MessageActionGet.GetAction(sheet.Name.Split('#')[0]);
      if (action == MessageAction.Undef)
      {
        throw new Exception(string.Format("Обработка листа {0}, книги {1}. Название листа задано некорректно.", sheet.Name, wbName));
      }

      // Data holds LastRowIndex - FirstRowIndex + 1 arrays, and RowCount is taken separately from
      // sheet.Cells.Rows.Count.
      return new ExcelSheetItem(sheet.Name, sheet.Cells.Rows.Count, (sheet.Cells.LastColIndex + 1), result.ToArray(), action);
    }
  }
}
