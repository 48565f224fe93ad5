/*
 * Validates a computer name by throwing an ArgumentException with a localized message at the first
 * rule it breaks: empty, containing a space, containing a listed punctuation character, or made
 * only of digits. A name that passes all four returns normally.
 */
using System;
using System.Linq;
using Fax.Localization;

namespace Fax.Validation
{
    /// <summary>
    /// Validation messages for computer names (aka NetBIOS names)
    /// </summary>
    public static class ComputerNameValidator
    {
        /// <summary>
        /// The same string serves as the lookup set and as the {0} argument of the error message,
        /// so editing it changes both.
        /// </summary>
        private const string InvalidChars = @"{}()[]|\/~^‘`"":;.,<=>?!@#$%*+";
        private static readonly char[] invalidCharsArray = InvalidChars.ToCharArray();

        /// <summary>
        /// Validates a Computer name as meeting WelleTec requirements
        /// </summary>
        /// <param name="value">The computer name to validate</param>
        public static void Validate(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(new LocalizedString(typeof(ComputerNameValidator), "ComputerName.CantBeEmpty",
                     "Cannot be empty."));
            }

            if (value.Contains(" "))
            {
                throw new ArgumentException(new LocalizedString(typeof(ComputerNameValidator), "ComputerName.CantHaveSpaces",
                    "Cannot have spaces."));
            }

            if (value.IndexOfAny(invalidCharsArray) >= 0)
            {
                throw new ArgumentException(new LocalizedString(
                    typeof(ComputerNameValidator),
                    "ComputerName.ContainsInvalidCharacters",
                    "Cannot contain any of these characters: {0}",
                    InvalidChars));
            }

            // Walks back over trailing digits; i ends below zero only when every character is a
            // digit, e.g. "1234" gives -1 while "pc12" stops at 1.
            int i = value.Length - 1;
            while (i >= 0 && char.IsDigit(value[i]))
            {
                i--;
            }

            if (i < 0)
            {
                throw new ArgumentException(new LocalizedString(typeof(ComputerNameValidator), "ComputerName.ContainsAllNumbers",
                    "Cannot consist of all numbers"));
            }
        }
    }
}
