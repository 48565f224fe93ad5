/*
 * Two models back settings pages, one for fax preferences and one for SMTP conversion. Each
 * constructor first reads its registry values into a ConfigurationOptions holder, using an empty
 * string when a value is missing. It then wraps each value in a StandardTextProperty built from
 * the public property, a getter and setter over the holder, and a localized label. Checkbox
 * properties map true and false to the strings "1" and "0". Write copies the holder's current
 * values back under the same keys.
 */
using System.Windows;
using Fax.Localization;

namespace OutlookAddInControls.Models
{
	public class UserFaxingPreferencesModel : Fax.XamlTools.ModelBase
	{

		/// <summary>
		/// Holds the raw registry strings; the text properties read and change these fields, and
		/// Write saves them.
		/// </summary>
		protected class ConfigurationOptions
		{
			public string ConfiguredOutlookFaxAddr { get; set; }
			public string ConfiguredRemoveBusinessFax { get; set; }
			public string ConfiguredAllowAreaCodeParen { get; set; }
		}

		private readonly Fax.XamlTools.StandardTextProperty RFOutlookFaxAddrProperty;
		private readonly Fax.XamlTools.StandardTextProperty RFRemoveBusinessFaxProperty;
		private readonly Fax.XamlTools.StandardTextProperty RFAllowAreaCodeParenProperty;

		/// <summary>
		/// Must exist before the properties are built, since their getter and setter lambdas use
		/// its fields.
		/// </summary>
		private ConfigurationOptions UserOptions;

		public UserFaxingPreferencesModel()
		{
			UserOptions = new ConfigurationOptions();
			base.Title = new LocalizedString(GetType(), "FaxPrefsTitle", "User Faxing Preferences");

			// A missing key becomes an empty string, which the checkbox getters treat as
			// unchecked.
			UserOptions.ConfiguredOutlookFaxAddr = Outlook2010Tools.OutlookRegistryInfo.ReadRegistryKey("MorphFax") ?? string.Empty;
			UserOptions.ConfiguredRemoveBusinessFax = Outlook2010Tools.OutlookRegistryInfo.ReadRegistryKey("CutBusiFax") ?? string.Empty;
			UserOptions.ConfiguredAllowAreaCodeParen = Outlook2010Tools.OutlookRegistryInfo.ReadRegistryKey("FixupParens") ?? string.Empty;

			RFOutlookFaxAddrProperty = new Fax.XamlTools.StandardTextProperty(this,
				() => OutlookFaxAddr,
				() => UserOptions.ConfiguredOutlookFaxAddr,
				value => UserOptions.ConfiguredOutlookFaxAddr = value,
				new LocalizedString(GetType(), "MorphFax", "Use Outlook fax addresses as WelleTec addresses"));

			RFRemoveBusinessFaxProperty = new Fax.XamlTools.StandardTextProperty(this,
				() => RemoveBusinessFax,
				() => UserOptions.ConfiguredRemoveBusinessFax,
				value => UserOptions.ConfiguredRemoveBusinessFax = value,
				new LocalizedString(GetType(), "CutBusiFax", "Remove '(Business Fax)' from cover sheet display name"));

			RFAllowAreaCodeParenProperty = new Fax.XamlTools.StandardTextProperty(this,
				() => AllowAreaCodeParen,
				() => UserOptions.ConfiguredAllowAreaCodeParen,
				value => UserOptions.ConfiguredAllowAreaCodeParen = value,
				new LocalizedString(GetType(), "FixupParens", "Allow area codes in parentheses"));

			// Links MayChangeRemoveBusinessFax to IsUseOutlookFaxAddrChecked, whose value it
			// returns unchanged.
			RegisterPropertyDependency(() => MayChangeRemoveBusinessFax, () => IsUseOutlookFaxAddrChecked);
		}

		public bool MayChangeRemoveBusinessFax
		{
			get { return IsUseOutlookFaxAddrChecked; }
		}

		public string OutlookFaxAddr
		{
			get { return RFOutlookFaxAddrProperty.Value; }
			set { RFOutlookFaxAddrProperty.Value = value; }
		}

		public bool IsUseOutlookFaxAddrChecked
		{
			get
			{
				// The comparison is exact, so "0", "", " 1" or "true" all read as unchecked.
				if (OutlookFaxAddr == "1")
					return true;

				return false;
			}
			set
			{
				// Whatever text was stored before, the setter stores only "1" or "0".
				if (value)
					OutlookFaxAddr = "1";
				else
					OutlookFaxAddr = "0";

				// This is the only fax checkbox setter that raises its own change notification;
				// the other two rely on the string property alone.
				DoPropertyChanged("IsUseOutlookFaxAddrChecked");
			}
		}

		public string RemoveBusinessFax
		{
			get { return RFRemoveBusinessFaxProperty.Value; }
			set { RFRemoveBusinessFaxProperty.Value = value; }
		}

		public bool IsRemoveBusinessFaxChecked
		{
			get
			{
				if (RemoveBusinessFax == "1")
					return true;

				return false;
			}
			set
			{
				if (value)
					RemoveBusinessFax = "1";
				else
					RemoveBusinessFax = "0";
			}
		}

		public string AllowAreaCodeParen
		{
			get { return RFAllowAreaCodeParenProperty.Value; }
			set { RFAllowAreaCodeParenProperty.Value = value; }
		}

		public bool IsAllowAreaCodeParenChecked
		{
			get
			{
				if (AllowAreaCodeParen == "1")
					return true;

				return false;
			}
			set
			{
				if (value)
					AllowAreaCodeParen = "1";
				else
					AllowAreaCodeParen = "0";
			}
		}

