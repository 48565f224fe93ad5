/*
 * Accepts a CSID only when every character is an ASCII letter, digit, plus sign or space, so an
 * empty string passes.
 */
using System;


namespace Fax.Validation
{
    public class CSIDValidator
    {
        public static bool ValidateCSID(string csid)
        {
            bool isCSIDValid = true;
            const string validChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789+ ";
            foreach (char ch in csid)
            {
                if (validChars.IndexOf(ch) == -1)
                {
                    isCSIDValid = false;
                    // The first bad character settles the result.
                    break;
                }
            }
            return isCSIDValid;
        }
    }
}
