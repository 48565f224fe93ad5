/*
 * Wraps the array of available coversheet templates, with equality based on that single array.
 */
namespace Fax.WebApi
{
    public class PreferencesDefaultsCoversheetsSettings
    {
        private bool Equals(PreferencesDefaultsCoversheetsSettings other)
        {
            // object.Equals on arrays compares references, so two separate arrays holding the same
            // templates are not equal.
            return Equals(AvailableCoversheets, other.AvailableCoversheets);
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesDefaultsCoversheetsSettings) obj);
        }

        public override int GetHashCode()
        {
            // The array's hash is its reference hash, which matches the reference comparison in
            // Equals; null gives 0.
            return AvailableCoversheets != null ? AvailableCoversheets.GetHashCode() : 0;
        }

        public Template[] AvailableCoversheets { get; set; }
    }
}
