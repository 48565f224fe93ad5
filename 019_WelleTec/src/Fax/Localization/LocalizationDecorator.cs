using System;

namespace Fax.Localization
{
    /// <summary>
    /// This object is used to decorate strings using macros to see
    /// and diagnose place holders that are not localized or not localized
    /// properly. This is typically used when setting a pool to test/dev
    /// mode.
    /// </summary>
    public class LocalizationDecorator
    {
        /// <summary>
        /// Will decorate the value using a macro if needed.
        /// </summary>
        /// <param name="value">The value to decorate.</param>
        /// <param name="match">The match result to use while decorating. </param>
        /// <param name="referenceExistsAndChanged">Indicator that the reference value has changed.</param>
        public string Decorate(string value, CultureMatchType match, bool referenceExistsAndChanged)
        {
            // Each match kind has its own marker so testers can tell them apart: "-x-" for no
            // match, "!x!" for a mismatch, "$x$" for a good match, and "~x~" for a good match
            // whose reference text has changed.
            var format = (match == CultureMatchType.NoMatch) ? "-{0}-" :
                         (match == CultureMatchType.MisMatch) ? "!{0}!" :
                         (match == CultureMatchType.GoodMatch) ? (referenceExistsAndChanged) ? "~{0}~" : "${0}$" : 
                         null;

            // Any other CultureMatchType value is rejected instead of being returned undecorated.
            if( format == null) throw new InvalidOperationException(string.Format("Unsupported CultureMatchType value '{0}'.", match));
            return string.Format(format, value);
        }
    }
}
