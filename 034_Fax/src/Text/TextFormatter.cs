using System.Text;

namespace Fax.Text
{
	/// <summary>
	/// Provides text formatting helpers.
	/// </summary>
	public static class TextFormatter
	{
		/// <summary>
		/// Formats text without spaces (e.g., variable or member name) to support separation of characters by a space characters at convenient places.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="option">The option.</param>
		/// <returns></returns>
		public static string FormatSpacelessText(string text, TextFormatterOption option)
		{
			var result = new StringBuilder(text.Length);

			foreach (var character in text)
			{
				bool isFirst = result.Length == 0;
				// Each capital letter after the first starts a new word, so "HTTPCode" becomes "H
				// T T P Code".
				if (char.IsUpper(character) && !isFirst)
				{
					// Signify the separation of a single word at a convenient, proper place.
					result.Append(' ');
					// Letters after the first are lowercased for both StartCaps and AllLower; only
					// Default keeps them.
					result.Append(option == TextFormatterOption.Default ? character : char.ToLower(character));
				}
				else if (isFirst)
				{
					// Keep the first character unless all lower case is requested.
					result.Append(option == TextFormatterOption.AllLower ? char.ToLower(character) : character);
				}
				else
				{
					result.Append(character);
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Formats text without spaces (e.g., variable or member name) to support separation of characters by a space characters at convenient places.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <returns></returns>
		public static string FormatSpacelessText(string text)
		{
			return FormatSpacelessText(text, TextFormatterOption.Default);
		}
	}
}
