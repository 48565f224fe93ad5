/*
 * A document record handed in from an external source, carrying its ExternalDocumentId and owning
 * UserId. It holds a Direction tagged with DocumentDirection, transmission and creation times,
 * free-form Tags, an image URL and its activities. No constructor runs, so Tags and Activities
 * start null.
 */
using System;
using System.Collections.Generic;

namespace Fax.WebApi
{
	/// <summary>
	/// Document transmitted from import source.
	/// </summary>
	public class ImportDocument
	{
		public string UserId { get; set; }
		public string ExternalDocumentId { get; set; }
		public string Csid { get; set; }
		public string Destination { get; set; }
		public string Recipient { get; set; }
		[EnumNameType(typeof (DocumentDirection))]
		public string Direction { get; set; }
		public DateTime TransmissionTime { get; set; }
		public DateTime CreationTime { get; set; }
		public Dictionary<string, string> Tags { get; set; }
		public string ImageUrl { get; set; }
		public List<DocumentActivity> Activities { get; set; }
		public bool IsDeleted { get; set; }
	}
}
