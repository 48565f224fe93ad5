/*
 * Imports contacts and contact groups from CSV bytes into an IContactService. Scan checks the
 * media type and the shape of the file, then returns sample rows and the list of target columns a
 * caller can map to. Import turns rows into contacts using that mapping and saves them. Both build
 * a RecordSet, which splits the text into Record lines of trimmed fields, and both pass it through
 * Validate. Import sets the column-index properties through InitColumnIndices, which the parsing
 * and validation helpers then read. It saves plain contacts, then groups, then memberships,
 * because memberships need the ids from the two earlier saves; rejected rows come back as a CSV
 * error report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading;
using Fax;
using Fax.Localization;
using Fax.Text;
using Fax.Validation;

namespace Fax.WebApi.Connector
{
    /// <summary>
    /// Parsing state lives on the instance: the index properties are assigned by InitColumnIndices
    /// during Import and are never cleared, so they must be set before ParseContacts runs.
    /// </summary>
    public class ContactsImporter
    {
        /// <summary>
        /// Group-column value that is never turned into a group; a field equal to it also marks a
        /// file as FaxPress format and locates that format's group column.
        /// </summary>
        private const string ExcludedGroupName = "<ALL>";
        /// <summary>
        /// Mapping-type name that Scan returns for FaxPress files and that InitColumnIndices
        /// compares case-insensitively to choose the fixed column layout.
        /// </summary>
        private const string FaxPressMapTypeName = "FaxPress";
        private readonly IContactService service;

        /// <summary>
        /// Zero-based column positions in each record's Fields, null when the column is not mapped;
        /// CreateContactFromRecord reads a field only when its index is non-null.
        /// </summary>
        private int? NameIndex { get; set; }
        private int? NamePrefixIndex { get; set; }
        private int? NameFirstIndex { get; set; }
        private int? NameMiddleIndex { get; set; }
        private int? NameLastIndex { get; set; }
        private int? NameSuffixIndex { get; set; }
        private int? CompanyIndex { get; set; }
        private int? FaxNumberIndex { get; set; }
        private int? PhoneNumberIndex { get; set; }
        private int? GroupIndex { get; set; }

        public ContactsImporter(IContactService service)
        {
            this.service = service;
        }
        /// <summary>
        /// Runs the scan inside a Work whose delegate gets a cancellation token; an unsupported
        /// media type or a badly shaped file surfaces as a FormatException from inside the
        /// delegate, not from this call.
        /// </summary>
        public Work<ContactsImporterScanResult> Scan(byte[] content, string mediaType)
        {
            Work<ContactsImporterScanResult> work = new Work<ContactsImporterScanResult>(true);
            work.Run(
                cancellationToken =>
                {
                    EnsureSupportedMediaType(mediaType);
                    RecordSet recordSet = new RecordSet(content);
                    Validate(recordSet);

                    // Sample rows let a caller see real data for each column before choosing a
                    // mapping.
                    List<Record> sampleRecords = GetSamples(recordSet, cancellationToken);

                    return new ContactsImporterScanResult
                    {
                        Summary = new LocalizedString(GetType(), "ScanSuccessMessage", "Found records in file."),
                        MappingType = recordSet.IsFaxPressFormat() ? FaxPressMapTypeName : null,
                        TargetColumns = GetTargetColumnDescriptors(),
                        SourceColumnCount = recordSet.ColumnCount,
                        Rows = sampleRecords.Select(record => record.Fields)
                                            .ToArray()
                    };
                });
            return work;
        }

        /// <summary>
        /// Picks up to five of the fullest records per column, so every column that holds any data
        /// appears in at least one sample row.
        /// </summary>
        private static List<Record> GetSamples(RecordSet recordSet,
            CancellationToken cancellationToken)
        {
            // Sorting by the number of non-empty fields puts the most complete records first; the
            // query is deferred and is re-evaluated for each column.
            var recordsByNonEmptyCount = recordSet.Records.OrderByDescending(record => record.NonEmptyCount);
            var samples = new List<Record>();
            for (int column = 0; column < recordSet.ColumnCount; column++)
            {
                // Take(5) runs before the duplicate filter, so a column whose five best records
                // were already picked by an earlier column adds fewer than five. For example, with
                // three columns all filled in the same six records, column 0 adds five and columns
                // 1 and 2 add nothing.
                List<Record> firstNonEmptyRecords = recordsByNonEmptyCount.Where(record => record.HasField(column))
                    .Take(5)
                    .Where(record => samples.All(sample => sample.LineNumber != record.LineNumber))
                    .ToList();
                samples.AddRange(firstNonEmptyRecords);
                cancellationToken.ThrowIfCancellationRequested();
            }
            return samples;
        }

        /// <summary>
        /// Validates and parses the file, then writes through the service in three steps: non-group
        /// contacts, groups, then memberships. Any exception a contact or group create throws is
        /// counted or absorbed, not rethrown. Cancellation is checked once per record or item in
        /// each step.
        /// </summary>
        public Work<ContactsImporterResult> Import(string userId,
                                                   bool importAsShared,
                                                   byte[] content,
                                                   string mediaType,
                                                   string mappingType,
                                                   ContactsImportColumn[] mapping)
        {
            Work<ContactsImporterResult> work = new Work<ContactsImporterResult>(true);
            work.Run(
                cancellationToken =>
                {
                    EnsureSupportedMediaType(mediaType);
                    RecordSet recordSet = new RecordSet(content);
                    Validate(recordSet);

                    // Must run before ParseContacts, since record parsing reads the index
                    // properties this sets.
                    InitColumnIndices(mappingType, mapping, recordSet);

                    List<string> badLines;
                    IDictionary<Contact, List<Contact>> groupMembership;

                    List<Contact> allContacts = ParseContacts(userId,
                                                              recordSet,
                                                              cancellationToken,
                                                              out groupMembership,
                                                              out badLines);

                    int addedContactCount;
                    int duplicateCount;

                    // Only non-group entries go here; the returned list, with the ids the service
                    // assigned, is what SaveMemberships uses to resolve contact members by name
                    // and fax number.
                    List<Contact> importedContacts = SaveContacts(
                        userId,
                        importAsShared,
                        allContacts.Where(contact => !contact.IsGroup),
                        cancellationToken,
                        out addedContactCount,
                        out duplicateCount);

                    // Have to add all existing groups because we need to associate them
                    // with contacts after imporing.
                    var existingGroups = service.Get(userId,
                                                     new ContactWhere { IsShared = importAsShared, IsGroup = true },
                                                     new Search(),
                                                     new ContactOrder("Name"),
                                                     new Paging(0, 100000)).Items;
                    // SaveGroups appends every newly created group to existingGroups, so after
                    // this call the list holds both old and new groups for membership lookup.
                    int addedGroupCount;
                    SaveGroups(userId,
                               importAsShared,
                               allContacts.Where(contact => contact.IsGroup),
                               existingGroups,
                               cancellationToken,
                               out addedGroupCount);

                    SaveMemberships(groupMembership,
                                    importedContacts,
                                    existingGroups,
                                    cancellationToken);

                    // Each count adds a message only when it is at least one, with singular or
                    // plural wording; a count of zero adds nothing.
                    var summary = new List<string>();
                    if(addedContactCount == 1)
                        summary.Add(new LocalizedString(GetType(), "ImportSummaryContact", "Imported {0} contact.", addedContactCount));
                    else if (addedContactCount > 1)
                        summary.Add(new LocalizedString(GetType(), "ImportSummaryContacts", "Imported {0} contacts.", addedContactCount));

                    if (addedGroupCount == 1)
                        summary.Add(new LocalizedString(GetType(), "ImportSummaryGroup", "Imported {0} group.", addedGroupCount));
                    else if (addedGroupCount > 1)
                        summary.Add(new LocalizedString(GetType(), "ImportSummaryGroups", "Imported {0} groups.", addedGroupCount));

                    if (duplicateCount == 1)
                        summary.Add(new LocalizedString(GetType(), "ImportSummaryDuplicate", "Ignored {0} duplicate.", duplicateCount));
                    else if (duplicateCount > 1)
                        summary.Add(new LocalizedString(GetType(), "ImportSummaryDuplicates", "Ignored {0} duplicates.", duplicateCount));


                    if (badLines.Count == 1)
                        summary.Add(new LocalizedString(GetType(), "ImportSummaryBadLines", "Skipped {0} contact because of missing or invalid data.", badLines.Count));
                    else if (badLines.Count > 1)
                        summary.Add(new LocalizedString(GetType(), "ImportSummaryBadLines", "Skipped {0} contacts because of missing or invalid data.", badLines.Count));

                    // The localized base name gets a .csv extension to match the text/csv
                    // ErrorData.
                    string suggestedFileName = new LocalizedString(GetType(), "SuggestedFileName", "Skipped contacts") + ".csv";

                    return new ContactsImporterResult
                    {
                        SummaryMessages = summary.ToArray(),
                        ContactsAdded = addedContactCount,
                        GroupsAdded = addedGroupCount,
                        BadRows = badLines.Count,
                        Duplicates = duplicateCount,

                        ErrorData = EncodeErrorData(badLines),
                        ErrorDataContentType = "text/csv",
                        ErrorDataSuggestedFileName = suggestedFileName
                    };
                });
            return work;
        }

        /// <summary>
        /// Returns null when no row was rejected, so ErrorData is only present when there is
        /// something to report. Otherwise each bad line ends with a line break and is encoded as
        /// UTF-8.
        /// </summary>
        private static byte[] EncodeErrorData(List<string> badLines)
        {
            if (badLines.Count == 0)
                return null;

            StringBuilder csv = new StringBuilder();
            foreach (string badLine in badLines)
            {
                csv.AppendLine(badLine);
            }
            return Encoding.UTF8.GetBytes(csv.ToString());
        }

        /// <summary>
        /// Creates each contact through the service after stamping it with the importing user and
        /// the shared flag. Any exception from Create is counted as a duplicate, whatever its
        /// cause. The contact joins the returned list before Create is called, so a contact whose
        /// Create threw is still in the list, with whatever Id it had before.
        /// </summary>
        private List<Contact> SaveContacts(string userId,
                                           bool importAsShared,
                                           IEnumerable<Contact> contacts,
                                           CancellationToken cancellationToken,
                                           out int contactCount,
                                           out int duplicateCount)
        {
            List<Contact> addedContacts = new List<Contact>();
            contactCount = 0;
            duplicateCount = 0;
            foreach (Contact contact in contacts)
            {
                cancellationToken.ThrowIfCancellationRequested();
                contact.IsShared = importAsShared;
                contact.UserId = userId;
                try
                {
                    addedContacts.Add(contact);
                    // The service-assigned id is stored back on the same object, which
                    // VerifyMembers later reads.
                    contact.Id = service.Create(contact);
                    ++contactCount;
                }
                catch
                {
                    ++duplicateCount;
                }
            }
            return addedContacts;
        }

        /// <summary>
        /// Creates each new group and re-reads it from the service so existingGroups holds the
        /// stored form. When Create throws, the group is matched by name against existingGroups and
        /// takes that Id, so memberships keyed by this object can still be written. A group with no
        /// match is skipped and keeps no Id. groupCount counts successful creates only.
        /// </summary>
        private void SaveGroups(string userId,
                                       bool importAsShared,
                                       IEnumerable<Contact> newGroups,
                                       List<Contact> existingGroups,
                                       CancellationToken cancellationToken,
                                       out int groupCount)
        {
            groupCount = 0;
            foreach (var group in newGroups)
            {
                cancellationToken.ThrowIfCancellationRequested();

                group.IsShared = importAsShared;
                group.UserId = userId;
                try
                {
                    string id = service.Create(group);
                    group.Id = id;
                    Contact newGroup = service.GetSingle(id, userId);
                    // Appending here lets VerifyMembers resolve child groups created during this
                    // same import.
                    existingGroups.Add(newGroup);
                    ++groupCount;
                }
                catch
                {
                    // Has to exist already since Id was not generated for group.
                    Contact existing = existingGroups.FirstOrDefault(g => g.Name == group.Name);

                    if (existing == null) 
                        continue;

                    group.Id = existing.Id;
                }
            }
        }

        /// <summary>
        /// Writes one AddGroupMembers call per group entry, passing only the member ids that
        /// VerifyMembers could resolve. Any exception from the service is swallowed, so one failing
        /// group does not stop the others.
        /// </summary>
        private void SaveMemberships(IEnumerable<KeyValuePair<Contact, List<Contact>>> memberships,
                                     List<Contact> contacts,
                                     List<Contact> groups,
                                     CancellationToken cancellationToken)
        {
            foreach (KeyValuePair<Contact, List<Contact>> membership in memberships)
            {
                cancellationToken.ThrowIfCancellationRequested();
                Contact group = membership.Key;
                List<Contact> members = membership.Value;
                List<string> memberIds = VerifyMembers(members, contacts, groups);

                try
                {
                    service.AddGroupMembers(group.Id, memberIds);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Maps parsed member objects to stored ids. Groups are matched by name alone; contacts are
        /// matched by both name and fax number, so the first saved contact with the same pair wins.
        /// Null members, which come from group-only rows, are skipped, and a member whose match has
        /// a null or empty Id is left out.
        /// </summary>
        private static List<string> VerifyMembers(IEnumerable<Contact> members,
                                                  List<Contact> contacts,
                                                  List<Contact> groups)
        {
            List<string> memberIds = new List<string>();
            foreach (Contact member in members)
            {
                if (member == null) 
                    continue;

                var actual = (member.IsGroup)
                                 ? groups.Where(g => g.Name == member.Name).Select(g => g.Id).FirstOrDefault()
                                 : contacts.Where(c => c.FaxNumber == member.FaxNumber &&
                                                          c.Name == member.Name).Select(c => c.Id).FirstOrDefault();
                if (!string.IsNullOrEmpty(actual))
                {
                    memberIds.Add(actual);
                }
            }
            return memberIds;
        }

        /// <summary>
        /// Reads records in file order in two sections split by a marker line. Before the marker,
        /// each row yields a contact and, optionally, a group that contains it. After the marker,
        /// each row names a group and, optionally, a child group. Any exception while building a
        /// row adds that row to badLines with the exception message and parsing continues. Groups
        /// are kept unique by name in the returned list, and groupMembership collects the members
        /// of each group.
        /// </summary>
        private List<Contact> ParseContacts(
            string userId,
            RecordSet recordSet,
            CancellationToken cancellationToken,
            out IDictionary<Contact, List<Contact>> groupMembership,
            out List<string> badLines)
        {
            List<Contact> contacts = new List<Contact>();
            badLines = new List<string>();
            groupMembership = new Dictionary<Contact, List<Contact>>();
            bool isRelationshipHeaderFound = false;

            foreach (Record record in recordSet.Records)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // The marker must match the whole line exactly; once seen, every later record is
                // treated as a relationship row.
                if (string.CompareOrdinal(record.Line, ">><< CONTACT GROUP RELATIONSHIPS >><<") == 0)
                {
                    isRelationshipHeaderFound = true;
                    continue;
                }

                // There's a chance that the group is imported before the member because of the
                // exported file being out of order, so we need to keep track of the master
                // imported group list to ensure duplicates aren't created.
                if (!isRelationshipHeaderFound)
                {
                    try
                    {
                        List<Contact> combo = CreateContactFromRecord(record, userId);
                        // The first element is always the contact itself; a second element, when
                        // present, is the group from the group column.
                        Contact contact = combo[0];
                        
                        // Null items are filtered out here, although CreateContactFromRecord only
                        // ever adds non-null items.
                        foreach (Contact importedContact in combo.Where(item => item != null))
                        // Cannot have duplicates of the same contact
                        {
                            int duplicates = 0;
                            // A plain contact is kept only if no earlier one has the same name and
                            // fax number, so the list never holds two such pairs and duplicates
                            // stays at zero or one.
                            if (!importedContact.IsGroup)
                            {
                                foreach (Contact c in contacts)
                                {
                                    if (c != null && !c.IsGroup && c.Name == importedContact.Name &&
                                        c.FaxNumber == importedContact.FaxNumber)
                                    {
                                        duplicates++;
                                        // Matching name and fax with a different phone or company
                                        // is reported as a bad line, while an exact repeat is
                                        // dropped without a report. Either way the first record's
                                        // values are the ones saved.
                                        if (c.PhoneNumber != importedContact.PhoneNumber ||
                                            c.Company != importedContact.Company)
                                        // Two "duplicate" records in the incoming .csv file are not identical, so at least
                                        // one value is inadvertently overwritten
                                        {
                                            // Record  is listed in Error Report even though its duplicate record is imported successfully
                                            LocalizedString nonIdenticalDuplicateMessage = new LocalizedString(GetType(), "NonIdenticalDuplicateRecord",
                                                                                            "Cannot import contact with same name and fax number as previously imported contact because it redefines the contact's company or phone number.");
                                            badLines.Add(CreateErrorRecord(record, nonIdenticalDuplicateMessage));
                                        }
                                    }
                                }
                                if (duplicates == 0)
                                {
                                    contacts.Add(importedContact);
                                }
                            }
                            // Does nothing for a plain contact; for the group item, it registers
                            // the row's contact as a member, even when that contact was a dropped
                            // duplicate, since members are later resolved by name and fax.
                            ImportGroup(importedContact, contacts, groupMembership, contact);
                        }
                    }
                    catch (Exception e)
                    {
                        badLines.Add(CreateErrorRecord(record, e.Message));
                    }
                    continue;
                }

                List<Contact> memberList = null;
                // Parse membership and add to master group list.
                try
                {
                    // A relationship row that fails to validate is reported and then skipped by
                    // the null check below.
                    memberList = CreateContactGroupRelationshipFromRecord(record, userId);
                }
                catch (Exception e)
                {
                    badLines.Add(CreateErrorRecord(record, e.Message));
                }

                if (memberList == null || memberList.Count <= 0) 
                    continue;

                // A row with only a group name registers that group with a null member, so the
                // group is still created even without children.
                Contact member = (memberList.Count > 1) ? memberList[1] : null;
                    
                ImportGroup(memberList[0], contacts, groupMembership, member);
            }
            return contacts;
        }

        /// <summary>
        /// Builds one contact from the mapped columns, validates it, and returns it with an
        /// optional group taken from the group column. A mapped index past the end of a short
        /// record throws IndexOutOfRangeException, which ParseContacts reports as a bad line.
        /// </summary>
        private List<Contact> CreateContactFromRecord(Record record, string userId)
        {
            List<Contact> groupDependency = new List<Contact>();
            Contact contact = new Contact
            {
                UserId = userId
            };

            // A single Name column takes precedence; the separate name-part columns are used only
            // when it is not mapped.
            if (NameIndex != null)
            {
                string nameField = record.Fields[NameIndex.Value];
                //Parse nameField if formatted in "last,first" pattern
                string[] nameTokens = nameField.Split(new string[] { "," }, StringSplitOptions.None);
                // A field "Smith, John" gives the tokens "Smith" and " John", which become "John
                // Smith". With three or more tokens the Name is left unset and ValidateContact's
                // required check then decides the row.
                if (nameTokens.Length == 2)
                {
                    contact.Name = nameTokens[1].Trim() + " " + nameTokens[0].Trim();
                }
                else if (nameTokens.Length == 1)
                {
                    contact.Name = nameTokens[0];
                }
            }
            else if (NameFirstIndex != null || NameLastIndex != null || 
                         NameMiddleIndex != null || NamePrefixIndex != null || 
                         NameSuffixIndex != null)
            {
                // Parts are joined in prefix, first, middle, last, suffix order, each followed by
                // a space, and the result is trimmed so unmapped leading or trailing parts leave
                // no edge spaces.
                StringBuilder builder = new StringBuilder();
                if (NamePrefixIndex != null)
                {
                    builder.Append(record.Fields[NamePrefixIndex.Value]).Append(" ");
                }
                if (NameFirstIndex != null)
                {
                    builder.Append(record.Fields[NameFirstIndex.Value]).Append(" ");
                }

                if (NameMiddleIndex != null)
                {
                    builder.Append(record.Fields[NameMiddleIndex.Value]).Append(" ");
                }

                if (NameLastIndex != null)
                {
                    builder.Append(record.Fields[NameLastIndex.Value]).Append(" ");
                }

                if (NameSuffixIndex != null)
                {
                    builder.Append(record.Fields[NameSuffixIndex.Value]);
                }

                contact.Name = builder.ToString().Trim();
            }
            if (FaxNumberIndex != null)
            {
                 // Strips $, # and * from the number; for example "$555*123#" becomes "555123".
                 // Other characters are left for the validators.
                 contact.FaxNumber = record.Fields[FaxNumberIndex.Value].Replace("$", string.Empty).Replace("#", string.Empty)
                    .Replace("*", string.Empty);
            }
            if (CompanyIndex != null)
            {
                contact.Company = record.Fields[CompanyIndex.Value];
            }
            if (PhoneNumberIndex != null)
            {
                contact.PhoneNumber = record.Fields[PhoneNumberIndex.Value].Replace("$", string.Empty).Replace("#", string.Empty)
                    .Replace("*", string.Empty);
            }
            // Validation runs before the group is attached, so an invalid contact drops its whole
            // row, group included.
            ValidateContact(contact);
            //Catch bad lines
            groupDependency.Add(contact);
            if (GroupIndex != null)
            {
                string groupName = record.Fields[GroupIndex.Value];
                // An empty group cell or the FaxPress all-contacts value yields no group.
                if (!string.IsNullOrEmpty(groupName) && groupName != ExcludedGroupName)
                {
                    Contact group = new Contact
                    {
                        Name = groupName,
                        UserId = userId,
                        IsGroup = true
                    };
                    groupDependency.Add(group);
                }
            }
            return groupDependency;
        }

        /// <summary>
        /// Acts only on groups: adds the group to importedContacts unless one with the same name is
        /// already there, then appends member to that group object's membership list. member may be
        /// null for a group-only relationship row.
        /// </summary>
        private static void ImportGroup(Contact contact, List<Contact> importedContacts, IDictionary<Contact, List<Contact>> groupMembership, Contact member = null)
        {
            if (contact.IsGroup)
            {
                int matches = importedContacts.Where(c => c.IsGroup)
                                              .Count(c => c.Name == contact.Name);
                if (matches == 0)
                    importedContacts.Add(contact);

                if (!groupMembership.ContainsKey(contact))
                    groupMembership.Add(contact, new List<Contact>());

                // Membership entries are keyed by the passed-in group object, so a group object
                // that was not the one added to importedContacts still gets its own entry here.
                groupMembership[contact].Add(member);
            }
        }

        /// <summary>
        /// Turns a relationship row into a parent group and an optional child group, both validated
        /// as group names. A row with zero fields, such as a whitespace-only line, or with more
        /// than two fields throws. An empty second field counts as no child.
        /// </summary>
        private List<Contact> CreateContactGroupRelationshipFromRecord(Record record, string userId)
        {
            List<Contact> contacts = new List<Contact>();
            if (record.Fields.Length < 1 || record.Fields.Length > 2)
            {
                throw new Exception(new LocalizedString(GetType(), "InvalidContactRelationshipRecord", "A relationship record must contain a group name in the first field and optionally a child group name in the second field."));
            }
            string name = record.Fields[0];
            Contact group = new Contact() { Name = name, UserId = userId, IsGroup = true };
            ValidateContactGroup(group);
            contacts.Add(group);
            if (record.Fields.Length > 1 && !string.IsNullOrEmpty(record.Fields[1]))
            {
                string memberName = record.Fields[1];
                Contact member = new Contact() { Name = memberName, UserId = userId, IsGroup = true };
                ValidateContactGroup(member);
                contacts.Add(member);
            }
            return contacts;
        }

        /// <summary>
        /// Throws the first failure found, in this order: name required and within standard length,
        /// fax having at least three dialable digits, fax format, company length, then phone
        /// format. The phone number is checked only when a phone column is mapped and the value is
        /// non-empty.
        /// </summary>
        private void ValidateContact(Contact contact)
        {
            LocalizedString nameField = new LocalizedString(GetType(), "ImportContactName", "Name");
            Exception e = FieldHelper.ValidateRequired(contact.Name, nameField);
            if (e != null)
                throw e;

            e = FieldHelper.ValidateStandardLength(contact.Name, nameField);
            if (e != null)
                throw e;

            LocalizedString faxField = new LocalizedString(GetType(), "ImportContactFax", "Fax Number");

            if (!string.IsNullOrEmpty(contact.FaxNumber))
            {
                // The three-digit minimum is applied to the dialable form that
                // PhoneNumberValidator produces, and only when a fax number is present.
                if (PhoneNumberValidator.CreateDialableFaxNumber(contact.FaxNumber).Length < 3)
                {
                    throw new Exception(string.Format(new LocalizedString(GetType(), "FaxNumberMinimumDigits", "Fax number must contain at least {0} digits."), 3));
                }
            }
            // Runs whether or not the fax number is empty, so FieldHelper decides how an empty fax
            // is handled.
            e = FieldHelper.ValidatePhoneNumber(contact.FaxNumber, faxField);
            if (e != null)
                throw e;

            LocalizedString companyField = new LocalizedString(GetType(), "ImportContactCompany", "Company");
            e = FieldHelper.ValidateStandardLength(contact.Company, companyField);
            if (e != null)
                throw e;

            if (PhoneNumberIndex != null)
            {
                LocalizedString phoneField = new LocalizedString(GetType(), "ImportContactPhonenumber", "Phone Number");
                
                if (!string.IsNullOrEmpty(contact.PhoneNumber))
                {
                    e = FieldHelper.ValidatePhoneNumber(contact.PhoneNumber, phoneField);
                }
                // When the phone number is empty, e still holds the company check's result, which
                // is null at this point, so nothing is thrown.
                if (e != null)
                    throw e;
            }
        }

        private void ValidateContactGroup(Contact group)
        {
            LocalizedString nameField = new LocalizedString(GetType(), "ImportGroupName", "Name");
            Exception e = FieldHelper.ValidateRequired(group.Name, nameField);
            if (e != null)
                throw e;

            e = FieldHelper.ValidateStandardLength(group.Name, nameField);
            if (e != null)
                throw e;
        }
        
        /// <summary>
        /// Appends the message to the raw line after a ", --&gt;&gt; " separator so the report
        /// stays CSV. If the line already holds " --&gt;&gt; " after its first character,
        /// everything from there is removed first, so a line from an earlier report does not pile
        /// up old messages. For example "Bob,555 --&gt;&gt; Old" with message "New" gives "Bob,555,
        /// --&gt;&gt; New".
        /// </summary>
        private static string CreateErrorRecord(Record record, string message)
        {
            int commaIndex = record.Line.IndexOf(" -->> ", 0, StringComparison.Ordinal);
            string lineOnly = (commaIndex < 1) ? record.Line : record.Line.Remove(commaIndex);
            return lineOnly + ", -->> " + message;
        }

        /// <summary>
        /// Choices offered to the caller for mapping source columns; each Value is the enum name
        /// that maps back to ContactsImportColumn.
        /// </summary>
        private ItemDescriptor[] GetTargetColumnDescriptors()
        {
            return new[]
            {
                new ItemDescriptor
                {
                    Description = new LocalizedString(GetType(), "ColumnChoiceNone", "Do Not Import"),
                    Value = ContactsImportColumn.None.ToString()
                },
                new ItemDescriptor
                {
                    Description = new LocalizedString(GetType(), "ColumnChoiceName", "Name"),
                    Value = ContactsImportColumn.Name.ToString()
                },
                new ItemDescriptor
                {
                    Description = new LocalizedString(GetType(), "ColumnChoiceNamePrefix", "Name - Prefix"),
                    Value = ContactsImportColumn.NamePrefix.ToString()
                },
                new ItemDescriptor
                {
                    Description = new LocalizedString(GetType(), "ColumnChoiceNameFirst", "Name - First"),
                    Value = ContactsImportColumn.NameFirst.ToString()
                },
                new ItemDescriptor
                {
                    Description = new LocalizedString(GetType(), "ColumnChoiceNameMiddle", "Name - Middle"),
                    Value = ContactsImportColumn.NameMiddle.ToString()
                },
                new ItemDescriptor
                {
                    Description = new LocalizedString(GetType(), "ColumnChoiceNameLast", "Name - Last"),
                    Value = ContactsImportColumn.NameLast.ToString()
                },
                new ItemDescriptor
                {
                    Description = new LocalizedString(GetType(), "ColumnChoiceNameSuffix", "Name - Suffix"),
                    Value = ContactsImportColumn.NameSuffix.ToString()
                },
                new ItemDescriptor
                {
                    Description = new LocalizedString(GetType(), "ColumnChoiceCompany", "Company"),
                    Value = ContactsImportColumn.Company.ToString()
                },
                new ItemDescriptor
                {
                    Description = new LocalizedString(GetType(), "ColumnChoiceFaxNumber", "Fax Number"),
                    Value = ContactsImportColumn.FaxNumber.ToString()
                },
                new ItemDescriptor
                {
                    Description = new LocalizedString(GetType(), "ColumnChoicePhoneNumber", "Phone Number"),
                    Value = ContactsImportColumn.PhoneNumber.ToString()
                },
                new ItemDescriptor
                {
                    Description = new LocalizedString(GetType(), "ColumnChoiceGroupName", "Group"),
                    Value = ContactsImportColumn.Group.ToString()
                },
            };
        }

        /// <summary>
        /// For the FaxPress type the layout is fixed: name, fax, company and phone in columns 0 to
        /// 3, and the group column where the all-contacts value appears. Otherwise mapping[i] names
        /// the target of source column i; None and unlisted values are ignored, and when two
        /// columns share a target the later column wins.
        /// </summary>
        private void InitColumnIndices(string mappingType, ContactsImportColumn[] mapping, RecordSet recordSet)
        {
            if (mappingType != null &&
                mappingType.Equals(FaxPressMapTypeName, StringComparison.OrdinalIgnoreCase))
            {
                NameIndex = 0;
                FaxNumberIndex = 1;
                CompanyIndex = 2;
                PhoneNumberIndex = 3;
                // Null here means no group column, so FaxPress rows then carry no group.
                GroupIndex = recordSet.TryGetFaxPressGroupIndex();
                return;
            }
            for (int column = 0; column < mapping.Length; column++)
            {
                switch (mapping[column])
                {
                    case ContactsImportColumn.Name:
                        NameIndex = column;
                        break;
                    case ContactsImportColumn.NamePrefix:
                        NamePrefixIndex = column;
                        break;
                    case ContactsImportColumn.NameFirst:
                        NameFirstIndex = column;
                        break;
                    case ContactsImportColumn.NameMiddle:
                        NameMiddleIndex = column;
                        break;
                    case ContactsImportColumn.NameLast:
                        NameLastIndex = column;
                        break;
                    case ContactsImportColumn.NameSuffix:
                        NameSuffixIndex = column;
                        break;
                    case ContactsImportColumn.FaxNumber:
                        FaxNumberIndex = column;
                        break;
                    case ContactsImportColumn.Company:
                        CompanyIndex = column;
                        break;
                    case ContactsImportColumn.PhoneNumber:
                        PhoneNumberIndex = column;
                        break;
                    case ContactsImportColumn.Group:
                        GroupIndex = column;
                        break;
                }
            }
        }

        private void EnsureSupportedMediaType(string mediaType)
        {
            if (!IsSupportedMediaType(mediaType))
            {
                throw new FormatException(new LocalizedString(
                    this.GetType(),
                    "UnsupportedFileType",
                    "File type is not supported."));
            }
        }

        /// <summary>
        /// Accepts any text/ type, any type ending in /csv, generic binary, and the Excel type;
        /// null, empty or whitespace values are rejected.
        /// </summary>
        private bool IsSupportedMediaType(string mediaType)
        {
            if (string.IsNullOrWhiteSpace(mediaType))
                return false;

            if (mediaType.StartsWith("text/", StringComparison.OrdinalIgnoreCase))
                return true;

            if (mediaType.EndsWith("/csv", StringComparison.OrdinalIgnoreCase))
                return true;

            if (mediaType.Equals("application/octet-stream", StringComparison.OrdinalIgnoreCase))
                return true;

            if (mediaType.Equals("application/vnd.ms-excel", StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        /// <summary>
        /// Rejects content that does not look like CSV: any line over 2000 characters, any control
        /// character, no non-empty lines, or a widest row with fewer than 2 or more than 20 fields.
        /// The column check uses the widest record, so shorter rows still pass.
        /// </summary>
        private void Validate(RecordSet recordSet)
        {
            if (recordSet.MaxLineLength > 2000 || recordSet.HasBadChars)
            {
                throw new FormatException(new LocalizedString(GetType(), "UnlikelyToBeCsvFile", "The file is not a valid CSV file."));
            }
            if (!recordSet.Records.Any())
            {
                throw new FormatException(new LocalizedString(
                    GetType(), "NoLinesInFile", "The file contains no CSV records."));
            }
            const int MaximumNumberOfTargetColumns = 20;
            if ((recordSet.ColumnCount < 2) || (recordSet.ColumnCount > MaximumNumberOfTargetColumns))
            {
                throw new FormatException(new LocalizedString(GetType(), "TooFewColumnsInFile", "The file contains no valid CSV records."));
            }
        }

        private class RecordSet
        {            
            public readonly IEnumerable<Record> Records;
            public readonly int ColumnCount;
            public readonly int MaxLineLength;
            public readonly bool HasBadChars;

            public RecordSet(byte[] content)
            {
                // Content is always decoded as UTF-8 whatever the media type said.
                string raw = Encoding.UTF8.GetString(content);
                var records = Parse(raw);
                Records = records;
                // With no records, ColumnCount, MaxLineLength and HasBadChars keep their defaults,
                // and Validate then rejects the file as having no records.
                if (records.Count == 0)
                    return;

                MaxLineLength = records.Max(record => record.Line.Length);
                HasBadChars = records.Any(record => record.HasBadChars);
                ColumnCount = records.Max(record => record.Fields.Length);
            }

            /// <summary>
            /// True when any field in the file exactly equals the all-contacts value.
            /// </summary>
            public bool IsFaxPressFormat()
            {
                return Records.Any(record => record.Fields.Any(value => value == ExcludedGroupName));
            }

            /// <summary>
            /// Finds the first line containing the all-contacts text, then the position of the
            /// field equal to it; returns null if no line contains it or if that line holds it only
            /// inside a larger field.
            /// </summary>
            public int? TryGetFaxPressGroupIndex()
            {
                var record = Records.FirstOrDefault(r => r.Line.Contains(ExcludedGroupName));
                if (record == null)
                    return null;

                int i = 0;
                foreach (var field in record.Fields)
                {
                    if (field == ExcludedGroupName)
                        return i;
                    i++;
                }
                return null;
            }

            private List<Record> Parse(string raw)
            {
                // Line numbers are zero-based positions in the split text and count blank lines,
                // but blank lines are dropped, so numbering can skip values. A line holding only
                // spaces is kept with no fields.
                var records = Regex.Split(raw, "\r\n|\r|\n")
                                 .Select((line, index) => new Record(index, line))
                                 .Where(record => record.Line.Length > 0)
                                 .ToList();
                return records;
            }
        }

        /// <summary>
        /// One input line with its parsed fields; LineNumber identifies the line when GetSamples
        /// filters out records it already picked.
        /// </summary>
        private class Record
        {
            public readonly int LineNumber;
            public readonly string Line;
            public readonly bool HasBadChars;
            public readonly string[] Fields;
            public readonly int NonEmptyCount;

            public bool HasField(int column)
            {
                // False for columns past this record's own field count, so short rows are simply
                // treated as missing data.
                return column < Fields.Length && !string.IsNullOrEmpty(Fields[column]);
            }

            public Record(int lineNumber, string line)
            {
                LineNumber = lineNumber;
                Line = line ?? "";
                // Any control character, a tab included, marks the line as bad; line breaks cannot
                // appear because the text was already split on them.
                HasBadChars = Line.Any(char.IsControl);
                string trimmedLine = Line.Trim();
                // Lines that are blank or have control characters get no fields, so they add
                // nothing to ColumnCount or the samples. Other lines go through CsvHelper with
                // each value trimmed.
                Fields = (trimmedLine.Length > 0 && !HasBadChars)
                    ? CsvHelper.ParseCsv(Line).Select(value => value.Trim()).ToArray()
                    : new string[0];
                NonEmptyCount = Fields.Count(value => value.Length > 0);
            }
        }
    }
}
