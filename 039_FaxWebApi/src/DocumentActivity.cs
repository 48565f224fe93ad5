using System;

namespace Fax.WebApi
{
	public class DocumentActivity : IId
	{
		/// <summary>
		/// Timestamp defaults to the current UTC time at construction, not to the event's time.
		/// </summary>
		public DocumentActivity()
		{
			// pre-initialize properties that are guaranteed set by the server
			// so that they can be used immediately by clients without checking for null
			// (idea is to avoid null checks in client views)
			Message = string.Empty;
			// The default is UTC, so convert before showing a local time.
			Timestamp = DateTime.UtcNow;
			Links = new Link[0];
		}

		public string Id { get; set; }
		public string DocumentId { get; set; }
		public string Message { get; set; }
		public DateTime Timestamp { get; set; }
		public string UserId { get; set; }
		public string UserDisplayName { get; set; }
		public string Condition { get; set; }
		public string Status { get; set; }
		public bool IsDiagnostic { get; set; }

		public Link[] Links { get; set; }
	}
}
