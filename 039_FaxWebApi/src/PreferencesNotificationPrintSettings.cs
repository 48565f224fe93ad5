/*
 * Switches the printing of notifications on or off and names the printer to use, with value
 * equality over both fields.
 */
using System;

namespace Fax.WebApi
{
    public class PreferencesNotificationPrintSettings : IEnablableSetting
    {
        private bool Equals(PreferencesNotificationPrintSettings other)
        {
            // == on strings compares values, the same as string.Equals.
            return IsEnabled.Equals(other.IsEnabled) && PrinterId == other.PrinterId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesNotificationPrintSettings) obj);
        }

        public override int GetHashCode()
        {
            // Example: IsEnabled true hashes to 1, and with PrinterId null the result is 1*397 ^ 0
            // = 397.
            int hash = IsEnabled.GetHashCode();
            hash = (hash*397) ^ (PrinterId != null ? PrinterId.GetHashCode() : 0);
            return hash;
        }

        public bool IsEnabled { get; set; }
        public string PrinterId { get; set; }
    }
}