		/// <summary>
		/// Saves all three values whether or not they were edited, so a key that was missing at
		/// load is written back as an empty string.
		/// </summary>
		public void Write()
		{
			Outlook2010Tools.OutlookRegistryInfo.WriteRegistryKey("MorphFax", UserOptions.ConfiguredOutlookFaxAddr);
			Outlook2010Tools.OutlookRegistryInfo.WriteRegistryKey("CutBusiFax", UserOptions.ConfiguredRemoveBusinessFax);
			Outlook2010Tools.OutlookRegistryInfo.WriteRegistryKey("FixupParens", UserOptions.ConfiguredAllowAreaCodeParen);
		}
	}

	public class UserSmtpEnablerModel : Fax.XamlTools.ModelBase
	{
		/// <summary>
		/// Same role as the fax holder: the SMTP property lambdas and Write share these two
		/// strings.
		/// </summary>
		protected class ConfigurationOptions
		{
			public string ConfiguredEnableSmtp { get; set; }
			public string ConfiguredSmtpMailBox { get; set; }
		}

		private readonly Fax.XamlTools.StandardTextProperty RFEnableSmtpProperty;
		private readonly Fax.XamlTools.StandardTextProperty RFSmtpMailBoxProperty;

		private ConfigurationOptions UserOptions;

		public UserSmtpEnablerModel()
		{
			UserOptions = new ConfigurationOptions();
			base.Title = new LocalizedString(GetType(), "SmtpTitle", "SMTP Conversion");

			UserOptions.ConfiguredEnableSmtp = Outlook2010Tools.OutlookRegistryInfo.ReadRegistryKey("SMTPEnable") ?? string.Empty;
			UserOptions.ConfiguredSmtpMailBox = Outlook2010Tools.OutlookRegistryInfo.ReadRegistryKey("SMTPMailbox") ?? string.Empty;

			RFEnableSmtpProperty = new Fax.XamlTools.StandardTextProperty(this,
				() => EnableSmtp,
				() => UserOptions.ConfiguredEnableSmtp,
				value => UserOptions.ConfiguredEnableSmtp = value,
				new LocalizedString(GetType(), "SMTPEnable", "Use an SMTP gateway and IETF addressing format"));

			RFSmtpMailBoxProperty = new Fax.XamlTools.StandardTextProperty(this,
				() => SmtpMailBox,
				() => UserOptions.ConfiguredSmtpMailBox,
				value => UserOptions.ConfiguredSmtpMailBox = value,
				new LocalizedString(GetType(), "SMTPMailbox", "The mailbox used by the WelleTec Server's SMTP Gateway"));

			// Only an exact "1" makes the mailbox required at load, matching the checkbox, so an
			// empty or missing registry value starts with the mailbox optional.
			if (EnableSmtp != "1")
				RFSmtpMailBoxProperty.IsRequired = false;
			else
				RFSmtpMailBoxProperty.IsRequired = true;

			// RFSmtpMailBoxRequiredWeight is derived from IsRequired, so it is registered against
			// that flag.
			RegisterPropertyDependency(() => RFSmtpMailBoxRequiredWeight, () => RFSmtpMailBoxProperty.IsRequired);
			// MayEnableSmtp simply mirrors IsEnableSmtpChecked.
			RegisterPropertyDependency(() => MayEnableSmtp, () => IsEnableSmtpChecked);
		}

		public bool MayEnableSmtp
		{
			get { return IsEnableSmtpChecked; }
		}

		public string EnableSmtp
		{
			get { return RFEnableSmtpProperty.Value; }
			set { RFEnableSmtpProperty.Value = value; }
		}

		public bool IsEnableSmtpChecked
		{
			get
			{
				if (EnableSmtp == "1")
					return true;

				return false;
			}
			set
			{
				// Checking the box makes the mailbox required with a minimum length of 3.
				// Unchecking the box clears both rules, so an empty mailbox is then accepted.
				if (value)
				{
					EnableSmtp = "1";
					RFSmtpMailBoxProperty.MinimumLength = 3;
					RFSmtpMailBoxProperty.IsRequired = true;
				}
				else
				{
					EnableSmtp = "0";
					RFSmtpMailBoxProperty.MinimumLength = 0;
					RFSmtpMailBoxProperty.IsRequired = false;
				}

				// Both notifications are raised by hand. The font weight depends on IsRequired,
				// which this setter changes directly rather than through a property.
				DoPropertyChanged("IsEnableSmtpChecked");
				DoPropertyChanged("RFSmtpMailBoxRequiredWeight");
			}
		}

		public string SmtpMailBox
		{
			get { return RFSmtpMailBoxProperty.Value; }
			set { RFSmtpMailBoxProperty.Value = value; }
		}

		/// <summary>
		/// Shows whether the mailbox is required. For example, a stored "1" marks it required at
		/// load, giving Bold; "0" or empty gives Normal.
		/// </summary>
		public FontWeight RFSmtpMailBoxRequiredWeight
		{
			get
			{
				if (RFSmtpMailBoxProperty.IsRequired == false)
					return FontWeights.Normal;

				return FontWeights.Bold;
			}
		}

		/// <summary>
		/// Writes the enable flag and the mailbox as they stand, including a mailbox left over
		/// while SMTP is disabled.
		/// </summary>
		public void Write()
		{
			Outlook2010Tools.OutlookRegistryInfo.WriteRegistryKey("SMTPEnable", UserOptions.ConfiguredEnableSmtp);
			Outlook2010Tools.OutlookRegistryInfo.WriteRegistryKey("SMTPMailbox", UserOptions.ConfiguredSmtpMailBox);
		}
	}
}
