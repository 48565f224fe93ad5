/*
 * Validates a DNS name by running checks in a fixed order and throwing an ArgumentException with a
 * localized message at the first failure, so the message a caller sees depends on that order. The
 * checks cover emptiness, spaces, listed punctuation, a trailing dash or period, length, the first
 * character, all-digit names and characters outside ASCII letters, digits, period and dash.
 */
using System.Text.RegularExpressions;

namespace Fax.Validation
{
    using System;
    using Fax.Localization;

    /// <summary>
    /// Validation messages for DNS names
    /// </summary>
    public static class DnsNameValidator
    {
        /// <summary>
        /// Besides what the computer name list bans, this list also bans underscore, ampersand and
        /// apostrophe; it is also shown in the error message.
        /// </summary>
        private const string InvalidChars = @"_&'{}()[]|\/~^‘`"":;.,<=>?!@#$%*+";
        private static readonly char[] invalidCharsArray = InvalidChars.ToCharArray();

        /// <summary>
        /// Validates a DNS name as meeting WelleTec requirements
        /// </summary>
        /// <param name="value">The DNS name to validate</param>
        public static void Validate(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.CantBeEmpty",
                     "Cannot be empty."));
            }

            if (value.Contains(" "))
            {
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.CantHaveSpaces",
                    "Cannot have spaces."));
            }

            if (value.IndexOfAny(invalidCharsArray) >= 0)
            {
                throw new ArgumentException(new LocalizedString(
                    typeof(DnsNameValidator),
                    "DnsName.ContainsInvalidCharacters",
                    "Cannot contain any of these characters: {0}",
                    InvalidChars));
            }

            if (value.EndsWith("-"))
            {
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.InvalidLastCharacterDash",
                    "Cannot have a trailing dash."));
            }

            if (value.EndsWith("."))
            {
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.InvalidLastCharacterPeriod",
                    "Cannot have a trailing period."));
            }

            // Length is counted in UTF-16 chars, so "a" and any 25-character name fail while 2 and
            // 24 characters pass.
            if (value.Length < 2 || value.Length > 24)
            {
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.InvalidLength",
                    "Must be 2 to 24 characters in length."));
            }

            // char.IsLetterOrDigit is Unicode-aware, so a non-English first letter passes here and
            // is rejected only by the final regex.
            if (!char.IsLetterOrDigit(value[0]))
            {
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.StartsWithInvalidCharacter",
                    "Must start with a letter or a digit."));
            }

            // Same trailing-digit scan as for computer names: "12345" leaves i at -1, while
            // "host01" stops on the t.
            int i = value.Length - 1;
            while (i >= 0 && char.IsDigit(value[i]))
            {
                i--;
            }

            if (i < 0)
            {
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.ContainsAllNumbers",
                    "Cannot consist of all numbers"));
            }

            // Matches any character outside ASCII letters, digits, period and dash, catching
            // accented letters and other symbols the earlier checks let through.
            var regex = new Regex("[^A-Za-z0-9.-]");
            if (regex.IsMatch(value))
            {
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.DoesNotContainValidCharacters",
                    "Can only contain English alpha-numeric characters"));
            }
        }
    }
}
