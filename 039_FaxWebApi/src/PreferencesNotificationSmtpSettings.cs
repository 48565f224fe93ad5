/*
 * Turns email notifications on or off and chooses HTML format and how the fax image is attached,
 * with value equality over all four booleans.
 */
using System;

namespace Fax.WebApi
{
    public class PreferencesNotificationSmtpSettings : IEnablableSetting
    {
        /// <summary>
        /// Equals and GetHashCode both use IsEnabled, UseHtmlEmail, AttachImage and AttachImageAsPdf. A field added to one must be
        /// added to the other.
        /// </summary>
        private bool Equals(PreferencesNotificationSmtpSettings other)
        {
            return IsEnabled.Equals(other.IsEnabled) && UseHtmlEmail.Equals(other.UseHtmlEmail)
                && AttachImage.Equals(other.AttachImage) && AttachImageAsPdf.Equals(other.AttachImageAsPdf);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Rejects any object whose runtime type differs, including subclasses.
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesNotificationSmtpSettings) obj);
        }

        public override int GetHashCode()
        {
            // A bool hashes to 1 when true and 0 when false. With only IsEnabled true, the steps
            // give 1, then 397, then 157609, then 62570773; all false gives 0.
            int hash = IsEnabled.GetHashCode();
            hash = (hash*397) ^ UseHtmlEmail.GetHashCode();
            hash = (hash*397) ^ AttachImage.GetHashCode();
            hash = (hash*397) ^ AttachImageAsPdf.GetHashCode();
            return hash;
        }

        public bool IsEnabled { get; set; }
        public bool UseHtmlEmail { get; set; }
        public bool AttachImage { get; set; }
        public bool AttachImageAsPdf { get; set; }
    }
}
