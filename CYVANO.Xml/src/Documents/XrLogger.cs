using System;
using System.Threading;

namespace CYVANO.Xml.Documents
{
    /// <summary>
    /// This is a logger class that should be implemented to do something, else nothing will be logged.
    /// 
    /// It is up to the implementer to check which types of logs and levels it is interested in.
    /// 
    /// To use this, define your own class that implements XrLogger and set it by using XrLogger.SetImplementation.
    /// </summary>
    public class XrLogger
    {
        /// <summary>
        /// Returns the current logger implementation (which will be a NullLogger unless a logger has been set).
        /// </summary>
        public static XrLogger Log => Interlocked.CompareExchange(ref _instance, null, null);

        /// <summary>
        /// Set the current logger implementation.
        /// Note: this method is thread safe. It is recommended you only call it once at the beginning of your applications runtime.
        /// </summary>
        /// <param name="logger">An object that implements XrLogger.</param>
        public static void SetImplementation(XrLogger logger)
        {
            // Passing null restores the do-nothing default, so Log never returns null and callers
            // need no null check.
            logger = logger ?? NullLogger;

            // An atomic swap, so a thread reading Log sees either the old or the new logger, never
            // a torn reference.
            Interlocked.Exchange(ref _instance, logger);
        }

        /// <summary>
        /// Log an error.
        /// </summary>
        /// <param name="message">Error message to log.</param>
        public virtual void Error(string message)
        { }

        /// <summary>
        /// Log an exception.
        /// </summary>
        /// <param name="exception">The exception object to log.</param>
        /// <param name="message">Additional information to log.</param>
        public virtual void Error(Exception exception, string message)
        { }

        /// <summary>
        /// The base class itself is the null logger: its virtual methods have empty bodies, so
        /// nothing is logged until a subclass is set.
        /// </summary>
        private static readonly XrLogger NullLogger = new XrLogger();

        /// <summary>
        /// Must be declared after NullLogger: static fields initialize in textual order, and
        /// reversing them would leave _instance null.
        /// </summary>
        private static XrLogger _instance = NullLogger;
     }
}
