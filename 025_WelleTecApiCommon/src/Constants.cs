/**---------------------------------------------------------------------------
File:	
	Constants.cs

Description:
	This is a set of "common" interface constants for all modules.
 ---------------------------------------------------------------------------
*/


namespace WelleTec.Api.Common
{
    /// <summary>
    /// Summary description for Constants.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// User ID length must stay within 1 to 21 characters inclusive.
        /// </summary>
        public const int UserIDMinChars = 1;
        public const int UserIDMaxChars = 21;
        /// <summary>
        /// Characters that may never appear in a user ID; space is one of them.
        /// </summary>
        public const string UserIDReservedChars = "\"',; `<>[]{}";
        public const string UserIDAllowedChars = "!@#$%^&*()+=-_|~";
        /// <summary>
        /// Replacement character used where a user ID character is not permitted.
        /// </summary>
        public const char UserIDFillerChar = '_';

        /// <summary>
        /// Holds only constants, so the type is never instantiated.
        /// </summary>
        private Constants() { } // prevent instantiation
    }
}
