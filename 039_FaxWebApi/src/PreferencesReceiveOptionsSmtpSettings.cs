/*
 * Turns emailing of received faxes on or off, chooses HTML format and holds the target address,
 * with value equality over all three fields.
 */
using System;

namespace Fax.WebApi
{
    public class PreferencesReceiveOptionsSmtpSettings : IEnablableSetting
    {
        private bool Equals(PreferencesReceiveOptionsSmtpSettings other)
        {
            // The booleans are compared first; EmailAddress compares ordinally, and two nulls
            // count as equal.
            return IsEnabled.Equals(other.IsEnabled) && UseHtmlFormat.Equals(other.UseHtmlFormat) && string.Equals(EmailAddress, other.EmailAddress);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesReceiveOptionsSmtpSettings) obj);
        }

        public override int GetHashCode()
        {
            // Example: enabled, plain text and a null address give 1, then 397, then 157609.
            int hash = IsEnabled.GetHashCode();
            hash = (hash*397) ^ UseHtmlFormat.GetHashCode();
            hash = (hash*397) ^ (EmailAddress != null ? EmailAddress.GetHashCode() : 0);
            return hash;
        }

        public bool IsEnabled { get; set; }
        public bool UseHtmlFormat { get; set; }
        public string EmailAddress { get; set; }
    }
}
