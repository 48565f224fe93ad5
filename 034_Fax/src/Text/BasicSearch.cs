using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Fax.Text
{
	/// <summary>
	/// Utility to parse a string containing double-quoted phrases and reserved characters into an array of separated phrases.
	/// </summary>
	public static class BasicSearch
	{
		/// <summary>
		/// Matches a space only when an even number of double quotes comes before it, so spaces
		/// inside a quoted phrase do not split it. For example, a "b c" d gives a, "b c", d.
		/// </summary>
		private const string SplitterPattern = @"(?<=^(?:[^""]*""[^""]*"")*[^""]*) ";
		private static readonly Regex splitterRegex = new Regex(SplitterPattern);


		/// <summary>
		/// Gets the phrases from the given expression as an array of strings.
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <returns>The phrases from the expression.</returns>
		/// <remarks>
		///  This method strips out double quotes and all white space between words. Double quotes are preserved in
		/// certain instances, though, so results should be cleaned of such characters where possible.
		/// </remarks>
		public static IEnumerable<string> GetPhrases(string expression)
		{
			var phrases = new List<string>();

			// Clean lowercases the text, collapses runs of spaces, and drops one unmatched quote,
			// so the split never sees doubled spaces.
			expression = Clean(expression);

			if (!string.IsNullOrEmpty(expression))
			{
				foreach (var part in splitterRegex.Split(expression))
				{
					// Quickly exit if there is nothing left.
					if (part.Length == 0)
						continue;

					// Quotes are stripped only when the part starts with one; a quote in the
					// middle of a part stays.
					var word = (part[0] == '"') ? part.Trim('\"') : part;

					word = word.Trim();

					// Continue if there's a word left. 
					if (word.Length == 0 || phrases.Contains(word))
						continue;

					phrases.Add(word);
				}
			}

			return phrases;
		}

		/// <summary>
		/// Cleans the specified expression.
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <returns></returns>
		public static string Clean(string expression)
		{
			// Only the space character counts as whitespace here; tabs and newlines are kept.
			if (expression == null)
				expression = string.Empty; // Convert to an empty string so the rest of the logic can hold.

			// Method #1: For removing double quotes
			int count = 0; int pointer = -1;

			// For removing empty spaces at end of query
			int end = -1;

			// For iterating through expression
			int i;
			for (i = 0; i < expression.Length; i++)
			{
				if (expression[i] == '"')
				{
					count++;
					pointer = i;
				}

				if (expression[i] != ' ')
					end = i;
			}

			// An odd quote count means one quote is unmatched, and the last quote, at pointer, is
			// the one dropped.
			var findQuotes = ((count & 1) != 0);


			// Manual creation so we can force default behavior of adding what the user's expression contains.
			var builder = new StringBuilder(expression.Length);

			var foundLetter = false;
			var lastCharWasWhiteSpace = false;

			// Now we loop through.
			for (i = 0; i <= end; i++)
			{
				// Skip an unmatched double quote.
				if (!findQuotes || pointer != i)
				{
					char item = expression[i];

					var isWhiteSpace = item == ' ';

					// Leading spaces are skipped until the first non-space character.
					if (!foundLetter && !isWhiteSpace)
					{
						// We found something.
						foundLetter = true;
					}

					if (foundLetter)
					{
						// Only add a space when we're not simply up against another.
						if (!lastCharWasWhiteSpace || !isWhiteSpace)
						{
							// Make lower case.
							var lowerCase = char.ToLower(item);
							// ToLower uses the current culture.
							builder.Append(lowerCase);
						}
					}

					// Keep track of this.
					lastCharWasWhiteSpace = isWhiteSpace;
				}
			}

			return builder.ToString();
		}
	}
}
