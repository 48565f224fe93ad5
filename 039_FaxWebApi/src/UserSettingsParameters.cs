/*
 * Tells a client what a user may change and which choices to offer: permission flags; lists of
 * coversheets, cultures, time zones, printers and conditions; and action parameters keyed by
 * string. Every member starts at its default, false or null.
 */
using System.Collections.Generic;

namespace Fax.WebApi
{
    public class UserSettingsParameters : Settings
    {
        public bool CanChangePassword { get; set; }
        public bool CanSwitchToNetworkAuthentication { get; set; }
        public bool CanChangeEmailAddress { get; set; }
        public bool CanChangeFaxNumber { get; set; }
        public ItemDescriptor[] Coversheets { get; set; }
        public ItemDescriptor[] Cultures { get; set; }
        public ItemDescriptor[] TimeZones { get; set; }
        public ItemDescriptor[] Printers { get;set; }
        public ItemDescriptor[] ActionPrinters { get; set; }
        public bool IsDefauiltPrinterIdRequired { get; set; }
        public ItemDescriptor[] Conditions { get; set; }
        public Dictionary<string, UserActionParameters> Actions { get; set; }
    }
}
