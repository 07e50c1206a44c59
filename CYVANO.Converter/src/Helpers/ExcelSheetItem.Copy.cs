/*
 * Holds one worksheet's table, whose row 0 carries column letters, and looks up cells by letter.
 */
using CYVANO.Converter.Interfaces;
using System;

namespace CYVANO.Converter.Helpers
{
    /// <summary>
    /// Представляет контейнер для рабочего листа Excel.
    /// </summary>
    public class ExcelSheetItem : IDataItem
    {
        public string FileName { get; set; }
        public int RowCount { get; set; }
        public int ColumnCount { get; set; }
        public string[][] Data { get; set; }
        public MessageAction Action { get; set; }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ExcelSheetItem"/>.
        /// </summary>
        public ExcelSheetItem()
        { }

        public ExcelSheetItem(string fileName, int rowCount,int columnCount, string[][] data, MessageAction action)
        {
            FileName = fileName;
            RowCount = rowCount;
            ColumnCount = columnCount;
            Data=data;
            Action = action;
        }

        /// <summary>
        /// Scans header row 0 across ColumnCount entries for the letter, then returns that column
        /// of row rowIndex. rowIndex is an index into Data, not a sheet row number. With headers A,
        /// B, C, GetCellValue("B", 2) returns Data[2][1]. An unknown letter gives an empty string,
        /// and a cell past the end of its row gives null.
        /// </summary>
        public string GetCellValue(string columnLetter, int rowIndex)
        {
            for (int i = 0; i < this.ColumnCount; i++)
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
