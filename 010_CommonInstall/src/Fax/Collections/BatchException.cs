using System;
using System.Collections.Generic;
using System.Text;
using Fax.Text;
using Fax.Localization;
namespace Fax.Collections
{
    /// <summary>
    /// Use when providing results from an action on a collection of things
    /// that may have multiple exceptions.  This allows code to
    /// call an operation with a batch of data and get a list of exceptions
    /// knowing which exceptions relate to which items in the batch.
    /// </summary>
    [Serializable, CLSCompliant(true)]
    public class BatchException : Exception
    {
        
        public BatchException(IEnumerable<Exception> exceptions)
            : base(BuildMessage(exceptions))
        {
            // The sequence has already been enumerated once for the message, so a lazy query runs
            // again on each read.
            Exceptions = exceptions;
        }

        /// <summary>
        /// A null batch throws from the foreach before the base constructor runs.
        /// </summary>
        private static string BuildMessage(IEnumerable<Exception> exceptions)
        {
            string sep = ExceptionFormatter.DefaultUserMessageSeparator;
            StringBuilder message = new StringBuilder();
            foreach (var e in exceptions)
            {
                // The separator goes only between entries, never before the first, so an empty
                // batch yields an empty message.
                if (message.Length > 0)
                    message.Append(sep);
                // Every item is cast to Exceptional here, so a batch holding an exception that
                // cannot be cast fails while the message is being built.
                message.Append(ExceptionFormatter.FormatUser((Exceptional)e, sep));
            }
            return message.ToString();
        }

        BatchException()
            : base((string)new LocalizedString(typeof(BatchException), "DefaultMessage", "An unexpected error occurred."))
        {
        }

        BatchException(string message) : base(message)
        {
        }

        BatchException(string message, Exception inner)
            : base(message, inner)
        {
        }
        
        public BatchException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The complete list of exceptions provided at the time the
        /// BatchException was thrown.
        /// </summary>
        public IEnumerable<Exception> Exceptions { get; private set; }
    }
}
