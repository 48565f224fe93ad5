/*
 * Exception that marks failed work for retry, with constructors that set or reuse the message.
 */
using Fax.Localization;
using System;
using System.Runtime.Serialization;

namespace Fax.WorkerContract
{
    [Serializable]
    public class FlowRetryException : Exception
    {
        /// <summary>
        /// The default message comes from a LocalizedString tied to this type.
        /// </summary>
        public FlowRetryException() : base(new LocalizedString(typeof(FlowRetryException), "DefaultMessage", "Work will be retried."))
        {
        }

        public FlowRetryException(string message)
            : base(message)
        {
        }

        public FlowRetryException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception during serialization-based deserialization.
        /// </summary>
        public FlowRetryException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Copies the inner message; a null inner throws NullReferenceException here.
        /// </summary>
        public FlowRetryException(Exception inner)
            : base(inner.Message, inner)
        {
        }
    }
}
