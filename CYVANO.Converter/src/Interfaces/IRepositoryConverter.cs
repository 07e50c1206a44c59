using CYVANO.Converter.Helpers;
using System.IO;
using System.Collections.Generic;
using System.Xml.Linq;

namespace CYVANO.Converter.Interfaces
{
    /// <summary>
    /// Pairs a failed file with the reason its conversion failed.
    /// </summary>
    public struct ParseError
    {
        public string FileName;
        public string ErrorDescription;
    }
    // Класс для конвертирования репозиторного формата в XML
    internal interface IRepositoryConverter
    {
        // Конвертирует блок репозитория в требуемый формат
        List<XDocument> DefaultConvertToXML(IArchiveItem Archive, out string error);
        List<Stream> DefaultConvertToStream(IArchiveItem Archive, out string error);
    }
}
