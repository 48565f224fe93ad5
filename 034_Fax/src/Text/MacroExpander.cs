using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Fax.Text
{
	/// <summary>
	/// Provides a localized macro expander.
	/// </summary>
	public class MacroExpander : IMacroExpander
	{
		private readonly List<IMacroDictionary> expanders = new List<IMacroDictionary>();


		public string ExpandMacros(string text)
		{
			// [A-z] also matches the ASCII characters between 'Z' and 'a', such as '_' and '['.
			// The regex is rebuilt on every call.
			var regex = new Regex(@"(?:%)([A-z][A-z0-9]*)(?:%)");
			var match = regex.Match(text);

			// Place the expanded text in here, starting with the length of the original text.
			var localized = new StringBuilder(text.Length);

			var lastEndMatch = 0;
			// Macros are expanded in one pass, so values that contain %name% are not expanded
			// again.
			while (match.Success)
			{
				// Add the text until the actual macro begins.
				localized.Append(text.Substring(lastEndMatch, match.Index - lastEndMatch));

				// Replace the macro with its actual value.
				var replaceMacro = ExpandMacro(match.Groups[1].Value);
				localized.Append(replaceMacro);

				// Consider the index that we've gone up to.
				lastEndMatch = match.Index + match.Length;

				// Find the next match
				match = match.NextMatch();
			}

			// Add the rest of the text after the last macro.
			localized.Append(text.Substring(lastEndMatch));

			return localized.ToString();
		}

		public string ExpandMacro(string macroName)
		{
			// Iterate until one finds a valid match.
			foreach (var expander in expanders)
			{
				var result = expander.GetMacroValue(macroName);
				if (result != null)
					return result;
			}

			// If we can't find anything, just plop down the macro name.
			return macroName;
		}

		public void Add(IMacroDictionary dictionary)
		{
			expanders.Add(dictionary);
		}

		public bool Remove(IMacroDictionary dictionary)
		{
			return expanders.Remove(dictionary);
		}

		public IEnumerable<IMacroDictionary> Expanders()
		{
			return expanders;
		}
	}
}
