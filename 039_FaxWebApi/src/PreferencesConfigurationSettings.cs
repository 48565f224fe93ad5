/*
 * Holds configuration preferences (email address, default culture name and default time zone) with
 * value equality over all three. Equals(object) rejects null and any other runtime type, then
 * compares the fields one by one.
 */
using System;

namespace Fax.WebApi
{
    public class PreferencesConfigurationSettings
    {
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesConfigurationSettings) obj);
        }

        /// <summary>
        /// Each step multiplies the running hash by 397 and XORs in the next field's hash, counting
        /// null as 0, so an instance with every field null hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = (EmailAddress != null ? EmailAddress.GetHashCode() : 0);
            hash = (hash*397) ^ (DefaultCultureName != null ? DefaultCultureName.GetHashCode() : 0);
            hash = (hash*397) ^ (DefaultTimeZone != null ? DefaultTimeZone.GetHashCode() : 0);
            return hash;
        }

        public string EmailAddress { get; set; }
        public string DefaultCultureName { get; set; }
        public TimeZoneDescriptor DefaultTimeZone { get; set; }
        private bool Equals(PreferencesConfigurationSettings other)
        {
            // TimeZoneDescriptor defines no Equals override, so DefaultTimeZone matches only the
            // same instance.
            return string.Equals(EmailAddress, other.EmailAddress) && string.Equals(DefaultCultureName, other.DefaultCultureName) && Equals(DefaultTimeZone, other.DefaultTimeZone);
        }
    }
}
