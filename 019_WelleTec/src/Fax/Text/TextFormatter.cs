/*
 * Splits run-together words by putting a space before each uppercase letter after the first
 * character, so "FileName" gives "File Name".
 */
using System;
using System.Linq;
using System.Text;

namespace Fax.Text
{
	public static class TextFormatter
	{
		public static string FormatSpacelessText(string text, TextFormatterOption option)
		{
			var builder = new StringBuilder(text.Length);

			foreach (var c in text)
			{
				if (char.IsUpper(c) && (builder.Length > 0))
				{
					builder.Append(' ');
					// Any option other than Default lowercases the split capitals, while only
					// AllLower also lowercases the first character.
					builder.Append((option == TextFormatterOption.Default) ? c : char.ToLower(c));
				}
				else if (builder.Length == 0)
				{
					builder.Append(option == TextFormatterOption.AllLower ? char.ToLower(c) : c);
				}
				else
					builder.Append(c);
			}

			return builder.ToString();
		}

		public static string FormatSpacelessText(string text)
		{
			return FormatSpacelessText(text, TextFormatterOption.Default);
		}
	}
}
