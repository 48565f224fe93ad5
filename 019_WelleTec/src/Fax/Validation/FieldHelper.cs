/*
 * Field validators here check a value and return an Exception carrying a localized message, or
 * null when the value passes, instead of throwing. Composite checks such as username, login,
 * password and email chain the primitive required and length checks and return the first failure,
 * so check order decides which message a user sees. Regex-based helpers for IP addresses and phone
 * numbers supply the character rules. A content-type table maps file extensions to MIME types in
 * both directions, and the application info types load core and runtime details lazily from
 * providers and render them as plain text or HTML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Fax.Validation
{
    /// <summary>
    /// Common field validation and normalization utilities.
    /// </summary>
    public static class FieldHelper
    {
        /// <summary>
        /// Upper bound used by ValidateStandardLength, and so by the username, basic login,
        /// password and email checks; StandardMinLength is the matching lower bound.
        /// </summary>
        public const int StandardMaxLength = 50;
        public const int StandardMinLength = 0;
        public const int StandardPathLength = 260;
        public const int StandardUsernameLength = 150;
        /// <summary>
        /// Defined as the username limit, so changing StandardUsernameLength changes both; the
        /// username limit is also the default maxLength of ValidateFullLoginName.
        /// </summary>
        public const int StandardPasswordLength = StandardUsernameLength;

        /// <summary>
        /// Null and empty input are returned unchanged. For " a\t\tb \n c " the ends are trimmed,
        /// the newline and tabs become spaces giving "a  b   c", and the loop then reduces each run
        /// of spaces to one, giving "a b c".
        /// </summary>
        public static string TrimAndCollapseWhitespace(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            value = value.Trim();
            value = value.Replace('\n', ' ');
            value = value.Replace('\t', ' ');
            // A single Replace pass works on non-overlapping pairs, so four spaces become two;
            // repeating until no double space remains reduces any run to one space.
            while (value.Contains("  "))
                value = value.Replace("  ", " ");
            return value;
        }

        /// <summary>
        /// Only leading and trailing whitespace is removed; inner spacing is kept, and null or
        /// empty input comes back as it was.
        /// </summary>
        public static string TrimWhitespace(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            value = value.Trim();
            return value;
        }

        /// <summary>
        /// The required check runs first, so null or "" reports "is required" instead of a length
        /// message; otherwise the result is the standard length check against 50 characters.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateUsername(string value, string description)
        {
            var exception = ValidateRequired(value, description);
            if (exception != null)
                return exception;

            return ValidateStandardLength(value, description);
        }

        /// <summary>
        /// Returns null if the login can be represented as an HTTP header or passed as a URL
        /// parameter without needing to be base64 encoded. If this reduced character set is
        /// not needed, use just the call to ValidateFullLoginName to increase the character
        /// set that may be used to represent a login.
        /// </summary>
        /// <param name="value">Login (basic or full) to validate.</param>
        /// <param name="description">Description to use in validation errors.</param>
        /// <param name="useReducedCharacterSet">Whether to use the reduced character set</param>
        /// <returns>null if login is valid</returns>
        [DebuggerStepThrough]
        public static Exception ValidateBasicLoginName(string value, string description, bool useReducedCharacterSet)
        {
            var exception = ValidateRequired(value, description);
            if (exception != null)
                return exception;

            exception = ValidateStandardLength(value, description);
            if (exception != null)
                return exception;

            // The character check runs only after the required and length checks pass, and only
            // when the reduced set is requested; without it, any characters up to 50 are accepted.
            if (useReducedCharacterSet && !BasicLoginNameValidator.ValidateBasicLoginName(value))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "InvalidBasicLoginName", "{0} contains invalid characters.  Invalid characters are: / \\ [ ] :  ; , | + = \" * ? < >", description));
            }

            return null;
        }

        /// <summary>
        /// Returns null if value is a valid [domain\]username.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="description"></param>
        /// <param name="isRequired"></param>
        /// <param name="minLength"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static Exception ValidateFullLoginName(string value, string description, bool isRequired = false, int minLength = 1, int maxLength = StandardUsernameLength)
        {
            // Length limits apply only when isRequired is true; when it is false, a value of any
            // length goes straight to the character checks below.
            if (isRequired)
            {
                var exception = ValidateRequired(value, description);
                if (exception != null)
                    return exception;

                exception = ValidateMinLength(value, minLength, description);
                if (exception != null)
                    return exception;

                exception = ValidateMaxLength(value, maxLength, description);
                if (exception != null)
                    return exception;
            }

            // When no domain part is found, the whole value is checked as the user name. When one
            // is found, the user name is checked before the domain, so a value that is bad in both
            // parts reports the user name message.
            string domain = BasicLoginNameValidator.ExtractDomainName(value);
            string userName = domain == null ? value : BasicLoginNameValidator.ExtractUserName(value);
            if (!BasicLoginNameValidator.ValidateBasicLoginName(userName))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "InvalidUsername", "{0} contains invalid characters.  Invalid characters are: / \\ [ ] :  ; , | + = \" * ? < >", description));
            }

            if (domain != null && !BasicLoginNameValidator.ValidateBasicLoginName(domain))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "InvalidDomainName", "{0} contains invalid characters in the domain name.  Invalid characters are: / \\ [ ] :  ; , | + = \" * ? < >", description));
            }

            return null;
        }

        /// <summary>
        /// Any exception thrown by ComputerNameValidator is caught and returned, so the caller
        /// receives that validator's own message instead of a localized one built here; a value
        /// that validates gives null.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateSystemName(string value, string description)
        {
            Exception exception = null;
            try
            {
                ComputerNameValidator.Validate(value);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            return exception;
        }

        /// <summary>
        /// Uses the same catch-and-return pattern as ValidateSystemName, with DnsNameValidator
        /// doing the check.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidateDnsSystemName(string value, string description)
        {
            Exception exception = null;
            try
            {
                DnsNameValidator.Validate(value);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            return exception;
        }

        /// <summary>
        /// When the password is not required, null and "" pass: the length checks skip null, and
        /// length 0 lies within 0 to 50. When it is required, an empty value fails before any
        /// length check.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidatePassword(string value, bool isRequired, string description)
        {
            if (isRequired)
            {
                var exception = ValidateRequired(value, description);
                if (exception != null)
                    return exception;
            }

            return ValidateStandardLength(value, description);
        }

        public static Exception ValidatePasswordsMatch(string password, string passwordConfirmation)
        {
            // Ordinal comparison matches exact characters, so "Secret" and "secret" differ. Two
            // nulls compare equal and count as a match, while null against any string does not.
            bool match = string.Compare(password, passwordConfirmation, StringComparison.Ordinal) == 0;
            if (!match)
                return new Exception((string)
                    new Localization.LocalizedString(typeof(FieldHelper), "PasswordMismatch", "Passwords must match."));
            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidateEmailAddress(string value, string description)
        {
            // The length check runs first. Blank values (null, empty, or whitespace up to 50
            // characters) skip the format check and pass, so a required email also needs
            // ValidateRequired.
            var exception = ValidateStandardLength(value, description);
            if (exception != null)
                return exception;

            if (!string.IsNullOrWhiteSpace(value) && !EmailAddressValidator.ValidateEmail(value))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "InvalidEmailAddress", "{0} is not valid.", description));
            }

            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidateStandardLength(string value, string description)
        {
            // With a minimum of 0 the first check cannot fail, since no length is negative, so the
            // result comes from the maximum check: 50 characters pass and 51 fail.
            return ValidateMinLength(value, StandardMinLength, description) ??
                ValidateMaxLength(value, StandardMaxLength, description);
        }

        [DebuggerStepThrough]
        public static Exception ValidateMaxLength(string value, int maxLength, string description)
        {
            // The bound is inclusive: a length equal to maxLength passes. Null passes here;
            // rejecting null is left to ValidateRequired.
            if (value != null && value.Length > maxLength)
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "StringTooLong", "{0} cannot be longer than {1} characters.", description, maxLength));
            }

            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidateMinLength(string value, int minLength, string description)
        {
            // Null passes even when minLength is above 0, which is why the composite validators
            // call ValidateRequired before this.
            if (value != null && value.Length < minLength)
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "StringTooShort", "{0} cannot be less than {1} characters.", description, minLength));
            }

            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidateRequired(string value, string description)
        {
            // Only null and "" fail; "   " has length 3 and passes, unlike the IsNullOrWhiteSpace
            // test used for email.
            if (string.IsNullOrEmpty(value))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "StringCannotBeEmpty", "{0} is required.", description));
            }

            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidatePhoneNumber(string value, string description)
        {
            // Checks run in a fixed order (blank, too long, too short, misplaced plus, bad
            // characters), and the first failure is returned.
            if (string.IsNullOrEmpty(value))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "PhoneNumberBlank", "{0} cannot be blank.", description));
            }

            // Both length checks use the trimmed value and accept 3 to 24 characters inclusive, so
            // surrounding spaces do not count toward the limit.
            if (value.Trim().Length > 24)
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "PhoneNumberTooLong", "{0} must be less than 24 characters.", description));
            }

            if (value.Trim().Length < 3)
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "PhoneNumberTooShort", "{0} must be 3 or more characters.", description));
            }

            // LastIndexOf returns -1 when there is no plus and 0 when the only plus comes first,
            // and both pass; "1+555" gives 1 and fails.
            if (value.LastIndexOf('+') > 0)
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "InvalidInternationalDirectDial", "+ can only be the first character."));
            }

            // The plus is removed because the character pattern has no '+'. The pattern then sees
            // the untrimmed value, so its 3 to 24 count includes surrounding spaces: "+1 555 0100"
            // is tested as "1 555 0100".
            var check = value.Replace("+", "");
            if (!PhoneNumberValidator.ValidatePhoneNumberCharacters(check))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "InvalidPhoneNumberCharcters", "{0} contains invalid characters.", description));
            }

            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidateAreaCode(string value, string description)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "AreaCodeBlank", "Area code cannot be blank."));
            }

            // The length test uses the trimmed value, but the digit pattern below sees the
            // original. "123 " therefore passes this test and then fails with the invalid
            // characters message.
            if (value.Trim().Length != 3)
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "AreaCodeInvalidLength", "Area code must be exactly 3 digits."));
            }

            if (!PhoneNumberValidator.ValidateAreaCode(value))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "InvalidAreaCodeCharcters", "Area code contains invalid characters."));
            }

            return null;
        }

        /// <summary>
        /// The value must not be null, because Contains is called on it. A mask of only 'x'
        /// characters such as "xxxx" gets the missing-digit message; one with any letter outside d,
        /// D, x or X, such as "xxdq", gets the invalid characters message.
        /// </summary>
        public static Exception ValidateDigitMask(string value, string description)
        {
            if (!value.Contains("d") && !value.Contains("D"))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "MissingUseDigitCharacter", "The mask does not specify any digits to use."));
            }

            if (!PhoneNumberValidator.ValidateDigitMask(value))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "InvalidDigitMaskCharacters", "Mask contains invalid characters."));
            }

            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidateDialingPrefix(string value, string description)
        {
            // Wraps the boolean DialingPrefixValidator result in a localized error; the IP and
            // CSID checks below follow the same pattern with their own validators.
            if (!DialingPrefixValidator.ValidateDialingPrefix(value))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "InvalidDialingPrefix", "{0} contains invalid dialing string characters.", description));
            }

            return null;
        }

        public static Exception ValidateIpAddress(string value, string description)
        {
            if (!IpAddressValidator.ValidateIpAddress(value))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "InvalidIPAddress", "{0} is not a valid IP address.", description));
            }

            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidateCSID(string value, string description)
        {
            if (!CSIDValidator.ValidateCSID(value))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "InvalidCSID", "{0} contains invalid characters.", description));
            }

            return null;
        }

        public static Exception ValidateInteger(string value, long minimum, long maximum, string description)
        {
            var error = FieldHelper.ValidateRequired(value, description);
            if (error != null) return error;

            double d;
            // NumberStyles.Integer accepts surrounding whitespace and a leading sign but no
            // decimal point or group separators, so "12.5" and "1,000" fail to parse. Parsing into
            // a double lets digit strings beyond the Int64 range parse, which the overflow handler
            // below then maps to a range error; sign symbols come from the current thread's
            // culture.
            if (!double.TryParse(
                    value,
                    System.Globalization.NumberStyles.Integer,
                    Thread.CurrentThread.CurrentCulture.NumberFormat,
                    out d))
            {
                return new Exception((string)
                    new Localization.LocalizedString(typeof(FieldHelper), "Integer.CantParse",
                        "{0} is not a valid number.", description));
            }

            try
            {
                // Convert.ToInt64 throws OverflowException outside the Int64 range, the widest
                // range a caller can give. The catch turns that into a range error.
                return FieldHelper.ValidateInteger(Convert.ToInt64(d), minimum, maximum, description);
            }
            catch (OverflowException)
            {
                // Only the sign of d matters here: a value past Int64 is either above the maximum
                // or below the minimum. The message then shows the configured bound, not the typed
                // number.
                if (d > maximum) return FieldHelper.ValidateInteger(maximum + 1, minimum, maximum, description);
                return FieldHelper.ValidateInteger(minimum - 1, minimum, maximum, description);
            }
        }

        public static Exception ValidateInteger(long value, long minimum, long maximum, string description)
        {
            // Both bounds are inclusive, and the minimum is tested first; for example, 0 with a
            // range of 1 to 10 gives the "less than 1" message.
            if (value < minimum)
                return new Exception((string)
                    new Localization.LocalizedString(typeof(FieldHelper), "Integer.BelowMinimum",
                    "{0} cannot be less than {1}.", description, minimum));
            if (value > maximum)
                return new Exception((string)
                    new Localization.LocalizedString(typeof(FieldHelper), "Integer.AboveMaximum",
                    "{0} cannot be greater than {1}.", description, maximum));
            return null;
        }

        public static Exception ValidatePort(int value, int minimum, int maximum, string description)
        {
            // The range is inclusive on both ends, and the message states only that the port is
            // invalid, not the allowed bounds.
            if (value < minimum || value > maximum)
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "PortOutOfRange", "{0} is not a valid port number", description));
            }

            return null;
        }

        public static Exception ValidateOctet(int value, int minimum, int maximum, string description)
        {
            // The range is inclusive; the message fills its three placeholders with the value, the
            // minimum and the maximum in that order.
            if (value < minimum || value > maximum)
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "OctetOutOfRange", "{0} is not valid, it must be between {1} and {2}", value, minimum, maximum));
            }

            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidatePathIsUnc(string value, string description)
        {
            // Only the first two characters are examined: "\\server\share" passes and "C:\dir"
            // fails. ValidatePathIsNotUnc below applies the exact opposite test, so a path passes
            // exactly one of the two.
            if (!value.StartsWith(@"\\"))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "PathNotUnc", @"{0} must be UNC (e.g., \\server\share).  It cannot contain a drive letter specification.", description));
            }
            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidatePathIsNotUnc(string value, string description)
        {
            if (value.StartsWith(@"\\"))
            {
                return new Exception((string)new Localization.LocalizedString(typeof(FieldHelper),
                    "PathIsUnc", @"{0} must not be UNC (e.g., \\server\share).", description));
            }
            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidateContainsHtml(string value, string description)
        {
            // The search for "<html" is case-insensitive and may match anywhere in the content, so
            // "<HTML lang=...>" after a doctype line passes; content without that tag fails.
            if (value.IndexOf("<html", StringComparison.OrdinalIgnoreCase) < 0)
            {
                return new Exception((string)new Localization.LocalizedString(
                    typeof(FieldHelper), "ContentMustBeValidHtml",
                    "Not a valid HTML cover sheet file.  Please check your file and try again.", description));
            }
            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidateTimeSpan(TimeSpan value, TimeSpan minimum, TimeSpan maximum, string description)
        {
            // Both bounds are inclusive, and the minimum is tested first, as in the long-integer
            // range check.
            if (value < minimum)
                return new Exception((string)
                    new Localization.LocalizedString(typeof(FieldHelper), "Timespan.BelowMinimum",
                    "{0} cannot be less than {1}.", description, minimum));
            if (value > maximum)
                return new Exception((string)
                    new Localization.LocalizedString(typeof(FieldHelper), "Timespan.AboveMaximum",
                    "{0} cannot be greater than {1}.", description, maximum));
            return null;
        }

        [DebuggerStepThrough]
        public static Exception ValidateDateTimeString(string value, string timeFormat, string description)
        {
            DateTime dt;
            // DateTime.TryParse(string) uses the current culture. The parsed value serves only as
            // a sample to format, and that string is thrown away; the call exists to see whether
            // timeFormat throws a FormatException.
            if (!DateTime.TryParse(value, out dt))
                return new Exception((string)
                    new Localization.LocalizedString(typeof(FieldHelper), "TimeStringNotValid",
                    "{0} is not a valid time.", description));

            Exception error = null;
            try
            {
                dt.ToString(timeFormat, System.Globalization.DateTimeFormatInfo.CurrentInfo);
            }
            catch (Exception)
            {
                // This message names the format string, while the parse failure above names the
                // field description.
                error = new Exception((string)
                new Localization.LocalizedString(typeof(FieldHelper), "TimeFormatNotValid",
                "{0} is not a valid time format.", timeFormat));
            }
            return error;
        }
    }
    public static class IpAddressValidator
    {
        public static bool ValidateIpAddress(string ipAddress)
        {
            // A new Regex is built on every call, and the ^ and $ anchors require the whole string
            // to match.
            Regex ip = new Regex(@"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$");
            return ip.Match(ipAddress).Success;
        }
    }
    public static class PhoneNumberValidator
    {
        /// <summary>
        /// Allows 3 to 24 characters drawn from digits, p or P, dot, whitespace, hyphen,
        /// parentheses and '#'; '+' is absent, which is why the phone check strips it first.
        /// </summary>
        const string ValidPhoneNumberCharacters = @"^([0-9pP\.\s\-\(\)\#]{3,24})$";
        /// <summary>
        /// A negated class: it matches any character outside the dialable set (digits, A to D in
        /// either case, p, P, '#', ',', '!', W, w, T, t, '@', '$', '?', ';').
        /// </summary>
        const string NonDialablePhoneNumberCharacters = @"[^0-9A-Da-dpP#,!WwPpTt@$?;]";

        public static bool ValidatePhoneNumberCharacters(string phoneNumber)
        {
            Regex rx = new Regex(ValidPhoneNumberCharacters);
            return rx.Match(phoneNumber).Success;
        }

        public static bool ValidateAreaCode(string areaCode)
        {
            Regex rx = new Regex(@"^[0-9]{3}$");
            return rx.Match(areaCode).Success;
        }

        /// <summary>
        /// Uses the same pattern as the phone number check, so fax and phone numbers accept exactly
        /// the same text.
        /// </summary>
        public static bool ValidateFaxNumber(string faxNumber)
        {
            Regex rx = new Regex(ValidPhoneNumberCharacters);
            return rx.Match(faxNumber).Success;
        }

        public static bool ValidateDigitMask(string digitMask)
        {
            // Only d, D, x and X are allowed, with at least one character. For example, "xxxdddd"
            // matches, and the empty string does not.
            Regex rx = new Regex(@"^[dDxX]+$");
            return rx.Match(digitMask).Success;
        }

        /// <summary>
        /// Keeps each character for which Char.IsDigit is true and drops the rest, so "(555)
        /// 010-0199" becomes "5550100199"; the input must not be null.
        /// </summary>
        public static string FilterDidNumber(string number)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char ch in number)
            {
                if (Char.IsDigit(ch))
                    builder.Append(ch);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Removes every character outside the dialable set rather than rejecting the number, so
        /// "+1 (555) 010-0199" becomes "15550100199".
        /// </summary>
        public static string CreateDialableFaxNumber(string faxNumber)
        {
            Regex rx = new Regex(NonDialablePhoneNumberCharacters);
            return rx.Replace(faxNumber, string.Empty);
        }
    }

}
namespace Fax.Web
{
    /// <summary>
    /// Looks up MIME content types from file extensions and the reverse, using two dictionaries
    /// built once from the list below.
    /// </summary>
    public static class ContentTypeHelper
    {
        /// <summary>
        /// List order matters: for a content type shared by several extensions, the earliest entry
        /// becomes the reverse mapping. Extensions are lowercase with a leading dot, and types are
        /// lowercase, so the lowercased lookup keys match them.
        /// </summary>
        private static readonly List<Mapping> Mappings = new List<Mapping>
        {
            new Mapping(".jpg", "image/jpeg"),
            new Mapping(".jpeg", "image/jpeg"),
            new Mapping(".png", "image/png"),
            new Mapping(".tif", "image/tiff"),
            new Mapping(".tiff", "image/tiff"),
            new Mapping(".ini", "text/plain"),
            new Mapping(".txt", "text/plain"),
            new Mapping(".pdf", "application/pdf"),
            new Mapping(".doc", "application/msword"),
            new Mapping(".dot", "application/msword"),
            new Mapping(".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document"),
            new Mapping(".dotx", "application/vnd.openxmlformats-officedocument.wordprocessingml.template"),
            new Mapping(".docm", "application/vnd.ms-word.document.macroenabled.12"),
            new Mapping(".dotm", "application/vnd.ms-word.template.macroenabled.12"),
            new Mapping(".xls", "application/vnd.ms-excel"),
            new Mapping(".xlt", "application/vnd.ms-excel"),
            new Mapping(".xla", "application/vnd.ms-excel"),
            new Mapping(".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"),
            new Mapping(".xltx", "application/vnd.openxmlformats-officedocument.spreadsheetml.template"),
            new Mapping(".xlsm", "application/vnd.ms-excel.sheet.macroenabled.12"),
            new Mapping(".xltm", "application/vnd.ms-excel.template.macroenabled.12"),
            new Mapping(".xlam", "application/vnd.ms-excel.addin.macroenabled.12"),
            new Mapping(".xlsb", "application/vnd.ms-excel.sheet.binary.macroenabled.12"),
            new Mapping(".ppt", "application/vnd.ms-powerpoint"),
            new Mapping(".pot", "application/vnd.ms-powerpoint"),
            new Mapping(".pps", "application/vnd.ms-powerpoint"),
            new Mapping(".ppa", "application/vnd.ms-powerpoint"),
            new Mapping(".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation"),
            new Mapping(".potx", "application/vnd.openxmlformats-officedocument.presentationml.template"),
            new Mapping(".ppsx", "application/vnd.openxmlformats-officedocument.presentationml.slideshow"),
            new Mapping(".ppam", "application/vnd.ms-powerpoint.addin.macroenabled.12"),
            new Mapping(".pptm", "application/vnd.ms-powerpoint.presentation.macroenabled.12"),
            new Mapping(".potm", "application/vnd.ms-powerpoint.template.macroenabled.12"),
            new Mapping(".ppsm", "application/vnd.ms-powerpoint.slideshow.macroenabled.12"),
            new Mapping(".xps", "application/vnd.ms-xpsdocument"),
            new Mapping(".pcl", "application/vnd.hp-pcl"),
            new Mapping(".rtf", "application/rtf"),
            new Mapping(".123", "application/vnd.lotus-1-2-3"),
            new Mapping(".ps", "application/postscript"),
            new Mapping(".htm", "text/html"),
            new Mapping(".mht", "message/rfc822"),
        };

        private static readonly Dictionary<string, string> ExtensionToContentType;
        private static readonly Dictionary<string, string> ContentTypeToExtension;

        /// <summary>
        /// Static field initializers run before this static constructor body, so Mappings is
        /// already filled when the loop reads it.
        /// </summary>
        static ContentTypeHelper()
        {
            ExtensionToContentType = new Dictionary<string, string>();
            ContentTypeToExtension = new Dictionary<string, string>();

            foreach (var mapping in Mappings)
            {
                // A repeated extension keeps its first content type instead of making Add throw on
                // a duplicate key.
                if (!ExtensionToContentType.ContainsKey(mapping.Extension))
                    ExtensionToContentType.Add(mapping.Extension, mapping.ContentType);

                // Keep the first extension listed for a content type
                if (!ContentTypeToExtension.ContainsKey(mapping.ContentType))
                    ContentTypeToExtension.Add(mapping.ContentType, mapping.Extension);
            }
        }

        /// <summary>
        /// The extension must include the dot and must not be null. ".JPG" is lowercased to ".jpg"
        /// and returns "image/jpeg", while "jpg" without the dot finds nothing and returns
        /// defaultContentType.
        /// </summary>
        public static string GetContentTypeFromExtension(string extension, string defaultContentType = null)
        {
            extension = extension.ToLowerInvariant();
            string contentType;
            if (ExtensionToContentType.TryGetValue(extension, out contentType))
                return contentType;

            return defaultContentType;
        }

        /// <summary>
        /// The reverse lookup yields the first listed extension, so "APPLICATION/MSWORD" returns
        /// ".doc" and "image/tiff" returns ".tif"; an unknown type returns defaultExtension.
        /// </summary>
        public static string GetExtensionFromContentType(string contentType, string defaultExtension = null)
        {
            contentType = contentType.ToLowerInvariant();
            string extension;
            if (ContentTypeToExtension.TryGetValue(contentType, out extension))
                return extension;

            return defaultExtension;
        }

        /// <summary>
        /// Returns the keys of the reverse dictionary, so each content type appears once even when
        /// several extensions share it.
        /// </summary>
        public static IEnumerable<string> KnownContentTypes
        {
            get { return ContentTypeToExtension.Keys; }
        }

        /// <summary>
        /// Immutable pair used only to seed the two dictionaries in the static constructor.
        /// </summary>
        private struct Mapping
        {
            private readonly string extension;
            private readonly string contentType;

            public Mapping(string extension, string contentType)
            {
                this.extension = extension;
                this.contentType = contentType;
            }

            public string Extension
            {
                get { return extension; }
            }

            public string ContentType
            {
                get { return contentType; }
            }
        }
    }
}
namespace Fax.Applications
{
    /// <summary>
    /// Holds four values that are set only by a constructor; the second constructor copies another
    /// instance's four values into a new one.
    /// </summary>
    public class AppCoreInfo
    {
        public AppCoreInfo(Localization.LocalizedString displayName, string eventSourceName, string programFolderName, string dataFolderName)
        {
            this.DisplayName = displayName;
            this.EventSourceName = eventSourceName;
            this.ProgramFolderName = programFolderName;
            this.DataFolderName = dataFolderName;
        }

        public AppCoreInfo(AppCoreInfo other)
            : this(other.DisplayName, other.EventSourceName, other.ProgramFolderName, other.DataFolderName)
        {
        }

        /// <summary>
        /// The localized name of the application, suitable for display in the UI.
        /// </summary>
        public Localization.LocalizedString DisplayName { get; private set; }

        /// <summary>
        /// The name of the event source in the Application event log.
        /// </summary>
        public string EventSourceName { get; private set; }

        /// <summary>
        /// The program files subfolder for the application.
        /// </summary>
        public string ProgramFolderName { get; private set; }

        /// <summary>
        /// The data files subfolder for the application.
        /// </summary>
        public string DataFolderName { get; private set; }
    }

    /// <summary>
    /// Stores the four values given at construction and hands out an AppCoreInfo built from them.
    /// </summary>
    public class AppCoreInfoProvider : IAppCoreInfoProvider
    {
        readonly Localization.LocalizedString displayName;
        readonly string eventSourceName;
        readonly string programFolderName;
        readonly string dataFolderName;

        public AppCoreInfoProvider(Localization.LocalizedString displayName, string eventSourceName, string programFolderName, string dataFolderName)
        {
            this.displayName = displayName;
            this.eventSourceName = eventSourceName;
            this.programFolderName = programFolderName;
            this.dataFolderName = dataFolderName;
        }

        /// <summary>
        /// commonName serves as the LocalizedString key argument and as the event source, program
        /// folder and data folder names, with invariantDisplayName passed as the string's default
        /// text.
        /// </summary>
        public AppCoreInfoProvider(string commonName, string invariantDisplayName)
            : this(new Localization.LocalizedString(typeof(AppCoreInfoProvider), commonName, invariantDisplayName),
                commonName, commonName, commonName)
        {
        }

        /// <summary>
        /// Returns a new instance on each call. It is virtual so a subclass can return a derived
        /// AppCoreInfo, which AppInfo casts to its TCore type.
        /// </summary>
        public virtual AppCoreInfo Get()
        {
            return new AppCoreInfo(displayName, eventSourceName, programFolderName, dataFolderName);
        }
    }

    /// <summary>
    /// Combines core and runtime info, each fetched once from its provider on first access and
    /// cached in the fields below.
    /// </summary>
    public class AppInfo<TCore, TRuntime> : IFormattable where TCore : AppCoreInfo where TRuntime : AppRuntimeInfo
    {
        TCore core;
        TRuntime runtime;

        /// <summary>
        /// The providers stay unset here, so a derived class must assign CoreInfoProvider and
        /// RuntimeInfoProvider before Core or Runtime is read.
        /// </summary>
        protected AppInfo()
        { }

        public AppInfo(IAppCoreInfoProvider coreInfoProvider, IAppRuntimeInfoProvider runtimeInfoProvider)
        {
            this.CoreInfoProvider = coreInfoProvider;
            this.RuntimeInfoProvider = runtimeInfoProvider;
        }

        protected IAppCoreInfoProvider CoreInfoProvider { get; set; }
        protected IAppRuntimeInfoProvider RuntimeInfoProvider { get; set; }

        public TCore Core
        {
            get
            {
                // The provider's result is cast to TCore, so a provider returning a different
                // AppCoreInfo subtype makes this throw InvalidCastException.
                if (core == null)
                    core = (TCore)CoreInfoProvider.Get();
                return core;
            }
        }

        public TRuntime Runtime
        {
            get
            {
                // The runtime provider receives Core, so reading Runtime first also loads and
                // caches the core info.
                if (runtime == null)
                    runtime = (TRuntime)RuntimeInfoProvider.Get(Core);
                return runtime;
            }
        }

        public override string ToString()
        {
            return ToString(null, null);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only a null format provider is accepted; any other provider is rejected.
            if (formatProvider != null)
            {
                throw new ArgumentOutOfRangeException("formatProvider",
                    string.Format((string)new Localization.LocalizedString(
                        GetType(), "UnknownProvider", "Unknown provider '{0}'.")
                        , formatProvider));
            }
            // A null format means "G" (plain text); "H" produces HTML, and any other format is
            // rejected.
            if (format == null)
                format = "G";
            if (format != "G" && format != "H")
            {
                throw new ArgumentOutOfRangeException(
                    string.Format((string)new Localization.LocalizedString(GetType(),
                        "UnknownFormat", "Unknown format '{0}' was requested."), format)
                    );
            }

            // With "G", the output is "  Core Info:", a newline, "  " plus Core's text, a newline,
            // then the same layout for Runtime Info. "H" swaps the two-space indent for three
            // &nbsp; entities and each newline for <br />.
            string indent = format == "G" ? "  " : @"&nbsp;&nbsp;&nbsp;";
            string newline = format == "G" ? Environment.NewLine : @"<br />";
            string ret = string.Format("{0}Core Info:{1}{0}{2}{1}{0}Runtime Info:{1}{0}{3}{1}",
                indent, newline, Core, Runtime);

            return ret;
        }
    }
}
