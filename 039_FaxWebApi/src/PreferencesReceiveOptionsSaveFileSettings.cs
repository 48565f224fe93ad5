/*
 * Holds a single switch for saving received faxes to a file, with equality on that switch alone.
 */
using System;

namespace Fax.WebApi
{
    public class PreferencesReceiveOptionsSaveFileSettings : IEnablableSetting
    {
        private bool Equals(PreferencesReceiveOptionsSaveFileSettings other)
        {
            return IsEnabled.Equals(other.IsEnabled);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesReceiveOptionsSaveFileSettings) obj);
        }

        public override int GetHashCode()
        {
            // Only two hash values can occur: 1 when enabled and 0 when not.
            int hash = IsEnabled.GetHashCode();
            return hash;
        }

        public bool IsEnabled { get; set; }
    }
}
