using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Fax.Validation
{
    /// <summary>
    /// Class to do some basic validation of a login name based on Windows credential management rules.
    /// </summary>
    public class BasicLoginNameValidator
    {
        /// <summary>
        /// An array of characters that represent invalid login name characters for a Windows domain
        /// login name.
        /// </summary>
        /// <remarks>
        /// These character are derived from the Microsoft documentation at
        /// http://msdn.microsoft.com/en-us/library/1464wd55(v=VS.80).aspx linked from
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa380518%28v=vs.85%29.aspx
        /// </remarks>
        public static char[] InvalidLoginNameCharacters = new char[] { '/', '\\', '[', ']', ':', ';', ',', '|', '+', '=', '*', '?', '<', '>', '"' };

        /// <summary>
        /// Validates the login name without post-validating domain and username. This is just a basic, overall login name validator.
        /// </summary>
        /// <param name="name">The name.</param>
        public static bool ValidateBasicLoginName(string name)
        {
            // Only the character set is checked; empty strings pass and a null name throws from
            // the regular expression.
            return HasNoInvalidLoginChars(name);
        }

        /// <summary>
        /// Determines whether [has no invalid login chars] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        private static bool HasNoInvalidLoginChars(string name)
        {  
            // The pattern matches the same characters as InvalidLoginNameCharacters; the two must
            // be changed together.
            var regex = new Regex("[/\\\\\\[\\]:;,|=\\+\\*\\?<>\"]");
            var result = regex.IsMatch(name);

            return !result;
        }

        /// <summary>
        /// Extract the domain name from a login name.
        /// </summary>
        /// <remarks>
        /// Expects the login name to be in the form of DOMAIN\user.  This method will not perform a
        /// lookup against Active Directory to determine the actual domain, so the domain returned is
        /// the value presented in the login name.
        /// </remarks>
        /// <param name="value">The login name.</param>
        /// <returns>The domain, if any.</returns>
        public static string ExtractDomainName(string value)
        {
            string[] components = SplitDomainAndUserNames(value);
            if (components != null)
            {
                return components[0];
            }

            return null;
        }

        /// <summary>
        /// Returns the part after the separator, or the whole value when it does not split into
        /// exactly two parts.
        /// </summary>
        public static string ExtractUserName(string value)
        {
            string[] components = SplitDomainAndUserNames(value);
            if (components != null)
            {
                return components[1];
            }

            return value;
        }

        /// <summary>
        /// Exactly one backslash wins over slashes, so "A\\b/c" yields "A" and "b/c"; more than one
        /// separator of either kind means no split.
        /// </summary>
        private static string[] SplitDomainAndUserNames(string value)
        {
            string[] components = null;

            var backslashComponents = value.Split(new char[] { '\\' });
            var fwdslashComponents = value.Split(new char[] { '/' });

            if (backslashComponents.Length == 2)
            {
                components = backslashComponents;
            }
            else if (fwdslashComponents.Length == 2)
            {
                components = fwdslashComponents;
            }

            return components;
        }
    }
}
