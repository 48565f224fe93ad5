/*
 * Default user preferences form a tree. The root owns six section objects created in its
 * constructor, and Notifications and ReceiveOptions own further sub-objects. Each class overrides
 * Equals and GetHashCode over its own fields, and the root's equality cascades down through each
 * section to the leaf flags. Where a hash has more than one input, it folds them with
 * multiply-by-397-then-XOR.
 */
using System;
using System.Collections.Generic;

namespace Fax.WebApi
{
    /// <summary>
    /// Used to specify user preferences defaults, such as fax number, printters, coversheets, etc.
    /// </summary>
    public class PreferencesDefaultsSettings : Settings
    {
        /// <summary>
        /// Rejects null, accepts the same reference, then requires the exact same runtime type, so
        /// a subclass instance never equals a base one. Only then does the typed overload compare
        /// sections.
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesDefaultsSettings)obj);
        }

        /// <summary>
        /// Folds the six section hashes in a fixed order, using 0 for a null section; unchecked
        /// lets the multiplication wrap on overflow instead of throwing. Leaf values stay publicly
        /// settable, so changing one after the root is placed in a hashed set or dictionary changes
        /// its hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (Coversheets != null ? Coversheets.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Printers != null ? Printers.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ModifyAuthentication != null ? ModifyAuthentication.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ReceiveOptions != null ? ReceiveOptions.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Notifications != null ? Notifications.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Configuration != null ? Configuration.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Builds every section up front, so callers can read any section without a null check.
        /// Notifications and ReceiveOptions in turn create their own sub-objects.
        /// </summary>
        public PreferencesDefaultsSettings()
		{
			Configuration = new PreferencesDefaultsConfigurationSettings();
			Notifications = new PreferencesDefaultsNotificationSettings();
			ReceiveOptions = new PreferencesDefaultsReceiveOptionsSettings();
			ModifyAuthentication = new PreferencesDefaultsModifyAuthenticationSettings();
			Printers = new PreferencesDefaultsPrintersSettings();
			Coversheets = new PreferencesDefaultsCoversheetsSettings();
		}

		/// <summary>
		/// Private setters mean code outside this class cannot swap a section; values change
		/// through each section's own properties.
		/// </summary>
		public PreferencesDefaultsConfigurationSettings Configuration { get; private set; }
		public PreferencesDefaultsNotificationSettings Notifications { get; private set; }
		public PreferencesDefaultsReceiveOptionsSettings ReceiveOptions { get; private set; }
		public PreferencesDefaultsModifyAuthenticationSettings ModifyAuthentication { get; private set; }
		public PreferencesDefaultsPrintersSettings Printers { get; private set; }
		public PreferencesDefaultsCoversheetsSettings Coversheets { get; private set; }

		/// <summary>
		/// The two-argument Equals here resolves to object.Equals, which treats two nulls as equal
		/// and otherwise calls the section's override. This runs only after the type check, so
		/// other is never null.
		/// </summary>
		private bool Equals(PreferencesDefaultsSettings other)
        {
            return Equals(ModifyAuthentication, other.ModifyAuthentication)
                   && Equals(ReceiveOptions, other.ReceiveOptions)
                   && Equals(Notifications, other.Notifications)
                   && Equals(Configuration, other.Configuration)
                   && Equals(Printers, other.Printers)
                   && Equals(Coversheets, other.Coversheets);
        }
	}

	/// <summary>
	/// Equality and hash cover FaxNumber, EnableSharedContacts and FolderRefreshTime. No
	/// constructor runs, so FaxNumber starts null.
	/// </summary>
	public class PreferencesDefaultsConfigurationSettings
	{
        public override bool Equals(System.Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesDefaultsConfigurationSettings)obj);
        }

        /// <summary>
        /// Example: FaxNumber null, EnableSharedContacts true and FolderRefreshTime 5 give 0, then
        /// (0*397)^1 = 1, then (1*397)^5 = 392. A bool hashes to 1 for true and 0 for false.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = FaxNumber != null ? FaxNumber.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ EnableSharedContacts.GetHashCode();
                hashCode = (hashCode * 397) ^ FolderRefreshTime;
                return hashCode;
            }
        }

        public string FaxNumber { get; set; }
		private bool EnableSharedContacts { get; set; }
		private int FolderRefreshTime { get; set; }

		/// <summary>
		/// The static string.Equals compares ordinally and case-sensitively, and treats two null
		/// fax numbers as equal.
		/// </summary>
		private bool Equals(PreferencesDefaultsConfigurationSettings other)
		{
			return string.Equals(FaxNumber, other.FaxNumber) 
                && EnableSharedContacts.Equals(other.EnableSharedContacts) 
                && FolderRefreshTime == other.FolderRefreshTime;
		}
	}

	/// <summary>
	/// Equality and hash depend only on the Print and Smtp sub-objects.
	/// </summary>
	public class PreferencesDefaultsNotificationSettings
	{
        public override bool Equals(System.Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesDefaultsNotificationSettings)obj);
        }

        /// <summary>
        /// With both IsAllowed flags false, Print and Smtp each hash to 0, so the result is
        /// (0*397)^0 = 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (Print != null ? Print.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Smtp != null ? Smtp.GetHashCode() : 0);
                return hashCode;
            }
        }

		/// <summary>
		/// Creates both sub-objects so Print and Smtp start non-null, each with IsAllowed false.
		/// </summary>
		public PreferencesDefaultsNotificationSettings()
		{
			Print = new PreferencesDefaultsNotificationPrintSettings();
			Smtp = new PreferencesDefaultsNotificationSmtpSettings();
			PrintNotifierGuid = new Guid("{B41D95ED-29BB-47ce-8F7B-4E02F35B55C7}");
			SmtpNotifierGuid = new Guid("{2610B62A-0268-4cf9-A7A9-546BCD1637DB}");
		}

		public PreferencesDefaultsNotificationPrintSettings Print { get; private set; }
		public PreferencesDefaultsNotificationSmtpSettings Smtp { get; private set; }
		private Guid PrintNotifierGuid { get; set; }
		private Guid SmtpNotifierGuid { get; set; }

		private bool Equals(PreferencesDefaultsNotificationSettings other)
		{
			return Equals(Print, other.Print) && Equals(Smtp, other.Smtp);
		}
	}

	/// <summary>
	/// Holds a single IsAllowed flag. Its hash is that bool's hash (1 for true, 0 for false), and
	/// equality compares only that flag.
	/// </summary>
	public class PreferencesDefaultsNotificationPrintSettings : IAllowableSetting
	{
		private bool Equals(PreferencesDefaultsNotificationPrintSettings other)
		{
			return IsAllowed.Equals(other.IsAllowed);
		}
        
        public override bool Equals(System.Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesDefaultsNotificationPrintSettings)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = IsAllowed.GetHashCode();
                return hashCode;
            }
        }

        public bool IsAllowed { get; set; }
	}

	/// <summary>
	/// Same single-flag equality and hash as the print notification leaf. Being a different type,
	/// it never equals that leaf even when both flags match.
	/// </summary>
	public class PreferencesDefaultsNotificationSmtpSettings : IAllowableSetting
	{
        private bool Equals(PreferencesDefaultsNotificationSmtpSettings other)
        {
            return IsAllowed.Equals(other.IsAllowed);
        }

        public override bool Equals(System.Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesDefaultsNotificationSmtpSettings)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = IsAllowed.GetHashCode();
                return hashCode;
            }
        }

        public bool IsAllowed { get; set; }
	}

	/// <summary>
	/// Compares and hashes its three sub-objects; the hash folds them in the order Print, Smtp,
	/// SaveFile, and reordering would change every value.
	/// </summary>
	public class PreferencesDefaultsReceiveOptionsSettings
	{
		private bool Equals(PreferencesDefaultsReceiveOptionsSettings other)
		{
			return Equals(Print, other.Print) && Equals(Smtp, other.Smtp) && Equals(SaveFile, other.SaveFile);
		}

        public override bool Equals(System.Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesDefaultsReceiveOptionsSettings)obj);
        }

        /// <summary>
        /// Example: Print allowed, Smtp not, and SaveFile not allowed with a null folder gives 1,
        /// then (1*397)^0 = 397, then (397*397)^0 = 157609.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (Print != null ? Print.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Smtp != null ? Smtp.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (SaveFile != null ? SaveFile.GetHashCode() : 0);
                return hashCode;
            }
        }

		/// <summary>
		/// Creates all three sub-objects, so no part is null after construction.
		/// </summary>
		public PreferencesDefaultsReceiveOptionsSettings()
		{
			Print = new PreferencesDefaultsReceiveOptionsPrintSettings();
			Smtp = new PreferencesDefaultsReceiveOptionsSmtpSettings();
			SaveFile = new PreferencesDefaultsReceiveOptionsSaveFileSettings();
		}

		public PreferencesDefaultsReceiveOptionsPrintSettings Print { get; private set; }
		public PreferencesDefaultsReceiveOptionsSmtpSettings Smtp { get; private set; }
		public PreferencesDefaultsReceiveOptionsSaveFileSettings SaveFile { get; private set; }
	}

	/// <summary>
	/// Single IsAllowed flag, compared and hashed exactly like the notification leaves.
	/// </summary>
	public class PreferencesDefaultsReceiveOptionsPrintSettings : IAllowableSetting
	{
		private bool Equals(PreferencesDefaultsReceiveOptionsPrintSettings other)
		{
			return IsAllowed.Equals(other.IsAllowed);
		}

        public override bool Equals(System.Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesDefaultsReceiveOptionsPrintSettings)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = IsAllowed.GetHashCode();
                return hashCode;
            }
        }

        public bool IsAllowed { get; set; }
	}

	/// <summary>
	/// A separate type from the receive print leaf, so the two never compare equal.
	/// </summary>
	public class PreferencesDefaultsReceiveOptionsSmtpSettings : IAllowableSetting
	{
        private bool Equals(PreferencesDefaultsReceiveOptionsSmtpSettings other)
        {
            return IsAllowed.Equals(other.IsAllowed);
        }

        public override bool Equals(System.Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesDefaultsReceiveOptionsSmtpSettings)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = IsAllowed.GetHashCode();
                return hashCode;
            }
        }

        public bool IsAllowed { get; set; }
	}

	/// <summary>
	/// Adds SaveFolder to the flag, so equality needs both the same flag and the same folder
	/// string.
	/// </summary>
	public class PreferencesDefaultsReceiveOptionsSaveFileSettings : IAllowableSetting
	{
		private bool Equals(PreferencesDefaultsReceiveOptionsSaveFileSettings other)
		{
			// string.Equals is ordinal and case-sensitive: "Inbox" and "inbox" give unequal
			// instances, while two null folders match.
			return IsAllowed.Equals(other.IsAllowed) && string.Equals(SaveFolder, other.SaveFolder);
		}

        public override bool Equals(System.Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesDefaultsReceiveOptionsSaveFileSettings)obj);
        }

        /// <summary>
        /// Example: IsAllowed true with a null SaveFolder hashes to (1*397)^0 = 397; false with
        /// null gives 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = IsAllowed.GetHashCode();
                hashCode = (hashCode * 397) ^ (SaveFolder != null ? SaveFolder.GetHashCode() : 0);
                return hashCode;
            }
        }

        public bool IsAllowed { get; set; }
		public string SaveFolder { get; set; }
	}

	/// <summary>
	/// Two independent flags; no constructor sets them, so both start false.
	/// </summary>
	public class PreferencesDefaultsModifyAuthenticationSettings
	{
		private bool Equals(PreferencesDefaultsModifyAuthenticationSettings other)
		{
		    return AllowChangePassword.Equals(other.AllowChangePassword)
		           && AllowSwitchToLdapAuthentication.Equals(other.AllowSwitchToLdapAuthentication);
		}

        public override bool Equals(System.Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesDefaultsModifyAuthenticationSettings) obj);
        }

        /// <summary>
        /// Weights AllowChangePassword by 397 so the two flags are not interchangeable. True and
        /// false hashes to 397, false and true to 1, and both true to 396.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (AllowChangePassword.GetHashCode()*397) ^ AllowSwitchToLdapAuthentication.GetHashCode();
            }
        }

        public bool AllowChangePassword { get; set; }
        public bool AllowSwitchToLdapAuthentication { get; set; }
	}

	/// <summary>
	/// AvailablePrinters is never created here, so a new instance holds null and hashes to 0. Two
	/// fresh instances compare equal because object.Equals treats two nulls as equal.
	/// </summary>
	public class PreferencesDefaultsPrintersSettings
	{
		private bool Equals(PreferencesDefaultsPrintersSettings other)
		{
			return Equals(AvailablePrinters, other.AvailablePrinters);
		}

        public override bool Equals(System.Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PreferencesDefaultsPrintersSettings) obj);
        }

        public override int GetHashCode()
        {
            return AvailablePrinters != null ? AvailablePrinters.GetHashCode() : 0;
        }

        public List<Printer> AvailablePrinters { get; set; }
	}
}
