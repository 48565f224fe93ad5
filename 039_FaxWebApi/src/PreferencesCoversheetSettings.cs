/*
 * Stores the sender details shown on coversheets and the default coversheet id, with value
 * equality over all six strings. Equals(object) checks for null, the same reference and the exact
 * runtime type before it compares fields.
 */
using System;

namespace Fax.WebApi
{
    public class PreferencesCoversheetSettings
    {
        private bool Equals(PreferencesCoversheetSettings other)
        {
            // string.Equals is ordinal and treats two nulls as equal, so an unset field matches
            // only another unset field.
            return string.Equals(Name, other.Name) && string.Equals(Company, other.Company) && string.Equals(FaxNumber, other.FaxNumber) && string.Equals(PhoneNumber, other.PhoneNumber) && string.Equals(EmailAddress, other.EmailAddress) && string.Equals(DefaultCoversheetId, other.DefaultCoversheetId);
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means a subclass instance never equals a base instance, which
            // keeps Equals symmetric.
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesCoversheetSettings) obj);
        }
        public override int GetHashCode()
        {
            // Fields are combined in the same order that Equals compares them; each step is
            // hash*397 XOR the next field's hash, with null counting as 0.
            int hash = Name != null ? Name.GetHashCode() : 0;
            hash = (hash*397) ^ (Company != null ? Company.GetHashCode() : 0);
            hash = (hash*397) ^ (FaxNumber != null ? FaxNumber.GetHashCode() : 0);
            hash = (hash*397) ^ (PhoneNumber != null ? PhoneNumber.GetHashCode() : 0);
            hash = (hash*397) ^ (EmailAddress != null ? EmailAddress.GetHashCode() : 0);
            hash = (hash*397) ^ (DefaultCoversheetId != null ? DefaultCoversheetId.GetHashCode() : 0);
            return hash;
        }

        public string Name { get; set; }
        public string Company { get; set; }
        public string FaxNumber { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public string DefaultCoversheetId { get; set; }
    }
}
