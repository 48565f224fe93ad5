/*
 * Groups what happens to a received fax: print, email, save to file and forward, each a section
 * with its own switch. The constructor creates all four sections and their setters are private, so
 * callers change values inside a section rather than replacing it. Equality and hashing delegate
 * to each section's own overrides.
 */
namespace Fax.WebApi
{
    public class PreferencesReceiveOptionsSettings
    {
        /// <summary>
        /// Equality and the hash use Print, Smtp, SaveFile and ForwardFax, in that order. object.Equals treats
        /// two nulls as equal.
        /// </summary>
        private bool Equals(PreferencesReceiveOptionsSettings other)
        {
            return Equals(Print, other.Print) && Equals(Smtp, other.Smtp) && Equals(SaveFile, other.SaveFile) && Equals(ForwardFax, other.ForwardFax);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type match guarantees that the cast to the private overload succeeds.
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesReceiveOptionsSettings) obj);
        }

        public override int GetHashCode()
        {
            // A null section would count as 0 here, and Equals handles nulls through
            // object.Equals.
            int hash = Print != null ? Print.GetHashCode() : 0;
            hash = (hash*397) ^ (Smtp != null ? Smtp.GetHashCode() : 0);
            hash = (hash*397) ^ (SaveFile != null ? SaveFile.GetHashCode() : 0);
            hash = (hash*397) ^ (ForwardFax != null ? ForwardFax.GetHashCode() : 0);
            return hash;
        }

        public PreferencesReceiveOptionsSettings()
        {
            // Nothing else assigns the sections, so without these lines reading Print.IsEnabled on
            // a new instance would throw.
            Print = new PreferencesReceiveOptionsPrintSettings();
            Smtp = new PreferencesReceiveOptionsSmtpSettings();
            SaveFile = new PreferencesReceiveOptionsSaveFileSettings();
            ForwardFax = new PreferencesReceiveOptionsForwardFaxSettings();
        }
        public PreferencesReceiveOptionsPrintSettings Print { get; private set; }
        public PreferencesReceiveOptionsSmtpSettings Smtp { get; private set; }
        public PreferencesReceiveOptionsSaveFileSettings SaveFile { get; private set; }
        public PreferencesReceiveOptionsForwardFaxSettings ForwardFax { get; private set; }
    }
}
