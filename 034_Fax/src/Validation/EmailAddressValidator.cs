/*
 * Treats an address as valid only when it contains no semicolon; no other part of the address's
 * structure is checked.
 */
namespace Fax.Validation
{
    using System.Text.RegularExpressions;

    public static class EmailAddressValidator
    {
        public static bool ValidateEmail(string emailAddress)
        {
            Regex reg = new Regex(";");
            Match matches = reg.Match(emailAddress);
            bool Success = matches.Success;

            //No Semicolon present
            return Success == false;
        }
    }
}
