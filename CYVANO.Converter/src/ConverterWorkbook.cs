namespace CYVANO.Converter
{
  using System.Collections.Generic;
  using System.IO;
  using System.Xml.Linq;

  // The workbook path of Converter, out of the build: it needs ExcelLibrary and the templates of CYVANO.Converter.XmlTemplates.
  public partial class Converter
  {
    /// <summary>
    ///  Конвертирует поток из UploadedFile(из PHP), содержащий любой файл, относящийся к настоящей конвертации(XLS, XLSX, QUIK_TXT, CSV)
    /// </summary>
    /// <param name="senderCode">Код предоставляющего, тот, который вводят на сайте</param>
    /// <param name="wbStream">Поток, содержащий загружнный файл</param>
    /// <param name="wbName">Имя файла</param>
    /// <returns>Список документов, который требуется отправить в репозиторий</returns>
    public List<XDocument> ConvertXlsStream(string senderCode, Stream wbStream, string wbName)
    {
      // The template is chosen from the sender code and workbook name. There is no error list
      // here.
      ExcelLibrary.SpreadSheet.Workbook wb = ExcelLibrary.SpreadSheet.Workbook.Load(wbStream);
      return XmlTemplates.TemplatesFactory.SelectTemplateAndTransform(senderCode, wbName, wb);
    }
  }
}
