using System.Collections.Generic;

namespace Fax.Text
{
	/// <summary>
	/// Provides for localized string expansion. It does nothing at the moment but return its given string.
	/// </summary>
	public class NullMacroExpander : IMacroExpander
	{
		#region IMacroExpander Members

		/// <summary>
		/// Returns the text unchanged, including null.
		/// </summary>
		public string ExpandMacros(string text)
		{
			return text;
		}


		/// <summary>
		/// Dictionaries are ignored, so Expanders is always empty.
		/// </summary>
		public void Add(IMacroDictionary dictionary)
		{
		}

		public bool Remove(IMacroDictionary dictionary)
		{
			return false;
		}

		public IEnumerable<IMacroDictionary> Expanders()
		{
			return new IMacroDictionary[]{};
		}

		#endregion
	}
}
