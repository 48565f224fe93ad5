/*
 * Declares contact operations: user-scoped listing with filter, search, sort and paging; single
 * reads and writes; group membership edits by member ids; import scan and import, which take raw
 * bytes plus a media type; and export. The import scan, import and export calls return WorkState
 * handles rather than results.
 */
using System.Collections.Generic;

namespace Fax.WebApi.Connector
{
	public interface IContactService
	{
		ResultSet<Contact> Get(string forUserId, ContactWhere where, Search search, ContactOrder order, Paging paging);

		Contact GetSingle(string id, string forUserId);

		string Create(Contact contact);

		void Save(Contact contact);

		bool Delete(string id);

		IEnumerable<Contact> GetGroupMembers(string groupId);

		void AddGroupMembers(string groupId, IEnumerable<string> memberIds);

		void RemoveGroupMembers(string groupId, IEnumerable<string> memberIds);

		WorkState<ContactsImporterScanResult> ImportScan(byte[] content, string mediaType);

		WorkState<ContactsImporterResult> Import(string userId, bool importAsShared, byte[] content, string mediaType, string mappingType, ContactsImportColumn[] mapping);

		WorkState<ContactsExporterResult> Export(string userId, bool includePrivate, bool includeShared);
    }
}
