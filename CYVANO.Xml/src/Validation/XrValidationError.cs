/*
 * An immutable validation error that can only be built through its factories. Logic errors and
 * message-only Xml errors carry no position, while one made from an XmlSchemaException copies that
 * exception's int line and position, so it always reports line info.
 */
using System.Xml.Schema;

namespace CYVANO.Xml.Validation
{
    public sealed class XrValidationError
    {
        private XrValidationError(XrValidationErrorType type, string message, int? lineNumber = null, int? linePosition = null)
        {
            ErrorType = type;
            Message = message;
            LineNumber = lineNumber;
            LinePosition = linePosition;
        }

        public XrValidationErrorType ErrorType { get; }

        public string Message { get; }

        public int? LineNumber { get; }

        public int? LinePosition { get; }

        public bool HasLineInfo => LineNumber.HasValue && LinePosition.HasValue;

        public static XrValidationError CreateLogic(string message)
        {
            return new XrValidationError(XrValidationErrorType.Logic, message);
        }

        public static XrValidationError CreateXml(string message)
        {
            return new XrValidationError(XrValidationErrorType.Xml, message);
        }

        public static XrValidationError CreateXml(XmlSchemaException exception)
        {
            return new XrValidationError(XrValidationErrorType.Xml, exception.Message, exception.LineNumber, exception.LinePosition);
        }

        public override string ToString()
        {
            return $"{ErrorType} error{(HasLineInfo ? $" at ({LineNumber},{LinePosition})" : "")}: {Message}";
        }
    }
}
