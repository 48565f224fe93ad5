/*
 * A user's own settings: contact details, preferred culture and time zone, default coversheet and
 * printer, action definitions keyed by string, and optional flags. Parameters holds what the user
 * may change. Nothing is initialised here, so every reference and nullable member starts null.
 */
using System.Collections.Generic;

namespace Fax.WebApi
{
    public class UserSettings : Settings
    {
        public UserSettingsParameters Parameters { get; set; }
        public string EmailAddress { get; set; }
        public string FaxNumber { get; set; }
        public string PreferredCultureName { get; set; }
        public string PreferredTimeZoneId { get; set; }
        public string DefaultCoversheetTemplateId { get; set; }
        public Dictionary<string, string> DefaultCoversheetValues { get; set; }
        public string DefaultPrinterId { get; set; }
        public Dictionary<string, UserActionDefinition> Actions { get; set; }
        public bool? EnableSharedContacts { get; set; }
        public int? FolderRefreshTime { get; set; }
    }
}
