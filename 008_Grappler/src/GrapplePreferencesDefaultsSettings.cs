/*
 * Serializable tree of default preference settings. The root groups configuration, notification,
 * printer, receive-option, authentication-change and coversheet sections, and most sections nest
 * smaller objects ending in IsAllowed flags. Constructors create the child sections they own, so a
 * newly built tree can mostly be walked without null checks. The exceptions are Printers and the
 * array and list leaves, which start null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Grappler
{
    [DataContract()]
    public class GrapplePreferencesDefaultsSettings
    {
        /// <summary>
        /// Creates five of the six sections; Printers is left null, so reading
        /// Printers.AvailablePrinters on a new object needs a null check first.
        /// </summary>
        public GrapplePreferencesDefaultsSettings()
        {
            Configuration = new GrapplePreferencesDefaultsConfigurationSettings();
            Notifications = new GrapplePreferencesDefaultsNotificationSettings();
            ReceiveOptions = new GrapplePreferencesDefaultsReceiveOptionsSettings();
            ModifyAuthentication = new GrapplePreferencesDefaultsModifyAuthenticationSettings();
            Coversheets = new GrapplePreferencesDefaultsCoversheetsSettings();
        }

        [DataMember()]
        public GrapplePreferencesDefaultsConfigurationSettings Configuration { get; set; }

        [DataMember()]
        public GrapplePreferencesDefaultsNotificationSettings Notifications { get; set; }

        [DataMember()]
        public GrapplePreferencesDefaultsPrintersSettings Printers { get; set; }

        [DataMember()]
        public GrapplePreferencesDefaultsReceiveOptionsSettings ReceiveOptions { get; set; }

        [DataMember()]
        public GrapplePreferencesDefaultsModifyAuthenticationSettings ModifyAuthentication { get; set; }

        [DataMember()]
        public GrapplePreferencesDefaultsCoversheetsSettings Coversheets { get; set; }
    }
    
    /// <summary>
    /// Lists the available coversheet templates by reference; the array starts null because this
    /// class has no constructor to create it.
    /// </summary>
    public class GrapplePreferencesDefaultsCoversheetsSettings
    {
        [DataMember()]
        public GrappleCoversheetTemplateReference[] AvailableCoversheets { get; set; }
    }
    
    [DataContract()]
    public class GrapplePreferencesDefaultsReceiveOptionsSettings
    {
        /// <summary>
        /// Creates all three receive-option children, so Print, Smtp and SaveFile are non-null on a
        /// new object.
        /// </summary>
        public GrapplePreferencesDefaultsReceiveOptionsSettings()
        {
            Print = new GrapplePreferencesDefaultsReceiveOptionsPrintSettings();
            Smtp = new GrapplePreferencesDefaultsReceiveOptionsSmtpSettings();
            SaveFile = new GrapplePreferencesDefaultsReceiveOptionsSaveFileSettings();
        }

        [DataMember()]
        public GrapplePreferencesDefaultsReceiveOptionsPrintSettings Print{ get; set; }

        [DataMember()]
        public GrapplePreferencesDefaultsReceiveOptionsSmtpSettings Smtp { get; set; }

        [DataMember()]
        public GrapplePreferencesDefaultsReceiveOptionsSaveFileSettings SaveFile { get; set; }
    }

    /// <summary>
    /// Pairs a save permission flag with a folder path string; no check here links the two or
    /// validates the path.
    /// </summary>
    public class GrapplePreferencesDefaultsReceiveOptionsSaveFileSettings
    {
        [DataMember()]
        public bool IsAllowed { get; set; }

        [DataMember()]
        public string SaveFolder { get; set; }
    }

    /// <summary>
    /// Single permission flag, false until set.
    /// </summary>
    public class GrapplePreferencesDefaultsReceiveOptionsSmtpSettings
    {
        [DataMember()]
        public bool IsAllowed { get; set; }
    }

    /// <summary>
    /// Single permission flag, false until set.
    /// </summary>
    public class GrapplePreferencesDefaultsReceiveOptionsPrintSettings
    {
        [DataMember()]
        public bool IsAllowed { get; set; }
    }

    [DataContract()]
    public class GrapplePreferencesDefaultsNotificationSettings
    {
        /// <summary>
        /// Creates both notification children, so Print and Smtp are non-null on a new object.
        /// </summary>
        public GrapplePreferencesDefaultsNotificationSettings()
        {
            Print = new GrapplePreferencesDefaultsNotificationPrintSettings();
            Smtp = new GrapplePreferencesDefaultsNotificationSmtpSettings();
        }

        [DataMember()]
        public GrapplePreferencesDefaultsNotificationPrintSettings Print { get; set; }

        [DataMember()]
        public GrapplePreferencesDefaultsNotificationSmtpSettings Smtp { get; set; }
    }
    
    /// <summary>
    /// AvailablePrinters starts null; each GrapplePrinter entry carries an id, a name and an owner
    /// id.
    /// </summary>
    public class GrapplePreferencesDefaultsPrintersSettings
    {
        [DataMember()]
        public List<GrapplePrinter> AvailablePrinters { get; set; }
    }

    /// <summary>
    /// Single permission flag, false until set.
    /// </summary>
    public class GrapplePreferencesDefaultsNotificationPrintSettings
    {
        [DataMember()]
        public bool IsAllowed { get; set; }
    }

    /// <summary>
    /// Single permission flag, false until set.
    /// </summary>
    public class GrapplePreferencesDefaultsNotificationSmtpSettings
    {
        [DataMember()]
        public bool IsAllowed { get; set; }
    }

    /// <summary>
    /// Only FaxNumber is public. EnableSharedContacts and FolderRefreshTime are private, so code
    /// outside this class cannot read or set them, yet [DataMember] still includes private members
    /// in the data contract.
    /// </summary>
    [DataContract()]
    public class GrapplePreferencesDefaultsConfigurationSettings
    {
        [DataMember()]
        public string FaxNumber { get; set; }

        [DataMember()]
        private bool EnableSharedContacts { get; set; }

        [DataMember()]
        private int FolderRefreshTime { get; set; }

    }

    /// <summary>
    /// Two flags for changing authentication, a password change and a switch to LDAP, both false
    /// unless set.
    /// </summary>
    [DataContract()]
    public class GrapplePreferencesDefaultsModifyAuthenticationSettings
    {
        [DataMember()]
        public bool AllowChangePassword { get; set; }

        [DataMember()]
        public bool AllowSwitchToLdapAuthentication { get; set; }
    }
}
