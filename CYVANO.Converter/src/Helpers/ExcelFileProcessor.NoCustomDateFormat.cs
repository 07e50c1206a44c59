/*
 * Reads every worksheet of an Excel workbook into a string table indexed by column letters, with
 * the sheet name choosing the message action. The constructor loads the workbook at once. Process
 * then converts the sheets in workbook order through GetWorksheet, and an exception from any sheet
 * ends Process without returning a list. Date cells are written as yyyy-MM-dd, and commas in other
 * values become dots.
 */
using ExcelLibrary.SpreadSheet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CYVANO.Converter.Helpers
{
    /// <summary>
    /// Представляет класс для чтения файла в формате ms-excel.
    /// </summary>
    public class ExcelFileProcessor
    {
        Workbook workBook;
        string wbName;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ExcelFileProcessor"/>.
        /// </summary>
        /// <param name="buffer">Буфер</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="buffer"/> равен <c>null</c>.</exception>
        public ExcelFileProcessor(Stream buffer, string workBookName)
        {
            // The whole workbook is parsed here, so load errors surface from the constructor
            // rather than from Process.
            workBook = Workbook.Load(buffer);
            wbName = workBookName;
        }

        /// <summary>
        /// Обрабатывает Excel-файл.
        /// </summary>
        public List<ExcelSheetItem> Process()
        {
            List<ExcelSheetItem> l = new List<ExcelSheetItem>();

            foreach (Worksheet item in workBook.Worksheets)
            {
                l.Add(GetWorksheet(item));
            }
            return l;
        }

        /// <summary>
        /// Result row 0 holds column letters in place of the sheet's first row. Later rows, blank
        /// ones included, follow in sheet order, and columns are at their absolute index.
        /// </summary>
        private ExcelSheetItem GetWorksheet(Worksheet sheet)
        {
            int rowNumber = 0;
            int colNumber = 0;

            List<string[]> data = new List<string[]>();

            //columns header
            data.Add(new string[sheet.Cells.LastColIndex + 1]);

            for (colNumber = sheet.Cells.FirstColIndex; colNumber <= sheet.Cells.LastColIndex; colNumber++)
            {
                // Header entries are the letters of the sheet's columns, which lets
                // ExcelSheetItem.GetCellValue find a column by letter.
                data[0][colNumber] = ExcelColumnHeaders.ColIndexToColLetter[colNumber];
            }


            // A row's index in data is rowNumber minus FirstRowIndex. With FirstRowIndex 2, sheet
            // row 3 lands in data[1], right after the header row.
            for (rowNumber = sheet.Cells.FirstRowIndex + 1; rowNumber <= sheet.Cells.LastRowIndex; rowNumber++)
            {
                    var row = sheet.Cells.GetRow(rowNumber);

                    data.Add(new string[sheet.Cells.LastColIndex + 1]);

                    // Only cells up to this row's own last column are filled. Positions past it
                    // stay null, while missing cells inside the range become empty strings.
                    for (colNumber = sheet.Cells.FirstColIndex; colNumber <= row.LastColIndex; colNumber++)
                    {
                        Cell cell = row.GetCell(colNumber);
                        if (cell != null)
                        {
                            try
                            {
                                // Both date branches write the same yyyy-MM-dd text, so the
                                // dd.mm.yyyy format test does not change the output.
                                if (cell.Format.FormatType == CellFormatType.DateTime && cell.Format.FormatString == "dd\\.mm\\.yyyy")
                                {
                                    data[rowNumber - sheet.Cells.FirstRowIndex][colNumber] = cell.DateTimeValue.ToString("yyyy-MM-dd");
                                }
                                else
                                    if (cell.Format.FormatType == CellFormatType.Date || cell.Format.FormatType == CellFormatType.DateTime)
                                    {
                                        data[rowNumber - sheet.Cells.FirstRowIndex][colNumber] = cell.DateTimeValue.ToString("yyyy-MM-dd");
                                    }
                                    else
                                    {
                                        // Replacing commas turns a decimal written as 1,5 into
                                        // 1.5; commas in ordinary text are replaced as well.
                                        data[rowNumber - sheet.Cells.FirstRowIndex][colNumber] = cell.StringValue.Replace(",", ".");
                                    }
                            }
                            catch(Exception ex)
                            {
                                // The message gives the row as rowNumber + 1, a one-based sheet
                                // row, and the column as its zero-based index.
                                throw new Exception(string.Format("Ошибка {0} при обработке ячейки. Cтрока: {1}, столбец: {2}, значение: {3}", ex.Message, rowNumber+1, colNumber, cell.StringValue));
                            }
                        }
                        else
                        {
                            data[rowNumber - sheet.Cells.FirstRowIndex][colNumber] = "";
                        }
                    }
            }

            // Only the part of the sheet name before the first '#' chooses the action, so a sheet
            // named TRADE#2 maps to Trade; this check runs after all cells have been read.
            MessageAction messageAction = MessageActionGet.GetAction(sheet.Name.Split('#')[0]);

            if (messageAction == MessageAction.Undef)
            {
                throw new Exception(string.Format("Обработка листа {0}, книги {1}. Название листа задано некорректно.", sheet.Name, wbName));
            }

            // RowCount is the count of the sheet's row collection, not the length of data;
            // ColumnCount matches the width of each row array.
            return new ExcelSheetItem(
                    sheet.Name,
                    sheet.Cells.Rows.Count,
                    sheet.Cells.LastColIndex + 1,
                    data.ToArray(),
                    messageAction);
        }
    }
}
