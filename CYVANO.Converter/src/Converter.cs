namespace CYVANO.Converter
{
  using System;
  using System.Collections.Generic;
  using CYVANO.Converter.Interfaces;
  using CYVANO.Converter.Convertation;
  using CYVANO.Converter.Helpers;
  using System.IO;
  using System.IO.Compression;
  using System.Text;
  using CYVANO.Converter.GenFormat;
  using System.Xml.Linq;
  using System.Xml.Serialization;

  /// <summary>
  /// Entry points for uploaded files. The ZIP path reports problems through Errors. The workbook
  /// path lets exceptions propagate.
  /// </summary>
  public partial class Converter
  {
    #region Методы межсистемного обмена
    
    /// <summary>
    /// Конвертирует входяший поток, содержаший ZIP архив
    /// Все файлы в ZIP архиве имеют единую конвертацию кодировок и формат описан в формате имени
    /// </summary>
    /// <param name="Input">Поток, содержащий ZIP архив</param>
    /// <param name="FileName">Имя файла, в формате, описанном в документации</param>
    /// <param name="Errors">Проверка каждого файла и передача ошибок</param>
    /// <returns>Возвращает список документов в формате XML</returns>
    public List<XDocument> ConvertZIPStream(Stream Input, string FileName, out List<ParseError> Errors)
    {
      // Errors is assigned before any exit, so callers can read it even when the result is null.
      Errors = new List<ParseError>();

      ZipArchive zipFiles;
      try
      {
        zipFiles = new ZipArchive(Input);
      }
      catch (Exception)
      {
        Errors.Add(new ParseError() {FileName = FileName, ErrorDescription = "Архив имеет поврежденную структуру или метод упаковки, отличный от ZIP"});
        return null;
      }

      // The name must split on '#' into exactly six parts. For example,
      // "T#CSV#UTF8#DC#S1#TRADE.zip" gives format CSV, encoding UTF8, delimiter ';', sender S1 and
      // action TRADE. The first part is ignored.
      string[] nameParts = FileName.Split('#');//nameParts[0] - тип файла, не используется

      if (nameParts.Length != 6) // TYPE#FORMAT#ENCODE#DELIM#COUNTERPARTY-CODE#ACTION-TYPE
      {
        Errors.Add(new ParseError() { FileName = FileName, ErrorDescription = "Архив имеет некорректное имя файла" });
        return null;
      }


      ArchiveBulk archiveBulk = new ArchiveBulk();
      archiveBulk.SenderCode = nameParts[4];

      Encoding enc = Encoding.UTF8;
      // Only UTF8 or CP1251 is accepted, in any letter case. Anything else aborts before any entry
      // is read.
      switch (nameParts[2].ToUpper())
      {
        case "UTF8":
          enc = Encoding.UTF8;
          break;
        case "CP1251":
          enc = Encoding.GetEncoding(1251);
          break;
        default:
          Errors.Add(new ParseError() { FileName = FileName, ErrorDescription = string.Format("В имени файла задан некорректный тип кодировки {0}. Поддерживаются значения UTF8 или CP1251.", nameParts[2]) });
          return null;
      }

      string delim = ";";
      // Only C, DC or TAB is accepted, in any letter case. Any other value aborts the whole
      // archive.
      switch (nameParts[3].ToUpper())
      {
        case "C":
          delim = ",";
          break;
        case "DC":
          delim = ";";
          break;
        case "TAB":
          delim = "\t";
          break;
        default:
          Errors.Add(new ParseError() { FileName = FileName, ErrorDescription = string.Format("В имени файла задан некорректный тип разделителя {0}. Поддерживаются значения С(,), DC(;), TAB(символ табуляции).", nameParts[3]) });
          return null;
      }

      // The last name part must carry an extension. Text after the last dot is cut off, so
      // "TRADE.zip" becomes "TRADE"; a part without a dot gives no action and is reported.
      string action = nameParts[5].Substring(0, Math.Max(nameParts[5].LastIndexOf('.'), 0)).ToUpper();
      archiveBulk.Action = CYVANO.Converter.Helpers.MessageActionGet.GetAction(action);

      if (archiveBulk.Action == MessageAction.Undef)
      {
        Errors.Add(new ParseError() { FileName = FileName, ErrorDescription = string.Format("В имени файла задан некорректный тип действия {0}", nameParts[5].Substring(0, Math.Max(nameParts[5].LastIndexOf('.'), 0))) });
        return null;
      }

      archiveBulk.Files = new List<IDataItem>();

      // Each entry is parsed on its own. A failure is recorded under the entry's name and the loop
      // goes on, so the other entries still convert.
      foreach (ZipArchiveEntry entr in zipFiles.Entries)
      {
        try
        {
          // Enum.Parse is case-sensitive. Because it runs inside the try, an unknown format is
          // reported once per entry. Only CSV entries add a file; other formats add nothing.
          archiveBulk.InnerFileType = (FileType)Enum.Parse(typeof(FileType), nameParts[1]);

          if (archiveBulk.InnerFileType == FileType.CSV)
          {
            CsvFileProcessor csvFile = new CsvFileProcessor(entr.Open(), enc, entr.Name, delim);
            archiveBulk.Files.Add(csvFile.Process(archiveBulk.Action));
          }
        }
        catch (Exception ex)
        {
          Errors.Add(new ParseError() { FileName = entr.Name, ErrorDescription = ex.Message });
        }

      }

      // Conversion runs over the files that parsed, even if some entries failed. A conversion
      // error discards every document and returns null.
      IRepositoryConverter rc = new BulkConvertation();
      string error = string.Empty;
      var results = rc.DefaultConvertToXML(archiveBulk, out error);

      if (string.IsNullOrEmpty(error))
        return results;

      Errors.Add(new ParseError() {FileName = FileName, ErrorDescription = error});
      return null;
    }

    #endregion
  }
}
