/*
 * Turns forwarding of received faxes on or off and holds the target fax number, with value
 * equality over both fields.
 */
using System;

namespace Fax.WebApi
{
    public class PreferencesReceiveOptionsForwardFaxSettings : IEnablableSetting
    {
        private bool Equals(PreferencesReceiveOptionsForwardFaxSettings other)
        {
            // Two null FaxNumbers count as equal, and non-null numbers compare ordinally and
            // case-sensitively.
            return IsEnabled.Equals(other.IsEnabled) && string.Equals(FaxNumber, other.FaxNumber);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesReceiveOptionsForwardFaxSettings) obj);
        }

        public override int GetHashCode()
        {
            int hash = IsEnabled.GetHashCode();
            // Example: disabled with a null FaxNumber hashes to 0*397 ^ 0 = 0.
            hash = (hash*397) ^ (FaxNumber != null ? FaxNumber.GetHashCode() : 0);
            return hash;
        }

        public bool IsEnabled { get; set; }
        public string FaxNumber { get; set; }
    }
}
