/*
 * Accepts only dotted-decimal IPv4 text, matched by a regular expression built on each call.
 */
using System.Text.RegularExpressions;

namespace Fax.Validation
{
    public static class IpAddressValidator
    {
        public static bool ValidateIpAddress(string ipAddress)
        {
            string pattern = "^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
            Regex regex = new Regex(pattern);
            Match match = regex.Match(ipAddress);
            return match.Success;
        }
    }

}
