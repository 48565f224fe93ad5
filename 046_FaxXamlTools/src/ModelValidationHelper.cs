/*
 * Static checks that turn a string into a WPF ValidationResult, failing with a localized message
 * (a resource key plus an English fallback) when a pattern or validator rejects the value. Null
 * input passes every check.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Fax.Localization;
using Fax.Validation;

namespace Fax.XamlTools
{
	public class ModelValidationHelper
	{
		public static System.Windows.Controls.ValidationResult MustContainDigits(string value)
		{
			// A single digit anywhere is enough, so "ab1" passes; an empty string has no digit and
			// fails.
			if (value != null && !Regex.IsMatch(value, @"\d"))
			{
				return GetFailure(new LocalizedString(typeof(ModelValidationHelper), "MustContainDigits", "The field must contain digits."));
			}
		
			return GetOk();
		}

		public static System.Windows.Controls.ValidationResult MustBeValidPhoneNumber(string value)
		{
			if (value != null && !PhoneNumberValidator.ValidatePhoneNumberCharacters(value))
			{
				return GetFailure(new LocalizedString(typeof(ModelValidationHelper), "MustBeValidPhoneNumber", "The field does not contain valid digits for a phone number."));
			}

			return GetOk();
		}
		
		public static System.Windows.Controls.ValidationResult MustBeValidEmail(string value)
		{
		    // The empty string is caught first so it gets its own "required" message instead of
		    // the invalid-format one; null skips both checks and passes.
		    if (value == "")
		    {
                return GetFailure(new LocalizedString(typeof(ModelValidationHelper), "EmailRequired", "The email address field is required."));
            }

		    if (value != null && !EmailAddressValidator.ValidateEmail(value))
			{
				return GetFailure(new LocalizedString(typeof(ModelValidationHelper), "MustBeValidEmail", "The field does not contain a valid email address."));
			}

			return GetOk();
		}

		public static System.Windows.Controls.ValidationResult MustBeValidIpAddress(string value)
		{
			if (value != null && !IpAddressValidator.ValidateIpAddress(value))
			{
				return GetFailure(new LocalizedString(typeof(ModelValidationHelper), "MustBeValidIpAddress", "The field does not contain a valid IP address."));
			}

			return GetOk();
		}

		private static System.Windows.Controls.ValidationResult GetFailure(LocalizedString message)
		{
			return new System.Windows.Controls.ValidationResult(false, message);
		}

		private static System.Windows.Controls.ValidationResult GetOk()
		{
			// Success returns the framework's shared ValidResult instance rather than building a
			// new one.
			return System.Windows.Controls.ValidationResult.ValidResult;
		}
	}
}
