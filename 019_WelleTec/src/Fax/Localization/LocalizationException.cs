using System;

namespace Fax.Localization
{
    /// <summary>
    /// A localization exception is thrown while working with 
    /// localized data. The exceptions are more or less simple 
    /// wrappers around normal exceptions and are only generic in 
    /// design, authored for the localization system.
    /// </summary>
    public class LocalizationException : Exception
    {
        /// <summary>
        /// Constructs a new instance of the <see cref="LocalizationException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        public LocalizationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="LocalizationException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        /// <param name="inner">The innerexception.</param>
        public LocalizationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
