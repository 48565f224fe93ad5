/*
 * Exception for validation failures, with the two usual message constructors and a protected
 * constructor that lets runtime serialization rebuild it from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace WelleTec.Tools.Validation
{
    public class ValidationException : Exception
    {
        public ValidationException(string message)
            : base(message)
        {
        }

        public ValidationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
