// Example for the web API connector (038): plays the web API back end's part for the contacts import and export, where
// no fax server or database can be had. It keeps one user's contacts in memory (IContactService), hands the CSV file to
// ContactsImporter (scan, then import with a column mapping), and ContactsExporter's export after it, each as background
// work added to a WorkService and polled there by its id, as the web API's callers poll it; prints the work's result or
// the error it reports.
// Usage: Fax.WebApi.Connector.Example.exe <contacts.csv> [<column>,<column>,...] [<export.csv>]
//   columns: ContactsImportColumn names, one per CSV column (default: the export's Name,Company,FaxNumber,PhoneNumber,Group)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Contact = Fax.WebApi.Contact;
using Fax.WebApi.Connector;

public static class Program
{
    static readonly WorkService Works = new WorkService();

    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("Usage: Fax.WebApi.Connector.Example.exe <contacts.csv> [<column>,<column>,...] [<export.csv>]");
            return 2;
        }
        var contacts = new MemoryContacts();
        var csv = File.ReadAllBytes(args[0]);
        var mapping = (args.Length > 1 ? args[1] : "Name,Company,FaxNumber,PhoneNumber,Group").Split(',')
            .Select(c => (ContactsImportColumn)Enum.Parse(typeof(ContactsImportColumn), c.Trim())).ToArray();
        var importer = new ContactsImporter(contacts);

        var scan = Finish(importer.Scan(csv, "text/csv"));
        if (scan == null) return 1;
        Console.WriteLine("Scan: " + scan.Summary + " Columns: " + scan.SourceColumnCount + ", mapping type: " + (scan.MappingType ?? "(none)"));
        var import = Finish(importer.Import("7", false, csv, "text/csv", scan.MappingType, mapping));
        if (import == null) return 1;
        Console.WriteLine("Import: " + string.Join(" ", import.SummaryMessages));
        Console.WriteLine("  contacts added " + import.ContactsAdded + ", groups added " + import.GroupsAdded + ", duplicates " + import.Duplicates + ", bad rows " + import.BadRows);
        if (import.ErrorData != null)
            Console.Write("Skipped rows (" + import.ErrorDataSuggestedFileName + "):\n" + Encoding.UTF8.GetString(import.ErrorData));
        foreach (var c in contacts.Items)
            Console.WriteLine((c.IsGroup ? "Group " : "Contact ") + c.Id + ": " + c.Name + (c.IsGroup ? ", members: " + string.Join(", ", contacts.GetGroupMembers(c.Id).Select(m => m.Name)) : ", fax " + c.FaxNumber + ", company " + c.Company + ", phone " + c.PhoneNumber));

        var export = Finish(new ContactsExporter(contacts).Export("7", true, true));
        if (export == null) return 1;
        Console.Write("Export: " + export.Summary + " (" + export.Contacts + " contact rows, " + export.Groups + " group rows, " + export.DataSuggestedFileName + ")\n" + Encoding.UTF8.GetString(export.Data));
        if (args.Length > 2)
            File.WriteAllBytes(args[2], export.Data);
        return 0;
    }

    // Adds the work to the WorkService and polls it there by id (at most 30 s); null when it failed.
    static T Finish<T>(Work<T> work) where T : class
    {
        Works.Add(work);
        var state = Works.TryGetSingle<T>(work.Id);
        for (var end = DateTime.Now.AddSeconds(30); !state.IsCompleted && DateTime.Now < end; Thread.Sleep(20))
            state = Works.TryGetSingle<T>(work.Id);
        if (state.IsCompleted && !state.IsFaulted && !state.IsCanceled)
            return state.Result;
        Console.WriteLine("Work " + work.Id + " failed: " + (state.IsCompleted ? state.ErrorType + ": " + state.Error : "not completed in 30 s"));
        return null;
    }
}

/// <summary>One user's contacts and group memberships in memory, in place of the fax server's database.</summary>
class MemoryContacts : IContactService
{
    public readonly List<Contact> Items = new List<Contact>();
    readonly Dictionary<string, List<string>> members = new Dictionary<string, List<string>>();

    public ResultSet<Contact> Get(string forUserId, ContactWhere where, Search search, ContactOrder order, Paging paging)
    {
        var items = Items.Where(c => c.UserId == forUserId && (where.IsShared == null || c.IsShared == where.IsShared) && (where.IsGroup == null || c.IsGroup == where.IsGroup)).OrderBy(c => c.Name).ToList();
        return new ResultSet<Contact>(paging.Apply(items), items.Count);
    }

    // The database keeps contacts unique: an equal one is refused.
    public string Create(Contact contact)
    {
        if (Items.Contains(contact))
            throw new InvalidOperationException("The contact exists already.");
        Items.Add(contact);
        return contact.Id = Items.Count.ToString();
    }

    public Contact GetSingle(string id, string forUserId) => Items.Single(c => c.Id == id && c.UserId == forUserId);
    public IEnumerable<Contact> GetGroupMembers(string groupId) => members.TryGetValue(groupId, out var ids) ? ids.Select(id => Items.Single(c => c.Id == id)) : new Contact[0];
    public void AddGroupMembers(string groupId, IEnumerable<string> memberIds)
    {
        if (!members.ContainsKey(groupId)) members[groupId] = new List<string>();
        members[groupId].AddRange(memberIds.Except(members[groupId]));
    }
    public void Save(Contact contact) => throw new NotSupportedException();
    public bool Delete(string id) => throw new NotSupportedException();
    public void RemoveGroupMembers(string groupId, IEnumerable<string> memberIds) => throw new NotSupportedException();
    public WorkState<ContactsImporterScanResult> ImportScan(byte[] content, string mediaType) => throw new NotSupportedException();
    public WorkState<ContactsImporterResult> Import(string userId, bool importAsShared, byte[] content, string mediaType, string mappingType, ContactsImportColumn[] mapping) => throw new NotSupportedException();
    public WorkState<ContactsExporterResult> Export(string userId, bool includePrivate, bool includeShared) => throw new NotSupportedException();
}
