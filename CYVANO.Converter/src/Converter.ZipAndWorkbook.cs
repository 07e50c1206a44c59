/*
 * Converts an uploaded ZIP archive of CSV files, or an Excel workbook, into XML documents. For a
 * ZIP, the '#'-separated archive name is parsed first into file type, encoding, separator, sender
 * code and message action. Each entry is then read into rows by CsvFileProcessor, and the
 * collected items go to BulkConvertation. An unreadable archive, a bad name or a conversion error
 * returns null with one entry in Errors. A failing entry is logged and skipped while the other
 * entries still convert. A workbook is loaded and passed to a template factory that picks the
 * transform.
 */
using CYVANO.Converter.Helpers;
using System;
using System.Collections.Generic;
using System.Text;

namespace CYVANO.Converter
{
    public class Converter
    {
        /// <summary>
        /// Errors is always a new list. The documents are returned even when some entries were
        /// recorded in Errors.
        /// </summary>
        public List<System.Xml.Linq.XDocument> ConvertZIPStream(System.IO.Stream Input, string FileName, out List<CYVANO.Converter.Interfaces.ParseError> Errors)
        {
            Errors = new List<Interfaces.ParseError>();
            System.IO.Compression.ZipArchive Archive = null;

            try
            {
                Archive = new System.IO.Compression.ZipArchive(Input);
            }
            catch (Exception ex)
            {
                Errors.Add(new Interfaces.ParseError() { FileName = FileName, ErrorDescription = "Архив имеет поврежденную структуру или метод упаковки, отличный от ZIP" });
                return null;
            }

            // The name must split into exactly six parts: index 1 is the inner file type, 2 the
            // encoding, 3 the separator, 4 the sender code and 5 the action with its extension,
            // and index 0 is not read. For example "X#Csv#UTF8#DC#S1#TRADE.zip" gives Csv, UTF-8,
            // ';', sender S1 and Trade.
            string[] strFileName = FileName.Split('#');

            if (strFileName.Length != 6)
            {
                Errors.Add(new Interfaces.ParseError() { FileName = FileName, ErrorDescription = "Архив имеет некорректное имя файла" });
                return null;
            }

            var archive = new ArchiveBulk();
            archive.SenderCode = strFileName[4];

            System.Text.Encoding enc = System.Text.Encoding.UTF8;

            // Encoding and separator codes are compared upper-cased, so "utf8" and "tab" are
            // accepted too.
            switch (strFileName[2].ToUpper())
            {
                case "UTF8":
                    enc = System.Text.Encoding.UTF8;
                    break;
                case "CP1251":
                    enc = System.Text.Encoding.GetEncoding(1251);
                    break;
                default:
                    Errors.Add(new Interfaces.ParseError() { FileName = FileName, ErrorDescription = string.Format("В имени файла задан некорректный тип кодировки {0}. Поддерживаются значения UTF8 или CP1251.", strFileName[2]) });
                    return null;
            };

            string separator = ";";

            switch (strFileName[3].ToUpper())
            {
                case "C":
                    separator = ",";
                    break;
                case "DC":
                    separator = ";";
                    break;
                case "TAB":
                    separator = "\t";
                    break;
                default:
                    Errors.Add(new Interfaces.ParseError() { FileName = FileName, ErrorDescription = string.Format("В имени файла задан некорректный тип разделителя {0}. Поддерживаются значения С(,), DC(;), TAB(символ табуляции).", strFileName[3]) });
                    return null;
            };

            // Everything from the last '.' onward is dropped, so part [5] must contain a dot.
            // "TRADE.zip" becomes "TRADE"; a part without a dot gives no action and is reported.
            string messageAction = strFileName[5].Substring(0, Math.Max(strFileName[5].LastIndexOf('.'), 0)).ToUpper();
            archive.Action = MessageActionGet.GetAction(messageAction);

            // Undef covers both an unknown code and the empty code that comes from a part with no
            // dot.
            if (archive.Action == MessageAction.Undef)
            {
                Errors.Add(new Interfaces.ParseError() { FileName = FileName, ErrorDescription = string.Format("В имени файла задан некорректный тип действия {0}", strFileName[5].Substring(0, Math.Max(strFileName[5].LastIndexOf('.'), 0))) });
                return null;
            }

            archive.Files = new List<Interfaces.IDataItem>();

            // Each entry is read on its own. An exception from parsing the type or the CSV content
            // is recorded under the entry's name and the loop moves on, so Files holds only the
            // entries that parsed.
            foreach (var item in Archive.Entries)
            {
                try
                {
                    // This Enum.Parse overload is case-sensitive, so part 1 must match an enum
                    // member name exactly; an unknown name throws here and is recorded once for
                    // every entry.
                    archive.InnerFileType = (FileType)(Enum.Parse(typeof(FileType), strFileName[1]));
                    switch (archive.InnerFileType)
                    {
                        case FileType.Csv:
                            {
                                var csvProcessor = new CsvFileProcessor(item.Open(), enc, item.Name, separator);
                                archive.Files.Add(csvProcessor.Process(archive.Action));
                                break;
                            }
                        // For any file type other than Csv the entry is skipped, adding neither an
                        // item nor an error.
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Errors.Add(new Interfaces.ParseError() { FileName = item.Name, ErrorDescription = ex.Message });
                    
                }
            }

                CYVANO.Converter.Convertation.BulkConvertation converter = new Convertation.BulkConvertation();
                string error = string.Empty;
                // If every entry failed, Files is empty and the conversion returns an empty list
                // with no error, so the caller gets an empty result rather than null.
                var res = converter.DefaultConvertToXML(archive, out error);
                if (!string.IsNullOrEmpty(error))
                {
                    Errors.Add(new Interfaces.ParseError() { FileName = FileName, ErrorDescription = error });
                    return null;
                }
                else
                {
                    return res;
                }
            }
        

        /// <summary>
        /// Exceptions from loading or transforming the workbook are not caught here and reach the
        /// caller.
        /// </summary>
        public List<System.Xml.Linq.XDocument> ConvertXlsStream(string senderCode, System.IO.Stream wbStream, string wbName)
        {
            var workBook = ExcelLibrary.SpreadSheet.Workbook.Load(wbStream);

            return CYVANO.Converter.XmlTemplates.TemplatesFactory.SelectTemplateAndTransform(senderCode, wbName, workBook);            
        }
    }
}
