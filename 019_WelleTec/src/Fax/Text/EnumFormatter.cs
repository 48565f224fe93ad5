using System;

namespace Fax.Text
{
    /// <summary>
    /// Provides a set of static methods related to formatting the string representation of an enumeration.
    /// </summary>
    public static class EnumFormatter
    {
        /// <summary>
        /// Converts a generic enum value into a "user friendly" string using the default <see cref="EnumFormatterOption"/>.
        /// </summary>
        /// <param name="val">Any type of enum.</param>
        /// <remarks>Seprates out the words with a space and starts each word with a capital.</remarks>
        /// <example>
        /// TextFormatter.FormatUser(FaxSendErrorReason.UnspecifiedError); //"Unspecified Error"
        /// </example>
        public static string FormatUser(Enum val)
        {
            return FormatUser(val, EnumFormatterOption.Default);
        }

        /// <summary>
        /// Converts a generic enum value into a "user friendly" string using a specific <see cref="EnumFormatterOption"/>.
        /// </summary>
        /// <param name="val">Any type of enum.</param>
        /// <param name="option"><see cref="EnumFormatterOption"/>.</param>
        /// <example>
        /// TextFormatter.FormatUser(FaxSendErrorReason.BadUserName, EnumFormatterOption.StartCaps); //Bad User Name
        /// TextFormatter.FormatUser(FaxSendErrorReason.BadUserName, EnumFormatterOption.AllLower); //bad user name
        /// </example>
        public static string FormatUser(Enum val, EnumFormatterOption option)
        {
            TextFormatterOption textOption;
            switch (option)
            {
                case EnumFormatterOption.Default:
                    textOption = TextFormatterOption.Default;
                    break;
                case EnumFormatterOption.StartCaps:
                    textOption = TextFormatterOption.StartCaps;
                    break;
                case EnumFormatterOption.AllLower:
                    textOption = TextFormatterOption.AllLower;
                    break;
                default:
                    // An undefined option throws before formatting; the option also sets the key
                    // suffix in LocalizedEnumValue.
                    throw new ArgumentOutOfRangeException("option");
            }
            // Works on the enum name, so a value with no name formats as its number.
            return TextFormatter.FormatSpacelessText(val.ToString(), textOption);
        }
    }
}
