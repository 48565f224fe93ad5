/*
 * Serializable tree of chosen preference settings that partly parallels
 * GrapplePreferencesDefaultsSettings. It has configuration, notification, receive-option and
 * coversheet sections, with IsEnabled flags where the defaults use IsAllowed. None of these
 * classes has a constructor, so every nested section object starts null and must be created before
 * its members are set. Printers are referred to by PrinterId strings rather than GrapplePrinter
 * objects.
 */
using System.Runtime.Serialization;
using WelleTec.Api;

namespace Grappler
{
    [DataContract()]
    public class GrapplePreferencesSettings
    {
        [DataMember]
        public GrapplePreferencesConfigurationSettings Configuration { get; set; }

        [DataMember]
        public GrapplePreferencesNotificationSettings Notifications { get; set; }

        [DataMember]
        public GrapplePreferencesReceiveOptionsSettings ReceiveOptions { get; set; }

        [DataMember]
        public GrapplePreferencesCoversheetSettings Coversheet { get; set; }
    }

    /// <summary>
    /// Sender details plus DefaultCoversheetId, a plain string that nothing here checks against the
    /// ids of the available coversheet templates.
    /// </summary>
    [DataContract()]
    public class GrapplePreferencesCoversheetSettings
    {
        [DataMember]
        public string Name { get; set; }
        
        [DataMember]
        public string Company { get; set; }
        
        [DataMember]
        public string FaxNumber { get; set; }
        
        [DataMember]
        public string PhoneNumber { get; set; }
        
        [DataMember]
        public string EmailAddress { get; set; }
        
        [DataMember]
        public string DefaultCoversheetId { get; set; }
    }

    /// <summary>
    /// Adds ForwardFax, which has no counterpart in the defaults receive-option settings.
    /// </summary>
    [DataContract()]
    public class GrapplePreferencesReceiveOptionsSettings
    {
        [DataMember]
        public GrapplePreferencesReceiveOptionsPrintSettings Print { get; set; }

        [DataMember]
        public GrapplePreferencesReceiveOptionsSmtpSettings Smtp { get; set; }

        [DataMember]
        public GrapplePreferencesReceiveOptionsSaveFileSettings SaveFile { get; set; }

        [DataMember]
        public GrapplePreferencesReceiveOptionsForwardFaxSettings ForwardFax { get; set; }
    }

    /// <summary>
    /// The forwarding number is kept as is when IsEnabled is false; this class neither clears nor
    /// validates it.
    /// </summary>
    [DataContract()]
    public class GrapplePreferencesReceiveOptionsForwardFaxSettings
    {
        [DataMember]
        public bool IsEnabled { get; set; }

        [DataMember]
        public string FaxNumber { get; set; }
    }
    
    /// <summary>
    /// Holds only an enable flag; the SaveFolder path belongs to the defaults SaveFile class, not
    /// this one.
    /// </summary>
    [DataContract()]
    public class GrapplePreferencesReceiveOptionsSaveFileSettings
    {
        [DataMember]
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// EmailAddress is a free string with no format check here, and it is independent of the
    /// address in the configuration and coversheet sections.
    /// </summary>
    [DataContract()]
    public class GrapplePreferencesReceiveOptionsSmtpSettings
    {
        [DataMember]
        public bool IsEnabled { get; set; }

        [DataMember]
        public bool UseHtmlFormat { get; set; }

        [DataMember]
        public string EmailAddress { get; set; }
    }

    /// <summary>
    /// PrinterId is a printer id string; no lookup against available printers happens in this
    /// class.
    /// </summary>
    [DataContract()]
    public class GrapplePreferencesReceiveOptionsPrintSettings
    {
        [DataMember]
        public bool IsEnabled { get; set; }

        [DataMember]
        public string PrinterId { get; set; }
    }

    /// <summary>
    /// The two notification frequencies are strings rather than enums or numbers, so this class
    /// sets no limit on their values.
    /// </summary>
    [DataContract()]
    public class GrapplePreferencesNotificationSettings
    {
        [DataMember]
        public GrapplePreferencesNotificationPrintSettings Print { get; set; }

        [DataMember]
        public GrapplePreferencesNotificationSmtpSettings Smtp { get; set; }

        [DataMember]
        public string InboundFaxNotificationFrequency { get; set; }

        [DataMember]
        public string OutboundFaxNotificationFrequency { get; set; }
    }

    /// <summary>
    /// AttachImage and AttachImageAsPdf are separate flags, and nothing here makes one depend on
    /// the other.
    /// </summary>
    [DataContract()]
    public class GrapplePreferencesNotificationSmtpSettings
    {
        [DataMember]
        public bool IsEnabled { get; set; }

        [DataMember]
        public bool UseHtmlEmail { get; set; }

        [DataMember]
        public bool AttachImage { get; set; }

        [DataMember]
        public bool AttachImageAsPdf { get; set; }
    }

    [DataContract()]
    public class GrapplePreferencesNotificationPrintSettings
    {
        [DataMember]
        public bool IsEnabled { get; set; }

        [DataMember]
        public string PrinterId { get; set; }
    }

    /// <summary>
    /// DefaultCultureName and DefaultTimeZone are held only as data; neither is resolved into a
    /// CultureInfo or TimeZoneInfo here.
    /// </summary>
    [DataContract()]
    public class GrapplePreferencesConfigurationSettings
    {
        [DataMember]
        public string EmailAddress { get; set; }

        [DataMember]
        public string DefaultCultureName { get; set; }

        [DataMember]
        public GrappleTimeZoneDescriptor DefaultTimeZone { get; set; }
    }

    /// <summary>
    /// Time zone as an id and display name pair, with no lookup or validation.
    /// </summary>
    [DataContract()]
    public class GrappleTimeZoneDescriptor
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string DisplayName { get; set; }
    }
}
