using System.Globalization;

namespace Fax.WebApi.Connector
{
    /// <summary>
    /// Reads the numbers in short ids such as "^00000FF.pdf", which carry the handle as hexadecimal digits.
    /// </summary>
    public static class Conversion
    {
        public static int ToInt(string hex)
        {
            return int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
