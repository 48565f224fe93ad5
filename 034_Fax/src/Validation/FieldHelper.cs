/*
 * Validates form field values in a return-based style: each Validate method returns an Exception
 * describing the first rule the value breaks, or null when it passes. Messages wrap a
 * LocalizedString made from FieldHelper's type, a resource key, an English format string and
 * arguments, usually the caller's description. Composite checks such as ValidateUsername call
 * ValidateRequired, ValidateMinLength and ValidateMaxLength in a fixed order and return the first
 * non-null result, then hand character rules to the separate validator classes. Two string helpers
 * trim and collapse whitespace.
 */
using System;
using System.Diagnostics;
using Fax.Localization;

namespace Fax.Validation
{
    public static class FieldHelper
    {
        /// <summary>
        /// Cap used by ValidateStandardLength, so ValidateUsername, ValidateBasicLoginName,
        /// ValidatePassword and ValidateEmailAddress all reject values longer than 50 characters.
        /// </summary>
        public const int StandardMaxLength = 50;
        /// <summary>
        /// Floor used by ValidateStandardLength; no string length is below 0, so the standard
        /// minimum check always passes and only the 50-character cap can fail.
        /// </summary>
        public const int StandardMinLength = 0;
        public const int StandardPathLength = 260;
        /// <summary>
        /// Default maxLength for ValidateFullLoginName.
        /// </summary>
        public const int StandardUsernameLength = 150;
        public const int StandardPasswordLength = 150;

        /// <summary>
        /// Normalises free text by trimming the ends, turning newlines and tabs into spaces, then
        /// collapsing runs of spaces to one, e.g. "  a\t\tb\nc " becomes "a b c".
        /// </summary>
        public static string TrimAndCollapseWhitespace(string value)
        {
            // Null and empty are returned as they are; null is not turned into an empty string.
            if (string.IsNullOrEmpty(value))
                return value;

            // Trimming first leaves only inner tabs and newlines, so the replacements below cannot
            // create leading or trailing spaces. Carriage returns are trimmed at the ends but not
            // replaced inside the text.
            value = value.Trim();
            value = value.Replace('\n', ' ');
            value = value.Replace('\t', ' ');

            // One Replace pass only halves a run, e.g. four spaces become two, so the loop repeats
            // until no double space remains.
            while (value.Contains("  "))
            {
                value = value.Replace("  ", " ");
            }

            return value;
        }

        /// <summary>
        /// Trims both ends; null and empty pass through, and a whitespace-only value becomes empty.
        /// </summary>
        public static string TrimWhitespace(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            value = value.Trim();
            return value;
        }

        /// <summary>
        /// DebuggerStepThrough makes the debugger step over these methods. The required check runs
        /// first, so an empty value reports StringCannotBeEmpty rather than a length error; a
        /// present value must be at most 50 characters.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateUsername(string value, string description)
        {
            Exception exception = ValidateRequired(value, description);
            if (exception != null)
            {
                return exception;
            }
            return ValidateStandardLength(value, description);
        }

