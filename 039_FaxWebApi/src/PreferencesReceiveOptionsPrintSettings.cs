/*
 * Turns printing of received faxes on or off and names the printer to use, with value equality
 * over both fields.
 */
using System;

namespace Fax.WebApi
{
    public class PreferencesReceiveOptionsPrintSettings : IEnablableSetting
    {
        private bool Equals(PreferencesReceiveOptionsPrintSettings other)
        {
            // PrinterId compares with the ordinal string.Equals, and two nulls count as equal.
            return IsEnabled.Equals(other.IsEnabled) && string.Equals(PrinterId, other.PrinterId);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesReceiveOptionsPrintSettings) obj);
        }

        public override int GetHashCode()
        {
            // Example: enabled with a null PrinterId gives 1*397 ^ 0 = 397.
            int hash = IsEnabled.GetHashCode();
            hash = (hash*397) ^ (PrinterId != null ? PrinterId.GetHashCode() : 0);
            return hash;
        }

        public bool IsEnabled { get; set; }
        public string PrinterId { get; set; }
    }
}
