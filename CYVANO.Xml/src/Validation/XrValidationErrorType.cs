using CYVANO.Xml.Documents.Messages;

namespace CYVANO.Xml.Validation
{
    /// <summary>
    /// Xml means the schema check failed. Logic means the schema passed but the structure rules did
    /// not.
    /// </summary>
    public enum XrValidationErrorType
    {
        /// <summary>
        /// Сообщение не прошло валидацию по XML схеме файла
        /// </summary>
        Xml,
        /// <summary>
        /// Сообщение прошло валидацию по XML схеме файла, но не удовлетворяет правилам валидации внутренней структуры сообщения
        /// </summary>
        Logic
    }
}
