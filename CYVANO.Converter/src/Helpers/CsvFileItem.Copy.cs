/*
 * Carries the rows of one CSV entry together with its name and its message action.
 */
using CYVANO.Converter.Interfaces;

namespace CYVANO.Converter.Helpers
{
    /// <summary>
    /// Представляет контейнер для строк в csv-файле.
    /// </summary>
    public class CsvFileItem: IDataItem
    {
        public MessageAction Action { get; set; }
        public string FileName { get; set; }
        public int RowCount { get; set; }
        public int ColumnCount { get; set; }
        /// <summary>
        /// Jagged array of rows; as filled by CsvFileProcessor, there are RowCount rows and each
        /// one has ColumnCount fields.
        /// </summary>
        public string[][] Data { get; set; }


        /// <summary>
        /// Leaves every property at its default, with Data null, to be filled through the setters.
        /// </summary>
        public CsvFileItem() { }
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
