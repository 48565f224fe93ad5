using System;
using System.Runtime.Serialization;

namespace WelleTec.Tools
{

    /// <summary>
    /// Thrown by CommandLine.GetOptionValue&lt;T&gt; when an option's text cannot be converted to
    /// the requested type; the conversion error is kept as the inner exception.
    /// </summary>
    public class CommandLineException : ApplicationException
    {

        #region Constructors

        /// <summary>
        /// Basic constructor for class when no information is available.
        /// </summary>
        public CommandLineException()
            : base()
        {
        }

        /// <summary>
        /// Basic constructor when a message is available.
        /// </summary>
        public CommandLineException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor for use when you need to build up the inner exception chain.
        /// Allows the entity to pass in the original exception.
        /// </summary>
        /// <param name="message">Descriptive message for this exception.</param>
        /// <param name="inner">Original exception that should be wrapped by this one.</param>
        public CommandLineException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        /// <param name="info">See base class.</param>
        /// <param name="context">See base class.</param>
        public CommandLineException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

    }

}
