/*
 * Export outcome: a summary, counts of exported contacts and groups, and a DownloadUrl.
 */
namespace Fax.WebApi
{
	public class ContactsExportResult : IDownloadableResult
	{
		public string Summary { get; set; }
		public int ContactsExported { get; set; }
		public int GroupsExported { get; set; }

		public string DownloadUrl { get; set; }
	}
}
