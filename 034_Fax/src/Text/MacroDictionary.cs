using System.Collections.Generic;

namespace Fax.Text
{
	/// <summary>
	/// Provides macro values based on an underlying dictionary to read from.
	/// </summary>
	public class MacroDictionary : IMacroDictionary
	{
		private readonly IDictionary<string, string> macros;

		/// <summary>
		/// Initializes a new instance of the <see cref="MacroDictionary"/> class.
		/// </summary>
		/// <param name="macros">The macros.</param>
		public MacroDictionary(IDictionary<string, string> macros)
		{
			this.macros = macros;
		}

		public string GetMacroValue(string macroName)
		{
			string result;
			// Returns null for a missing name, which MacroExpander treats as "not found".
			return macros.TryGetValue(macroName, out result) ? result : null;
		}
	}
}
