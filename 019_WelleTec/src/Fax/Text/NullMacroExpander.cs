/*
 * Used where no expansion is wanted: text comes back unchanged, Add discards the dictionary,
 * Remove reports false and no dictionaries are listed.
 */
using System.Collections.Generic;

namespace Fax.Text
{
	public class NullMacroExpander : IMacroExpander
	{
		public string ExpandMacros(string text)
		{
			return text;
		}

		public void Add(IMacroDictionary dictionary)
		{
		}

		public bool Remove(IMacroDictionary dictionary)
		{
			return false;
		}

		public IEnumerable<IMacroDictionary> Expanders()
		{
			return new IMacroDictionary[0];
		}
	}
}
