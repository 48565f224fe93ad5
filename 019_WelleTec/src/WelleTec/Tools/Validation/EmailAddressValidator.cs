/*
 * Checks an address against one anchored pattern: a letter-led local part, "@", then a domain
 * ending in a dot and a letters-only suffix.
 */
#region Using directives

using WelleTec.Tools;
using WelleTec.Tools.Validation;
using System.Text.RegularExpressions;

#endregion Using directives

namespace WelleTec.Tools.Validation
{
    public static class EmailAddressValidator
    {
        public static bool ValidateEmail(string emailAddress)
        {
            const string RegularExpression = 
                @"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9]" +
                @"[\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$";
            
            return Regex.Match(emailAddress, RegularExpression).Success;
        }
    }
}
