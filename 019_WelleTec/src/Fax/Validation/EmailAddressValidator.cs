/*
 * Treats an address as valid whenever it contains no semicolon; nothing else about its form is
 * checked.
 */
using System.Text.RegularExpressions;

namespace Fax.Validation
{
    public static class EmailAddressValidator
    {
        public static bool ValidateEmail(string emailAddress)
        {
            var semicolonRegex = new Regex(";");

            return !semicolonRegex.Match(emailAddress).Success;
        }
    }
}
