/*
 * Checks a computer name and throws an ArgumentException with a localized message at the first
 * broken rule: null or empty, containing a space, containing a listed character, or made only of
 * digits. Returning normally means the name passed.
 */
using System;
using Fax.Localization;

namespace Fax.Validation
{
	public static class ComputerNameValidator
	{
        //The characters &, ' are _almost_ invalid computer names, but us being lazy
        private const string InvalidChars = "{}()[]|\\/~^‘`\":;.,<=>?!@#$%*+";
        private static readonly char[] invalidCharsArray = InvalidChars.ToCharArray();

        public static void Validate(string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentException(new LocalizedString(typeof(ComputerNameValidator), "ComputerName.CantBeEmpty", "Cannot be empty."));

            if (value.Contains(" "))
                throw new ArgumentException(new LocalizedString(typeof(ComputerNameValidator), "ComputerName.CantHaveSpaces", "Cannot have spaces."));

            if (value.IndexOfAny(invalidCharsArray) >= 0)
                throw new ArgumentException(new LocalizedString(typeof(ComputerNameValidator), "ComputerName.ContainsInvalidCharacters", "Cannot contain any of these characters: {0}", InvalidChars));

            // Walk back over trailing digits. Running past the start means every character was a
            // digit, so "1234" fails while "pc12" stops at 'c'.
            int index = value.Length - 1;

            while (index >= 0 && char.IsDigit(value[index]))
                index--;

            if (index < 0)
                throw new ArgumentException(new LocalizedString(typeof(ComputerNameValidator), "ComputerName.ContainsAllNumbers", "Cannot consist of all numbers"));
        }

	}
}
