/*
 * An exception that stands for several failures at once. Its message is built by joining the
 * user-facing text of each inner failure.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Fax.Localization;
using Fax.Text;

namespace Fax.Collections
{
    /// <summary>
    ///     Represents an error that combines the errors of several operations in a batch.
    /// </summary>
    [Serializable]
    [CLSCompliant(true)]
    public class BatchException : Exception
    {
        /// <summary>
        /// BuildMessage runs before the base constructor, so a null sequence fails at the foreach
        /// before any field is set. Exceptions stores the same sequence object it was given, so a
        /// lazily built sequence is enumerated again whenever Exceptions is read.
        /// </summary>
        public BatchException(IEnumerable<Exception> exceptions)
            : base(BuildMessage(exceptions))
        {
            this.Exceptions = exceptions;
        }

        private static string BuildMessage(IEnumerable<Exception> exceptions)
        {
            var separator = ExceptionFormatter.DefaultUserMessageSeparator;
            var builder = new StringBuilder();
            foreach (var item in exceptions)
            {
                // The separator is added only between items, so a single failure produces its own
                // message with nothing around it. An empty sequence produces an empty message.
                if (builder.Length > 0)
                {
                    builder.Append(separator);
                }
                // The same separator is passed to FormatUser, so inner details and the boundaries
                // between failures share one delimiter.
                builder.Append(ExceptionFormatter.FormatUser(item, separator));
            }
            return builder.ToString();
        }

        #region mandated constructors
        
        //Create a new instance of the exception class with default values.
        private BatchException() : base((string)new LocalizedString(typeof(BatchException), "DefaultMessage", "An unexpected error occurred."))
        {
        }
        
        private BatchException(string message)
            : base(message)
        {
        }
        
        private BatchException(string message, Exception inner) : base(message, inner)
        {
        }
        
        //This constructor is needed for serialization and remoting. 
        public BatchException(SerializationInfo info, StreamingContext context)
            : base (info, context)
        {
        }
        
        #endregion

        /// <summary>
        /// Not restored by the serialization constructor.
        /// </summary>
        public IEnumerable<Exception> Exceptions { get; private set; }
    }
}
