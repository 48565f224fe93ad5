/*
 * Top-level preferences object that owns four sections: configuration, notifications, receive
 * options and coversheet. The constructor creates each section and the setters are private, so a
 * new instance is fully populated. Equals and GetHashCode compare only these four sections,
 * through each section's own overrides.
 */
namespace Fax.WebApi
{
    public class PreferencesSettings : Settings
    {
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesSettings) obj);
        }
        public override int GetHashCode()
        {
            // The combine order matches Equals rather than the constructor; changing the order
            // changes the hash value but not its agreement with Equals.
            int hash = (Coversheet != null ? Coversheet.GetHashCode() : 0);
            hash = (hash*397) ^ (ReceiveOptions != null ? ReceiveOptions.GetHashCode() : 0);
            hash = (hash*397) ^ (Notifications != null ? Notifications.GetHashCode() : 0);
            hash = (hash*397) ^ (Configuration != null ? Configuration.GetHashCode() : 0);
            return hash;
        }
        public PreferencesSettings()
        {
            Configuration = new PreferencesConfigurationSettings();
            Notifications = new PreferencesNotificationSettings();
            ReceiveOptions = new PreferencesReceiveOptionsSettings();
            Coversheet = new PreferencesCoversheetSettings();
        }
        public PreferencesConfigurationSettings Configuration { get; private set; }
        public PreferencesNotificationSettings Notifications { get; private set; }
        public PreferencesReceiveOptionsSettings ReceiveOptions { get; private set; }
        public PreferencesCoversheetSettings Coversheet { get; private set; }
        private bool Equals(PreferencesSettings other)
        {
            // Stops at the first section that differs, so a Coversheet mismatch skips the deeper
            // receive-options comparison.
            return Equals(Coversheet, other.Coversheet) && Equals(ReceiveOptions, other.ReceiveOptions) && Equals(Notifications, other.Notifications) && Equals(Configuration, other.Configuration);
        }
    }
}
