/*
 * Distinct ApplicationException subtype that callers can catch on its own; its four constructors
 * pass a message, an inner exception or serialization data to the base class.
 */
using System;

namespace WelleTec.Tools.Text
{
    public class CommandLineException : ApplicationException
    {
        public CommandLineException() : base() { }
        public CommandLineException(string message) : base(message) { }
        public CommandLineException(string message, Exception inner) : base(message, inner) { }
        public CommandLineException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
