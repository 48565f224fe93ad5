/*
 * A Rel and Href pair. The default constructor and the shared Empty instance hold empty strings,
 * while the other constructor stores its arguments as given.
 */
using System.Diagnostics;

namespace Fax.WebApi
{
	[DebuggerDisplay("Rel={Rel}, Href={Href}")]
	public class Link
	{
		public static readonly Link Empty = new Link();

		public Link()
		{
			Rel = "";
			Href = "";
		}

		public Link(string rel, string href)
		{
			Rel = rel;
			Href = href;
		}

		public string Rel { get; set; }
		public string Href { get; set; }
	}
}
