/*
 * Groups notification preferences: a print section, an SMTP section, and frequencies for inbound
 * and outbound fax notifications. The constructor creates both sections, and their setters are
 * private, so they can be read at once. Equals and GetHashCode cover the two sections and the two
 * frequency strings and nothing else.
 */
using System;

namespace Fax.WebApi
{
    public class PreferencesNotificationSettings
    {
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesNotificationSettings) obj);
        }

        public override int GetHashCode()
        {
            // The fields are combined in the order Equals compares them, with null counting as 0.
            int hash = (Print != null ? Print.GetHashCode() : 0);
            hash = (hash*397) ^ (Smtp != null ? Smtp.GetHashCode() : 0);
            hash = (hash*397) ^ (InboundFaxNotificationFrequency != null ? InboundFaxNotificationFrequency.GetHashCode() : 0);
            hash = (hash * 397) ^ (OutboundFaxNotificationFrequency != null ? OutboundFaxNotificationFrequency.GetHashCode() : 0);
            return hash;
        }


        public PreferencesNotificationSettings()
        {
            Print = new PreferencesNotificationPrintSettings();
            Smtp = new PreferencesNotificationSmtpSettings();
            // Two fixed Guid values go into private properties; they take no part in Equals or
            // GetHashCode.
            PrintNotifierGuid = new Guid("{B41D95ED-29BB-47ce-8F7B-4E02F35B55C7}");
            SmtpNotifierGuid = new Guid("{2610B62A-0268-4cf9-A7A9-546BCD1637DB}");
        }
        public PreferencesNotificationPrintSettings Print { get; private set; }
        public PreferencesNotificationSmtpSettings Smtp { get; private set; }
        /// <summary>
        /// The frequency is kept as a string, and the attribute ties it to the NotificationScope
        /// enum.
        /// </summary>
        [EnumNameType(typeof (NotificationScope))]
        public string InboundFaxNotificationFrequency { get; set; }
        [EnumNameType(typeof(NotificationScope))]
        public string OutboundFaxNotificationFrequency { get; set; }
        private bool Equals(PreferencesNotificationSettings other)
        {
            // The sections compare through their own Equals overrides, which compare field values;
            // the frequencies compare as strings.
            return Equals(Print, other.Print) && Equals(Smtp, other.Smtp) && InboundFaxNotificationFrequency == other.InboundFaxNotificationFrequency && OutboundFaxNotificationFrequency == other.OutboundFaxNotificationFrequency; 
        }
        private Guid PrintNotifierGuid { get; set; }
        private Guid SmtpNotifierGuid { get; set; }
    }
}
