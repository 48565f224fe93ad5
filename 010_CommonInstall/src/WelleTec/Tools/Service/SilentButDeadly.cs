/*
 * Exception type carrying a message and optionally an inner exception; it adds no members.
 */
using System;

namespace WelleTec.Tools.Service
{
    public class SilentButDeadly : Exception
    {
        public SilentButDeadly(string message) : base(message) { }

        public SilentButDeadly(string message, Exception innerException) : base(message, innerException) { }
    }
}
