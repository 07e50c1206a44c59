using CYVANO.Xml.Documents;
using System;

namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class XrLoggerImpl : XrLogger
    {
        private readonly ILogger _logger;

        public XrLoggerImpl(ILogger logger)
        {
            _logger = logger;
        }

        public override void Error(string message)
        {
            _logger.Error(message);
        }

        public override void Error(Exception exception, string message)
        {
            _logger.Error(message + "\n" + exception);
        }
    }
}
