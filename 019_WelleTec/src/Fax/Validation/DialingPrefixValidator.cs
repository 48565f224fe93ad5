/*
 * Accepts an optional leading d or D followed by any run of digits, p or P; an empty string
 * matches.
 */
using System.Text.RegularExpressions;

namespace Fax.Validation
{
	public static class DialingPrefixValidator
	{
		public static bool ValidateDialingPrefix(string phoneNumber)
		{
			var regex = new Regex("^[dD]?[0-9pP]*$");
			var match = regex.Match(phoneNumber);
			return match.Success;
		}
	}
}
