using System;
using System.Linq;
using System.Text.RegularExpressions;


namespace Fax.Validation
{
    /// <summary>
    /// Validation helper class for login and computer names.
    /// </summary>
    public class BasicLoginNameValidator
    {
        /// <summary>
        /// Public and mutable. The regex below does not read this array and lists the same
        /// characters on its own.
        /// </summary>
        public static char[] InvalidLoginNameCharacters = new char[] 
        {
            '/',
            '\\',
            '[',
            ']',
            ':',
            ';',
            ',',
            '|',
            '+',
            '=',
            '*',
            '?',
            '<',
            '>',
            '"'
        };

        /// <summary>
        /// Returns true if the specified value represents a valid login name.
        /// </summary>
        /// <param name="name">The name to check.</param>
        /// <returns>True if the name is valid.</returns>
        public static bool ValidateBasicLoginName(String name)
        {
            //verify the name does not have and "invalid" chars
            return HasNoInvalidLoginChars(name);
        }

        /// <summary>
        /// Returns false if the login name has invalid characters. You can look up Microsoft's list
        /// of "invalid" characters in their developer documentation.
        /// </summary>
        /// <param name="name">The login name.</param>
        private static bool HasNoInvalidLoginChars(string name)
        {
            // The character class holds / \ [ ] : ; , | = + * ? < > and ".
            Regex regex = new Regex("[/\\\\\\[\\]:;,|=\\+\\*\\?<>\"]");

            bool found = regex.IsMatch(name);

            return !found;
        }

        /// <summary>
        /// Extracts the domain name from the value, if possible. Otherwise, return null.
        /// </summary>
        public static string ExtractDomainName(string value)
        {
            string[] parts = SplitDomainAndUserNames(value);
            if (parts == null)
                return null;

            return parts[0];
        }

        /// <summary>
        /// Extracts the user name from the value, if possible. Otherwise, return the original value.
        /// </summary>
        public static string ExtractUserName(string value)
        {
            string[] parts = SplitDomainAndUserNames(value);

            // if there's no username, then the whole thing is just a username
            if (parts == null)
                return value;

            return parts[1];
        }

        private static string[] SplitDomainAndUserNames(string value)
        {
            string[] parts = null;

            var parts1 = value.Split(new [] {'\\'});
            var parts2 = value.Split(new [] {'/'});

            if (parts1.Length == 2)
                parts = parts1;
            else if (parts2.Length == 2)
                parts = parts2;

            return parts;
        }
    }
}
