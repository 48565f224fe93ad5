/*
 * Per-page annotation sets under one Id. The constructor starts PageAnnotations as an empty list,
 * not null.
 */
using System.Collections.Generic;

namespace Fax.WebApi
{
	public class DocumentAnnotations
	{
		public DocumentAnnotations()
		{
			PageAnnotations = new List<DocumentPageAnnotations>();
		}

		public string Id { get; set; }
		public List<DocumentPageAnnotations> PageAnnotations { get; set; }
	}
}
