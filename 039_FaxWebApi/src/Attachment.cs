/*
 * Metadata for a stored file tied to a UserId. The constructor starts Links as an empty array.
 */
using System;

namespace Fax.WebApi
{
	public class Attachment : IId
	{
		public Attachment()
		{
			Links = new Link[0];
		}

		public string Id { get; set; }
		public string UserId { get; set; }
		public DateTime Created { get; set; }
		public string FileName { get; set; }
		public string ContentType { get; set; }
	
		public Link[] Links { get; set; }
	}
}
