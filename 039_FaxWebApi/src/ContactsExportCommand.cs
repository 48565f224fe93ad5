/*
 * Export request whose Work result is a ContactsExportResult, filtered by user and by private and
 * shared flags.
 */
namespace Fax.WebApi
{
	public class ContactsExportCommand : Command<ContactsExportResult>
	{
		public string UserId { get; set; }
		public bool IncludePrivate { get; set; }
		public bool IncludeShared { get; set; }
	}
}
