/*
 * Forwards error and info messages to a named NLog logger, but only when constructed with
 * verboseLog true; otherwise every message is dropped.
 */
using NLog;

namespace CYVANO.PublicAPI.Adapter
{
    class AdapterLogger : ILogger
    {
        private NLog.ILogger _logger;
        private bool _verboseLog;
        public AdapterLogger(bool verboseLog)
        {
            _verboseLog = verboseLog;
            _logger = LogManager.GetLogger("RRApiLogger");
        }

        public void Error(string message)
        {
            if (_verboseLog) _logger.Error(message);
        }

        public void Print(string message)
        {
            if (_verboseLog) _logger.Info(message);
        }
    }
}
