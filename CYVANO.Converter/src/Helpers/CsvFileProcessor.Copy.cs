/*
 * Reads a delimited text stream into a CsvFileItem using the TextFieldParser from
 * Microsoft.VisualBasic.FileIO. The constructor only wraps the stream and records the name and
 * separator. Process sets the delimiter, consumes the whole stream, and checks that the table is
 * non-empty and that its rows all have the same width.
 */
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CYVANO.Converter.Helpers
{
    /// <summary>
    /// Представляет класс для чтения файла в формате csv. 
    /// </summary>
    public class CsvFileProcessor
    {
        /// <summary>
        /// Created over the caller's stream. Process reads it to the end, so a second Process call
        /// finds no data and throws.
        /// </summary>
        TextFieldParser textFieldParser;
        string separator;
        /// <summary>
        /// The same instance is filled and returned by Process rather than a new one.
        /// </summary>
        CsvFileItem fileItem;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CsvFileProcessor"/>.
        /// </summary>
        /// <param name="Buffer">Буфер</param>
        public CsvFileProcessor(Stream Buffer, Encoding Enc, string FileName, string Separator)
        {
            fileItem = new CsvFileItem();
            textFieldParser = new TextFieldParser(Buffer, Enc);
            fileItem.FileName = FileName;
            separator = Separator;
        }

        /// <summary>
        /// Обрабатывает Csv-файл.
        /// </summary>
        public CsvFileItem Process(MessageAction Action)
        {
            var fields = new List<string[]>();

            textFieldParser.TextFieldType = FieldType.Delimited;
            textFieldParser.SetDelimiters(separator);

            while (!textFieldParser.EndOfData)
            {
                fields.Add(textFieldParser.ReadFields());
            }

            if (fields.Count > 0)
            {
                // Every row must match the width of the first; rows of 5, 5 and 4 fields fail
                // because one row differs.
                if (fields.Where(h => h.Length != fields[0].Length).Count() > 0)
                {
                    throw new Exception(string.Format("В файле {0} существуют записи с различным числом элементов. Файл не будет обработан", fileItem.FileName));
                }

                fileItem.Action = Action;
                fileItem.ColumnCount = fields[0].Length;
                fileItem.RowCount = fields.Count;
                fileItem.Data = fields.ToArray();

                return fileItem;
            }
            else
            {
                // Also reached for a stream that holds only blank lines, which the parser skips.
                throw new Exception(string.Format("Файл {0} не содержит данных. Файл не будет обработан", fileItem.FileName));
            }
        }
    }
}
