/*
 * Exception type for installation failures, serializable through the standard constructor set,
 * with an extra slot for a second error.
 */
using System;
using System.Runtime.Serialization;

namespace Fax.Installation
{
    [Serializable]
    public class InstallException : Exception
    {
        public InstallException()
        {
        }

        public InstallException(string message) : base(message)
        {
        }

        public InstallException(string message, Exception inner) : base(message, inner)
        {
        }

        protected InstallException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Separate from InnerException; nothing in this class sets it, so it stays null unless a
        /// caller assigns it.
        /// </summary>
        public Exception RollbackError { get; set; }
    }
}
