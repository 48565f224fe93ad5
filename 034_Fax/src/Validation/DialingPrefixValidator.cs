/*
 * Accepts an optional leading d or D followed by any number of digits or p/P characters; the empty
 * string matches.
 */
namespace Fax.Validation
{
    using System.Text.RegularExpressions;

    public static class DialingPrefixValidator
    {
        public static bool ValidateDialingPrefix(string phoneNumber)
        {
            Regex phoneNumberRegEx = new Regex(@"^[dD]?[0-9pP]*$");
            Match matches = phoneNumberRegEx.Match(phoneNumber);

            return matches.Success;
        }
    }
}
