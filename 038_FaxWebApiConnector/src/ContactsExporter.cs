/*
 * Exports a user's contacts and contact groups as one UTF-8 CSV payload. Export starts a
 * cancellable Work that makes a single service query for the selected private or shared entries.
 * Each plain contact becomes a contact record. Each group becomes group records, and its members
 * are expanded through ProcessGroup. CreateExportString then writes all contact rows, a delimiter
 * line and all group rows. The service is the only shared state, and the record lists are local to
 * each Export call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fax.Localization;
using Fax.Text;

namespace Fax.WebApi.Connector
{
    public class ContactsExporter
    {
        /// <summary>
        /// This line is written on its own between the contact rows and the group rows, so a reader
        /// can tell the two CSV sections apart.
        /// </summary>
        public const string GroupRelationsDelimiter = ">><< CONTACT GROUP RELATIONSHIPS >><<";
        private readonly IContactService service;

        public ContactsExporter(IContactService service)
        {
            this.service = service;
        }

        /// <summary>
        /// Returns the Work object after handing the export body to Run. The result, or a
        /// cancellation, comes through that Work rather than through the return value.
        /// </summary>
        public Work<ContactsExporterResult> Export(string userId, bool includePrivate, bool includeShared)
        {
            var exportedContacts = new List<ContactExportRecord>();
            var exportedGroups = new List<GroupExportRecord>();

            var work = new Work<ContactsExporterResult>(true);

            work.Run(cancellationToken =>
            {
                // With both flags true, the value is null, so there is no IsShared filter and
                // everything is returned. With private only, it is false, giving non-shared
                // contacts. With shared only, it is true, giving shared contacts. With both flags
                // false, it is false, but the next line then skips the query.
                bool? isShared = includePrivate && includeShared ? null : (bool?)includeShared;
                // When neither flag is set, an empty ResultSet stands in so the loop and
                // TotalCount still work. Otherwise one request asks for page (0, 100000), ordered
                // by Name.
                var r = includePrivate || includeShared ? service.Get(userId, new ContactWhere { IsShared = isShared }, new Search(), new ContactOrder("Name"), new Paging(0, 100000)) : new ResultSet<Contact>();
                foreach (var contact in r.Items)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // A group does not get a contact row of its own. It adds group records, and
                    // its fax-bearing members become contact rows tagged with the group name.
                    if (contact.IsGroup)
                    {
                        ProcessGroup(contact, exportedContacts, exportedGroups);
                    }
                    else
                    {
                        exportedContacts.Add(new ContactExportRecord
                        {
                            Name = contact.Name, Company = contact.Company, FaxNumber = contact.FaxNumber, PhoneNumber = contact.PhoneNumber
                        });
                    }
                }

                // This is checked once more after the loop, so a cancel that arrives during the
                // last item still stops the work before the CSV is built.
                cancellationToken.ThrowIfCancellationRequested();

                string data = CreateExportString(exportedContacts, exportedGroups);

                // Summary reports r.TotalCount from the query. Contacts counts exported contact
                // records, which include group members, so the two numbers can differ.
                return new ContactsExporterResult
                {
                    Summary = new LocalizedString(GetType(), "FinalReport", "Exported {0} contacts.", r.TotalCount),
                    Contacts = exportedContacts.Count,
                    Groups = exportedGroups.Count,
                    Data = Encoding.UTF8.GetBytes(data),
                    DataContentType = "text/csv",
                    DataSuggestedFileName = new LocalizedString(GetType(), "SuggestedFileName", "Exported contacts") + ".csv"
                };
            });

            return work;
        }

        /// <summary>
        /// Adds a record for the group with no MemberName, which is written as an empty quoted
        /// field. Each member with a fax number becomes a contact row tagged with the group. Each
        /// member with a null FaxNumber becomes a group-relationship row that pairs the group name
        /// with the member name. This makes one extra service call per group.
        /// </summary>
        private void ProcessGroup(Contact group, ICollection<ContactExportRecord> contactsToExport, ICollection<GroupExportRecord> groupsToExport)
        {
            groupsToExport.Add(new GroupExportRecord
            {
                Name = group.Name
            });

            var groupMembers = service.GetGroupMembers(group.Id);
            foreach (var contact in groupMembers)
            {
                if (contact.FaxNumber != null)
                {
                    contactsToExport.Add(new ContactExportRecord
                    {
                        Name = contact.Name,
                        Company = contact.Company,
                        FaxNumber = contact.FaxNumber,
                        PhoneNumber = contact.PhoneNumber,
                        Group = group.Name
                    });
                }
                else
                {
                    groupsToExport.Add(new GroupExportRecord
                    {
                        Name = group.Name,
                        MemberName = contact.Name
                    });
                }
            }
        }

        /// <summary>
        /// Contact rows carry five columns: name, company, fax, phone and group. Group rows carry
        /// two: group name and member name. Both sections pass false for the final column of each
        /// row.
        /// </summary>
        private string CreateExportString(IEnumerable<ContactExportRecord> contactsToExport, IEnumerable<GroupExportRecord> groupsToExport)
        {
            var result = new StringBuilder();

            foreach (var contact in contactsToExport)
            {
                CsvHelper.AppendValue(result, WrapInQuotes(contact.Name));
                CsvHelper.AppendValue(result, WrapInQuotes(contact.Company));
                CsvHelper.AppendValue(result, WrapInQuotes(contact.FaxNumber));
                CsvHelper.AppendValue(result, WrapInQuotes(contact.PhoneNumber));
                CsvHelper.AppendValue(result, WrapInQuotes(contact.Group), false);
                result.AppendLine();
            }

            result.AppendLine(GroupRelationsDelimiter);

            foreach (var group in groupsToExport)
            {
                CsvHelper.AppendValue(result, WrapInQuotes(group.Name));
                CsvHelper.AppendValue(result, WrapInQuotes(group.MemberName), false);
                result.AppendLine();
            }

            return result.ToString();
        }

        /// <summary>
        /// Null and empty both become an empty quoted field. A value with a comma is left bare,
        /// since CsvHelper.AppendValue quotes it, e.g. "Smith, J" stays bare while "Smith" becomes
        /// "\"Smith\"".
        /// </summary>
        private static string WrapInQuotes(string columnItem)
        {
            var columnItemValue = string.IsNullOrEmpty(columnItem) ? string.Empty : columnItem;
            return (columnItemValue.IndexOf(',') >= 0) ? columnItemValue : "\"" + columnItemValue + "\"";
        }

        /// <summary>
        /// These are private value types used only to gather rows between the query and
        /// CreateExportString.
        /// </summary>
        private struct ContactExportRecord
        {
            public string Name { get; set; }
            public string Company { get; set; }
            public string FaxNumber { get; set; }
            public string PhoneNumber { get; set; }
            public string Group { get; set; }
        }

        private struct GroupExportRecord
        {
            public string Name { get; set; }
            public string MemberName { get; set; }
        }
    }
}