        /// <summary>
        /// Same required and 50-character checks as ValidateUsername, followed by the
        /// BasicLoginNameValidator character rules.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateBasicLoginName(string value, string description, bool useReducedCharacterSet)
        {
            Exception exception = ValidateRequired(value, description);
            if (exception != null)
            {
                return exception;
            }
            exception = ValidateStandardLength(value, description);
            if (exception != null)
            {
                return exception;
            }
            // With useReducedCharacterSet false, any characters are accepted once the length
            // checks pass.
            if (useReducedCharacterSet && !BasicLoginNameValidator.ValidateBasicLoginName(value))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "InvalidBasicLoginName", "{0} contains invalid characters.  Invalid characters are: / \\ [ ] :  ; , | + = \" * ? < >",
                                     new object[] { description }));
            }
            return null;
        }

        /// <summary>
        /// Length limits apply only when isRequired is true: then the value must be non-empty and
        /// between minLength and maxLength characters, 1 and 150 by default. The character checks
        /// below run in either case.
        /// </summary>
        public static Exception ValidateFullLoginName(string value, string description, bool isRequired = false, int minLength = 1, int maxLength = StandardUsernameLength)
        {
            Exception exception;
            if (isRequired)
            {
                exception = ValidateRequired(value, description);
                if (exception != null)
                {
                    return exception;
                }

                exception = ValidateMinLength(value, minLength, description);
                if (exception != null)
                {
                    return exception;
                }

                exception = ValidateMaxLength(value, maxLength, description);
                if (exception != null)
                {
                    return exception;
                }
            }
            // BasicLoginNameValidator splits the value; when it finds no domain part the whole
            // value is checked as the user name, otherwise the user part and the domain part are
            // checked separately.
            string domainName = BasicLoginNameValidator.ExtractDomainName(value);
            string user = (domainName == null) ? value : BasicLoginNameValidator.ExtractUserName(value);
            // The user part is checked before the domain, so a value bad in both reports
            // InvalidUsername.
            if (!BasicLoginNameValidator.ValidateBasicLoginName(user))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "InvalidUsername", "{0} contains invalid characters.  Invalid characters are: / \\ [ ] :  ; , | + = \" * ? < >",
                                     new object[] { description }));
            }
            if ((domainName != null) && !BasicLoginNameValidator.ValidateBasicLoginName(domainName))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "InvalidDomainName", "{0} contains invalid characters in the domain name.  Invalid characters are: / \\ [ ] :  ; , | + = \" * ? < >",
                                     new object[] { description }));
            }
            return null;
        }

        /// <summary>
        /// Adapts ComputerNameValidator.Validate, which signals failure by throwing, to this
        /// class's style: the thrown exception itself is returned, and a normal return yields null.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateSystemName(string value, string description)
        {
            Exception exception = null;
            try
            {
                ComputerNameValidator.Validate(value);
            }
            catch (Exception e)
            {
                exception = e;
            }
            return exception;
        }

        /// <summary>
        /// Same adaptation for DnsNameValidator.Validate.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateDnsSystemName(string value, string description)
        {
            Exception exception = null;
            try
            {
                DnsNameValidator.Validate(value);
            }
            catch (Exception e)
            {
                exception = e;
            }
            return exception;
        }

        /// <summary>
        /// Emptiness is checked only when isRequired is true, but the 50-character cap applies
        /// either way, so an optional empty or null password passes.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidatePassword(string value, bool isRequired, string description)
        {
            if (isRequired)
            {
                var exception = ValidateRequired(value, description);
                if (exception != null)
                {
                    return exception;
                }
            }
            return ValidateStandardLength(value, description);
        }

        /// <summary>
        /// Compares ordinally, so case matters: "Secret" and "secret" mismatch. String.Compare
        /// treats two nulls as equal, while null and "" differ.
        /// </summary>
        public static Exception ValidatePasswordsMatch(string password, string passwordConfirmation)
        {
            bool areEqual = String.Compare(password, passwordConfirmation, StringComparison.Ordinal) == 0;
            if (!areEqual)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "PasswordMismatch", "Passwords must match."));
            }
            return null;
        }

        /// <summary>
        /// Length is checked first; a null, empty or whitespace-only address then skips the format
        /// check and passes, so pair this with ValidateRequired when an address is mandatory.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateEmailAddress(string value, string description)
        {
            var exception = ValidateStandardLength(value, description);
            if (exception != null)
            {
                return exception;
            }
            if (!String.IsNullOrWhiteSpace(value))
            {
                bool isValid = EmailAddressValidator.ValidateEmail(value);
                if (!isValid)
                {
                    return new Exception(new LocalizedString(typeof(FieldHelper), "InvalidEmailAddress", "{0} is not valid.", new object[] { description }));
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the minimum-length error if any, else the maximum-length result; with a minimum
        /// of 0 this is a 50-character cap, and null passes.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateStandardLength(string value, string description)
        {
            var exception = ValidateMinLength(value, StandardMinLength, description);
            if (exception == null)
            {
                exception = ValidateMaxLength(value, StandardMaxLength, description);
            }
            return exception;
        }

        /// <summary>
        /// Null passes; Length counts UTF-16 code units. E.g. 51 characters with maxLength 50
        /// returns StringTooLong with arguments description and 50.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateMaxLength(string value, int maxLength, string description)
        {
            if (value != null && value.Length > maxLength)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "StringTooLong", "{0} cannot be longer than {1} characters.",
                                     new object[] { description, maxLength }));
            }
            return null;
        }

        /// <summary>
        /// Null passes, so this never enforces presence; ValidateRequired does. E.g. "ab" with
        /// minLength 3 returns StringTooShort.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateMinLength(string value, int minLength, string description)
        {
            if (value != null && value.Length < minLength)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "StringTooShort", "{0} cannot be less than {1} characters.",
                                     new object[] { description, minLength }));
            }
            return null;
        }

        /// <summary>
        /// Only null and "" fail; a value made of spaces counts as present.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateRequired(string value, string description)
        {
            if (String.IsNullOrEmpty(value))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "StringCannotBeEmpty", "{0} is required.",
                                    new object[] { description }));
            }
            return null;
        }

        /// <summary>
        /// Runs in order: blank, trimmed length over 24, trimmed length under 3, misplaced plus,
        /// then characters, returning the first failure.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidatePhoneNumber(string value, string description)
        {
            if (String.IsNullOrEmpty(value))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "PhoneNumberBlank", "{0} cannot be blank.",
                                     new object[] { description }));
            }

            // Trimmed lengths 3 through 24 get past these two checks.
            if (value.Trim().Length > 24)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "PhoneNumberTooLong", "{0} must be less than 24 characters.",
                                     new object[] { description }));
            }

            if (value.Trim().Length < 3)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "PhoneNumberTooShort", "{0} must be 3 or more characters.",
                                     new object[] { description }));
            }

            // LastIndexOf is above 0 whenever a plus follows index 0, so "+15551234567" passes but
            // "1+555" and " +1555" fail, because the value is not trimmed here.
            if (value.LastIndexOf('+') > 0)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "InvalidInternationalDirectDial", "+ can only be the first character."));
            }

            // Plus signs are removed because the PhoneNumberValidator pattern has no plus; that
            // pattern also bounds the untrimmed, plus-free text to 3 to 24 characters.
            var number = value.Replace("+", "");
            if (!PhoneNumberValidator.ValidatePhoneNumberCharacters(number))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "InvalidPhoneNumberCharcters", "{0} contains invalid characters.",
                                     new object[] { description }));
            }

            return null;
        }

        /// <summary>
        /// Trimmed length must be exactly 3, then the untrimmed value must be three ASCII digits,
        /// so " 212" passes the length test but reports invalid characters.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateAreaCode(string value, string description)
        {
            if (String.IsNullOrEmpty(value))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "AreaCodeBlank", "Area code cannot be blank."));
            }

            if (value.Trim().Length != 3)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "AreaCodeInvalidLength", "Area code must be exactly 3 digits."));
            }

            if (!PhoneNumberValidator.ValidateAreaCode(value))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "InvalidAreaCodeCharcters", "Area code contains invalid characters."));
            }

            return null;
        }


        /// <summary>
        /// value must not be null, since Contains is called on it.
        /// </summary>
        public static Exception ValidateDigitMask(string value, string description)
        {
            // check to see that the digit mask has at least one 'd' character
            if (!value.Contains("d") && !value.Contains("D"))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "MissingUseDigitCharacter", "The mask does not specify any digits to use."));
            }

            // After the d check, PhoneNumberValidator allows only d, D, x and X: "xxxdddd" passes,
            // "xxxx" fails the check above, and "dd-dd" fails here.
            if (!PhoneNumberValidator.ValidateDigitMask(value))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "InvalidDigitMaskCharacters", "Mask contains invalid characters."));
            }
            return null;
        }

        /// <summary>
        /// The whole rule lives in DialingPrefixValidator; this method only adds the message.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateDialingPrefix(string value, string description)
        {
            if (!DialingPrefixValidator.ValidateDialingPrefix(value))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "InvalidDialingPrefix", "{0} contains invalid dialing string characters.",
                                     new object[] { description }));
            }
            return null;
        }

        /// <summary>
        /// Accepts dotted IPv4 text whose first octet is 1 to 255 and the others 0 to 255; null
        /// makes Regex.Match throw ArgumentNullException instead of returning an error.
        /// </summary>
        public static Exception ValidateIpAddress(string value, string description)
        {
            if (!IpAddressValidator.ValidateIpAddress(value))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "InvalidIPAddress", "{0} is not a valid IP address.",
                                     new object[] { description }));
            }
            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidateCSID(string value, string description)
        {
            if (!CSIDValidator.ValidateCSID(value))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "InvalidCSID", "{0} contains invalid characters.",
                                     new object[] { description }));
            }
            return null;
        }

        /// <summary>
        /// Requires text, parses it, then checks the inclusive range through the long overload.
        /// </summary>
        public static Exception ValidateInteger(string value, long minimum, long maximum, string description)
        {
            Exception exception = ValidateRequired(value, description);
            if (exception != null)
            {
                return exception;
            }
            double doubleValue;
            // NumberStyles.Integer allows surrounding whitespace and a leading sign but no decimal
            // point, exponent or group separator, so "12.5", "1e3" and "1,000" report CantParse.
            // Parsing into double also accepts digits beyond the Int64 range, which the catch
            // below handles.
            if (!Double.TryParse(value, System.Globalization.NumberStyles.Integer, System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat, out doubleValue))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "Integer.CantParse", "{0} is not a valid number.", new object[] { description }));
            }

            try
            {
                // Convert.ToInt64 throws OverflowException past Int64, the widest range a caller
                // can give.
                return ValidateInteger(Convert.ToInt64(doubleValue), minimum, maximum, description);
            }
            catch (OverflowException)
            {
                // An out-of-range positive value is above any long maximum, so it is reported
                // through maximum + 1 as AboveMaximum, a negative one through minimum - 1 as
                // BelowMinimum. E.g. "99999999999999999999" with bounds 1 to 100 gives "cannot be
                // greater than 100".
                if (doubleValue > maximum)
                {
                    return ValidateInteger(maximum + 1, minimum, maximum, description);
                }
                return ValidateInteger(minimum - 1, minimum, maximum, description);
            }
        }

        /// <summary>
        /// Bounds are inclusive, and the minimum is tested first.
        /// </summary>
        public static Exception ValidateInteger(long value, long minimum, long maximum, string description)
        {
            if (value < minimum)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "Integer.BelowMinimum", "{0} cannot be less than {1}.",
                                     new object[] { description, minimum }));
            }
            if (value > maximum)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "Integer.AboveMaximum", "{0} cannot be greater than {1}.",
                                     new object[] { description, maximum }));
            }
            return null;
        }

        /// <summary>
        /// Inclusive range; the message names only the description, not the bounds.
        /// </summary>
        public static Exception ValidatePort(int value, int minimum, int maximum, string description)
        {
            if (value < minimum || value > maximum)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "PortOutOfRange", "{0} is not a valid port number",
                                     new object[] { description }));
            }
            return null;
        }

        /// <summary>
        /// Inclusive range; here the message's {0} is the rejected value, e.g. 300 with 0 to 255
        /// gives "300 is not valid, it must be between 0 and 255".
        /// </summary>
        public static Exception ValidateOctet(int value, int minimum, int maximum, string description)
        {
            if (value < minimum || value > maximum)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "OctetOutOfRange", "{0} is not valid, it must be between {1} and {2}",
                                     new object[] { value, minimum, maximum }));
            }
            return null;
        }

        /// <summary>
        /// A path counts as UNC when it starts with two backslashes, e.g. \\server\share passes and
        /// C:\share fails; value must not be null.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidatePathIsUnc(string value, string description)
        {
            if (!value.StartsWith(@"\\"))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "PathNotUnc", "{0} must be UNC (e.g., \\\\server\\share).  It cannot contain a drive letter specification.",
                                     new object[] { description }));
            }
            return null;
        }

        /// <summary>
        /// Inverse of ValidatePathIsUnc: the same two-backslash prefix test, failing when the
        /// prefix is present.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidatePathIsNotUnc(string value, string description)
        {
            if (value.StartsWith(@"\\"))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "PathIsUnc", "{0} must not be UNC (e.g., \\\\server\\share).",
                                     new object[] { description }));
            }
            return null;
        }

        /// <summary>
        /// Searches anywhere in the text for "&lt;html", ignoring case, so "&lt;HTML lang=en&gt;"
        /// passes and a fragment without that tag fails; value must not be null.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateContainsHtml(string value, string description)
        {
            if (value.IndexOf("<html", StringComparison.OrdinalIgnoreCase) < 0)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "ContentMustBeValidHtml", "Not a valid HTML cover sheet file.  Please check your file and try again.",
                                     new object[] { description }));
            }
            return null;
        }

        /// <summary>
        /// Inclusive bounds, minimum tested first; the message formats the bound with TimeSpan's
        /// own ToString.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateTimeSpan(TimeSpan value, TimeSpan minimum, TimeSpan maximum, string description)
        {
            if (value < minimum)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "Timespan.BelowMinimum", "{0} cannot be less than {1}.",
                                     new object[] { description, minimum }));
            }
            if (value > maximum)
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "Timespan.AboveMaximum", "{0} cannot be greater than {1}.",
                                     new object[] { description, maximum }));
            }
            return null;
        }

        /// <summary>
        /// The value is parsed first with DateTime.TryParse under the current culture, so a bad
        /// value is reported before the format is ever tried.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateDateTimeString(string value, string timeFormat, string description)
        {
            DateTime dateTime;
            if (!DateTime.TryParse(value, out dateTime))
            {
                return new Exception(new LocalizedString(typeof(FieldHelper), "TimeStringNotValid", "{0} is not a valid time.",
                                     new object[] { description }));
            }
            Exception exception = null;
            try
            {
                // Formatting the parsed date tests timeFormat; a format that makes ToString throw
                // becomes TimeFormatNotValid naming the format.
                dateTime.ToString(timeFormat, System.Globalization.DateTimeFormatInfo.CurrentInfo);
            }
            catch (Exception)
            {
                exception = new Exception(new LocalizedString(typeof(FieldHelper), "TimeFormatNotValid", "{0} is not a valid time format.",
                                          new object[] { timeFormat }));
            }
            return exception;
        }
    }
}
