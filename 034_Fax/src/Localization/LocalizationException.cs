/*
 * Exception type for localization errors, carrying a message and optionally an inner exception.
 */
using System;

namespace Fax.Localization
{
    public class LocalizationException : Exception
    {
        public LocalizationException(string message) : base(message) { }

        public LocalizationException(string message, Exception inner) : base(message, inner) { }
    }
}
