/*
 * Command whose only input is Url and whose Work result is a ContactsImportScanResult.
 */
namespace Fax.WebApi
{
	public class ContactsImportScanCommand : Command<ContactsImportScanResult>
	{
		public string Url { get; set; }
	}
}
