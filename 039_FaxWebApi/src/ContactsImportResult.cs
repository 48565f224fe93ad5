/*
 * Import outcome: summary messages, counts of added contacts and groups, bad rows and duplicates,
 * plus a DownloadUrl.
 */
namespace Fax.WebApi
{
	public class ContactsImportResult : IDownloadableResult
	{
		public string[] SummaryMessages { get; set; }
		public int ContactsAdded { get; set; }
		public int GroupsAdded { get; set; }
		public int BadRows { get; set; }
		public int Duplicates { get; set; }

		public string DownloadUrl { get; set; }
	}
}
