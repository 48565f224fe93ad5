/*
 * Replaces each %Name% token in a string with a value from the registered dictionaries.
 * ExpandMacros walks the regex matches, copies the text between them and passes each captured name
 * to ExpandMacro. ExpandMacro asks the dictionaries in the order they were added and takes the
 * first non-null value.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;

namespace Fax.Text
{
	public class MacroExpander : IMacroExpander
	{
		private readonly List<IMacroDictionary> expanders = new List<IMacroDictionary>();

		public string ExpandMacros(string text)
		{
			var pattern = "(?:%)([A-z][A-z0-9]*)(?:%)";
			var regex = new Regex(pattern);
			var baseMatch = regex.Match(text);

			var expandedText = new StringBuilder(text.Length);

			var index = 0;
			while (baseMatch.Success)
			{
				expandedText.Append(text.Substring(index, (baseMatch.Index - index)));

				var expandedMacro = ExpandMacro(baseMatch.Groups[1].Value);
				expandedText.Append(expandedMacro);

				index = baseMatch.Index + baseMatch.Length;
				baseMatch = baseMatch.NextMatch();
			}

			expandedText.Append(text.Substring(index));

			return expandedText.ToString();
		}

		public string ExpandMacro(string macroName)
		{
			foreach (var expander in expanders)
			{
				var value = expander.GetMacroValue(macroName);
				if (value != null)
				{
					return value;
				}
			}

			// No dictionary knew the name, so it comes back bare: "Hi %User%" becomes "Hi User".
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
