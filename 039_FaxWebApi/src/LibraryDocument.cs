/*
 * A library document with page count and file name, and flags for use from LAN, web and Fod. It
 * also records catalog membership with a password, plus Activation and Expiration times.
 */
using System;

namespace Fax.WebApi
{
	public class LibraryDocument : IId
	{
		public string Id { get; set; }
		public string Description { get; set; }
		public int Pages { get; set; }
		public string Filename { get; set; }

		public bool CanUseFromLan { get; set; }
		public bool CanUseFromWeb { get; set; }
		public bool CanUseFromFod { get; set; }

		public bool IsInCatalog { get; set; }
		public string CatalogPassword { get; set; }

		public DateTime Activation { get; set; }
		public DateTime Expiration { get; set; }
	}
}
