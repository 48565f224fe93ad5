/*
 * Checks a DNS host name and throws an ArgumentException with a localized message at the first
 * broken rule, so the order of checks decides which message a caller sees. To pass, a name needs 2
 * to 24 characters, a letter or digit first, no trailing dash and not only digits. Once the listed
 * characters, including '.', are rejected, only ASCII letters, digits and dashes can remain.
 */
using System;
using Fax.Localization;

namespace Fax.Validation
{
	public static class DnsNameValidator
	{
        //The characters &, ' are _almost_ invalid domain names, but us being lazy
        private const string InvalidChars = "_&'{}()[]|\\/~^‘`\":;.,<=>?!@#$%*+";
        private static readonly char[] invalidCharsArray = InvalidChars.ToCharArray();
      
        public static void Validate(string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.CantBeEmpty", "Cannot be empty."));

            if (value.Contains(" "))
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.CantHaveSpaces", "Cannot have spaces."));

            if (value.IndexOfAny(invalidCharsArray) >= 0)
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.ContainsInvalidCharacters", "Cannot contain any of these characters: {0}", InvalidChars));

            if (value.EndsWith("-"))
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.InvalidLastCharacterDash", "Cannot have a trailing dash."));

            if (value.EndsWith("."))
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.InvalidLastCharacterPeriod", "Cannot have a trailing period."));

			if (value.Length < 2 || value.Length > 24)
				throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.InvalidLength", "Must be 2 to 24 characters in length."));

			// char.IsLetterOrDigit also accepts non-ASCII letters; the pattern below catches
			// those.
			if (!char.IsLetterOrDigit(value[0]))
				throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.StartsWithInvalidCharacter", "Must start with a letter or a digit."));

            // Trailing digits are skipped back toward the start, so "123" fails but "web01"
            // passes.
            int index = value.Length - 1;

            while (index >= 0 && char.IsDigit(value[index]))
                index--;

            if (index < 0)
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.ContainsAllNumbers", "Cannot consist of all numbers"));

            // The class matches anything outside ASCII letters, digits, dot and dash, such as the
            // 'é' in "café".
            System.Text.RegularExpressions.Regex regexNames = new System.Text.RegularExpressions.Regex("[^A-Za-z0-9.-]");

            if (regexNames.IsMatch(value))
                throw new ArgumentException(new LocalizedString(typeof(DnsNameValidator), "DnsName.DoesNotContainValidCharacters", "Can only contain English alpha-numeric characters"));

		}
	}
}
