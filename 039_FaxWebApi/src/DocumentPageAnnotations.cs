/*
 * Annotations on the page given by PageIndex. The constructor starts the list empty, not null.
 */
using System.Collections.Generic;

namespace Fax.WebApi
{
	public class DocumentPageAnnotations
	{
		public DocumentPageAnnotations()
		{
			Annotations = new List<Annotation>();
		}

		public int PageIndex { get; set; }
		public List<Annotation> Annotations { get; set; }
	}
}
