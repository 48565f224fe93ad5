using System;

namespace Fax.Text
{
	/// <summary>
	/// Formats an enumeration value.
	/// </summary>
	public static class EnumFormatter
	{
		/// <summary>
		/// Formats the enumeration value for user presentation.
		/// </summary>
		/// <param name="val">The value.</param>
		/// <returns>The value formatted.</returns>
		/// <remarks>This method puts a space before each capital letter in the name.</remarks>
		public static string FormatUser(Enum val)
		{
			return FormatUser(val, EnumFormatterOption.Default);
		}

		/// <summary>
		/// Formats the enumeration value for user presentation.
		/// </summary>
		/// <param name="val">The value.</param>
		/// <returns>The value formatted.</returns>
		/// <remarks>This method puts a space before each capital letter in the name.</remarks>
		public static string FormatUser(Enum val, EnumFormatterOption option)
		{
			TextFormatterOption xRef;

			// Find out what to format our text as...
			switch (option)
			{
				case EnumFormatterOption.Default:
					xRef = TextFormatterOption.Default;
					break;

				case EnumFormatterOption.StartCaps:
					xRef = TextFormatterOption.StartCaps;
					break;

				case EnumFormatterOption.AllLower:
					xRef = TextFormatterOption.AllLower;
					break;

				// Any option outside the three known values throws.
				default:
					throw new ArgumentOutOfRangeException("option");
			}

			// Formats the enum's ToString text, so a flags combination such as "A, B" keeps its
			// comma.
			return TextFormatter.FormatSpacelessText(val.ToString(), xRef);
		}



	}
}
