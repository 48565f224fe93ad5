/*
 * A device with a display name and a Type string. Links starts as an empty array.
 */
using System;

namespace Fax.WebApi
{
	public class Device : IId
	{
		public Device()
		{
			Links = new Link[0];
		}

		public string Id { get; set; }
		public string DisplayName { get; set; }
		
		public string Type { get; set; }

		public Link[] Links { get; set; }
	}
}
