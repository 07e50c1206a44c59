/*
 * Two visitor bases for messages: one returns nothing and one returns a value of type T. Process
 * calls message.Accept(this), and each message's Accept calls the IXrMessageProcessor.Handle
 * overload picked by the static type it passes. The explicit interface implementation here
 * forwards to a protected virtual method with the same parameter type. Those hooks do nothing or
 * return the default result, so a subclass overrides only the message types it cares about. The
 * generic base keeps its result per thread, so one instance can serve several threads at once.
 */
using System.Threading;
using CYVANO.Xml.Documents.Messages.Trade;

namespace CYVANO.Xml.Documents.Messages
{
    public abstract class XrMessageProcessor : IXrMessageProcessor
    {
        public void Process(XrMessage message)
        {
            message.Accept(this);
        }

        /// <summary>
        /// Inside an explicit interface implementation, Handle(message) can only bind to the
        /// protected virtual overload, not to this method again, so there is no recursion. The same
        /// holds for every forwarding pair below.
        /// </summary>
        void IXrMessageProcessor.Handle(XrInExecutionStatus message)
        {
            Handle(message);
        }

        /// <summary>
        /// Default hooks are empty, so a message type that a subclass does not override passes
        /// through with no effect.
        /// </summary>
        protected virtual void Handle(XrInExecutionStatus message)
        {
        }

        void IXrMessageProcessor.Handle(XrInFairValueReport message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrInFairValueReport message)
        {
        }

        void IXrMessageProcessor.Handle(XrInLetterOfAttorney message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrInLetterOfAttorney message)
        {
        }

        void IXrMessageProcessor.Handle(XrInLetterOfAttorneyTermination message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrInLetterOfAttorneyTermination message)
        {
        }

        void IXrMessageProcessor.Handle(XrInMarginAmountReport message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrInMarginAmountReport message)
        {
        }

        void IXrMessageProcessor.Handle(XrInMasterAgreement message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrInMasterAgreement message)
        {
        }

        void IXrMessageProcessor.Handle(XrInMasterAgreementAmendment message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrInMasterAgreementAmendment message)
        {
        }

        void IXrMessageProcessor.Handle(XrInMasterAgreementTermination message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrInMasterAgreementTermination message)
        {
        }

        void IXrMessageProcessor.Handle(XrInRetract message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrInRetract message)
        {
        }

        void IXrMessageProcessor.Handle(XrInTrade message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrInTrade message)
        {
        }

        void IXrMessageProcessor.Handle(XrInTradeAmendment message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrInTradeAmendment message)
        {
        }
        void IXrMessageProcessor.Handle(XrOutAcknowledgement message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrOutAcknowledgement message)
        {
        }

        void IXrMessageProcessor.Handle(XrOutCounterpartyMessageNotification message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrOutCounterpartyMessageNotification message)
        {
        }
        void IXrMessageProcessor.Handle(XrOutException message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrOutException message)
        {
        }

        /// <summary>
        /// Fallback reached when Accept passes a message typed as XrMessage or as a type with no
        /// overload of its own. XrIncomingMessage, XrOutgoingMessage and XrOutReportDifference all
        /// bind here through their Accept methods.
        /// </summary>
        void IXrMessageProcessor.Handle(XrMessage message)
        {
            Handle(message);
        }

        protected virtual void Handle(XrMessage message)
        {
        }
    }

    /// <summary>
    /// Result-returning variant. Each interface Handle stores the hook's return value into Result,
    /// and Process returns it to the caller.
    /// </summary>
    public abstract class XrMessageProcessor<T> : IXrMessageProcessor
    {
        /// <summary>
        /// Returned by every hook that is not overridden, and written into Result before each
        /// dispatch.
        /// </summary>
        private readonly T _defaultResult;
        /// <summary>
        /// One result slot per thread, so concurrent Process calls on a shared processor do not
        /// overwrite each other's result.
        /// </summary>
        private readonly ThreadLocal<T> _result = new ThreadLocal<T>();

        protected XrMessageProcessor()
        {
            // default(T) is null for reference types and the zero value for value types.
            _defaultResult = default(T);
        }

        protected XrMessageProcessor(T defaultResult)
        {
            _defaultResult = defaultResult;
        }

        /// <summary>
        /// On a thread that has never run Process, this gives default(T) from the ThreadLocal, not
        /// the default result passed to the constructor.
        /// </summary>
        public T Result
        {
            get { return _result.Value; }
            private set { _result.Value = value; }
        }

        public T Process(XrMessage message)
        {
            // Reset first, so a result left by an earlier call on this thread is not returned if
            // Accept never calls back.
            Result = _defaultResult;
            message.Accept(this);
            return Result;
        }

        void IXrMessageProcessor.Handle(XrInExecutionStatus message)
        {
            // Overwrites Result even when the hook returns the default, so the last Handle call
            // during one Accept decides the outcome.
            Result = Handle(message);
        }

        protected virtual T Handle(XrInExecutionStatus message)
        {
            return _defaultResult;
        }

        void IXrMessageProcessor.Handle(XrInFairValueReport message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrInFairValueReport message)
        {
            return _defaultResult;
        }

        void IXrMessageProcessor.Handle(XrInLetterOfAttorney message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrInLetterOfAttorney message)
        {
            return _defaultResult;
        }

        void IXrMessageProcessor.Handle(XrInLetterOfAttorneyTermination message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrInLetterOfAttorneyTermination message)
        {
            return _defaultResult;
        }

        void IXrMessageProcessor.Handle(XrInMarginAmountReport message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrInMarginAmountReport message)
        {
            return _defaultResult;
        }

        void IXrMessageProcessor.Handle(XrInMasterAgreement message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrInMasterAgreement message)
        {
            return _defaultResult;
        }

        void IXrMessageProcessor.Handle(XrInMasterAgreementAmendment message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrInMasterAgreementAmendment message)
        {
            return _defaultResult;
        }

        void IXrMessageProcessor.Handle(XrInMasterAgreementTermination message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrInMasterAgreementTermination message)
        {
            return _defaultResult;
        }

        void IXrMessageProcessor.Handle(XrInRetract message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrInRetract message)
        {
            return _defaultResult;
        }

        void IXrMessageProcessor.Handle(XrInTrade message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrInTrade message)
        {
            return _defaultResult;
        }

        void IXrMessageProcessor.Handle(XrInTradeAmendment message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrInTradeAmendment message)
        {
            return _defaultResult;
        }

        void IXrMessageProcessor.Handle(XrOutAcknowledgement message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrOutAcknowledgement message)
        {
            return _defaultResult;
        }

        void IXrMessageProcessor.Handle(XrOutCounterpartyMessageNotification message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrOutCounterpartyMessageNotification message)
        {
            return _defaultResult;
        }

        void IXrMessageProcessor.Handle(XrOutException message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrOutException message)
        {
            return _defaultResult;
        }

        /// <summary>
        /// Same fallback as in the void base. It yields the default result unless a subclass
        /// overrides the hook.
        /// </summary>
        void IXrMessageProcessor.Handle(XrMessage message)
        {
            Result = Handle(message);
        }

        protected virtual T Handle(XrMessage message)
        {
            return _defaultResult;
        }
    }
}
