/*
 * A localized resource is identified by Pool, Key and Language; the string subclass adds the
 * translated Value.
 */
using System.Diagnostics;

namespace Fax.WebApi
{
	[DebuggerDisplay("Pool={Pool}, Key={Key}, Language={Language}, Value={Value}")]
	public class LocalizedStringResource : LocalizedResource
	{
		public string Value { get; set; }
	}

	public abstract class LocalizedResource
	{
		public string Pool { get; set; }
		public string Key { get; set; }
		public string Language { get; set; }
	}
}
