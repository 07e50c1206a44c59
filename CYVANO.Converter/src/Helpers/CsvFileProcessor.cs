/*
 * Reads one delimited text stream into a CsvFileItem. The constructor opens a TextFieldParser over
 * the stream with the given encoding. Process then sets the separator, reads every record and
 * checks that all rows match the first row's width. It throws on an empty file.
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
  /// Преобразует CVS или сырой текст с определенными разделителями в массив массивов.
  /// </summary>
  public class CsvFileProcessor
  {
    private TextFieldParser textFieldParser;
    private string separator;
    private CsvFileItem fileItem;

    public CsvFileProcessor(Stream Buffer, Encoding Enc, string FileName, string Separator)
    {
      fileItem = new CsvFileItem();
      textFieldParser = new TextFieldParser(Buffer, Enc);
      fileItem.FileName = FileName;
      separator = Separator;
    }

    public CsvFileItem Process(MessageAction Action)
    {
      List<string[]> ResultCSV = new List<string[]>();
      textFieldParser.TextFieldType = FieldType.Delimited;
      textFieldParser.SetDelimiters(separator);

      while (!textFieldParser.EndOfData)
      {
        ResultCSV.Add(textFieldParser.ReadFields());
      }

      if (ResultCSV.Count > 0)
      {
        // A row whose field count differs from the first row's count rejects the whole file. For
        // example, a 5-field first line followed by a 4-field line throws.
        if (ResultCSV.Where(h => h.Length != ResultCSV[0].Length).Count() > 0)
          throw new Exception(string.Format("В файле {0} существуют записи с различным числом элементов. Файл не будет обработан", fileItem.FileName));

        fileItem.Action = Action;
        fileItem.ColumnCount = ResultCSV[0].Length;
        fileItem.RowCount = ResultCSV.Count;
        fileItem.Data = ResultCSV.ToArray();

        return fileItem;
      }
      else 
        throw new Exception(string.Format("Файл {0} не содержит данных. Файл не будет обработан", fileItem.FileName));
    }
  }
}
