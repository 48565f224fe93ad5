/*
 * Regex and character checks for telephony strings. Phone and fax numbers share one pattern, area
 * codes must be three digits, digit masks use only d and x in either case, and two helpers strip
 * unwanted characters. Each regex method builds a new Regex per call.
 */
using System.Text;
using System.Text.RegularExpressions;
using System;

namespace Fax.Validation
{
    public static class PhoneNumberValidator
    {
        /// <summary>
        /// Digits, p, P, period, whitespace, hyphen, parentheses and #, 3 to 24 characters in
        /// total; no plus sign.
        /// </summary>
        private const string ValidPhoneNumberCharacters = @"^([0-9pP\.\s\-\(\)\#]{3,24})$";

        public static bool ValidatePhoneNumberCharacters(string phoneNumber)
        {
            Regex regex = new Regex(ValidPhoneNumberCharacters);
            Match match = regex.Match(phoneNumber);
            return match.Success;
        }

        public static bool ValidateAreaCode(string areaCode)
        {
            Regex regex = new Regex(@"^[0-9]{3}$");

            Match match = regex.Match(areaCode);
            return match.Success;
        }

        public static bool ValidateFaxNumber(string faxNumber)
        {
            Regex regex = new Regex(ValidPhoneNumberCharacters);

            Match match = regex.Match(faxNumber);
            return match.Success;
        }

        public static bool ValidateDigitMask(string digitMask)
        {
            Regex regex = new Regex(@"^[dDxX]+$");

            Match match = regex.Match(digitMask);
            return match.Success;
        }

        /// <summary>
        /// Keeps what char.IsDigit accepts, including non-ASCII decimal digits; "(555) 123-4567"
        /// becomes "5551234567".
        /// </summary>
        public static string FilterDidNumber(string number)
        {
            var validChars = new StringBuilder();

            foreach (var c in number)
            {
                if (char.IsDigit(c))
                {
                    validChars.Append(c);
                }
            }
            return validChars.ToString();
        }

        /// <summary>
        /// Negated set: anything but ASCII digits, A to D, p, W, T, #, comma, !, @, $, ? and ; is
        /// deleted, so "+1 (555) 123-4567" becomes "15551234567".
        /// </summary>
        private const string NonDialablePhoneNumberCharacters = @"[^0-9A-Da-dpP#,!WwPpTt@$?;]";

        public static string CreateDialableFaxNumber(string faxNumber)
        {
            var regex = new Regex(NonDialablePhoneNumberCharacters);
            return regex.Replace(faxNumber, String.Empty);
        }
    }
}
