/*
 * Import request whose Work result is a ContactsImportResult. It reads from Url using a mapping
 * type and Mapping strings.
 */
namespace Fax.WebApi
{
	public class ContactsImportCommand : Command<ContactsImportResult>
	{
		public string UserId { get; set; }
		public bool ImportAsShared { get; set; }

		public string Url { get; set; }
		public string MappingType { get; set; }
		public string[] Mapping { get; set; }
	}
}
