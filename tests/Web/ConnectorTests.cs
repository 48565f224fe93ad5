using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Fax.WebApi.Connector;
using Xunit;
using Contact = Fax.WebApi.Contact;
using ResultSet = Fax.WebApi.Connector.ResultSet<Fax.WebApi.Contact>;

namespace Fax.Suite.Tests.Web
{
    public class ConnectorTests
    {
        [Fact]
        public void ContactsImportFromCsvAndExportToCsv()
        {
            var contacts = new MemoryContacts();
            // The third row has "x" as its fax number, so it must count as a bad row and not be
            // added.
            var csv = Encoding.UTF8.GetBytes("Ann Smith,+1 555 0100,Acme\r\nBob Jones,+1 555 0101,Beta\r\nNo Fax,x,Gamma\r\n");
            var importer = new ContactsImporter(contacts);

            var scan = Finish(importer.Scan(csv, "text/csv"));
            Assert.Equal(3, scan.SourceColumnCount);
            // The mapping gives one column per CSV column, in order.
            var import = Finish(importer.Import("7", false, csv, "text/csv", null,
                new[] { ContactsImportColumn.Name, ContactsImportColumn.FaxNumber, ContactsImportColumn.Company }));
            Assert.Equal(2, import.ContactsAdded);
            Assert.Equal(1, import.BadRows);
            Assert.Equal(new[] { "Ann Smith", "Bob Jones" }, contacts.Items.Select(c => c.Name));

            var export = Finish(new ContactsExporter(contacts).Export("7", true, true));
            Assert.Equal(2, export.Contacts);
            var nl = Environment.NewLine;
            // The export column order differs from the import: name, company, fax, then two empty
            // fields, all quoted. The group delimiter line follows even when no groups exist.
            Assert.Equal("\"Ann Smith\",\"Acme\",\"+1 555 0100\",\"\",\"\"" + nl + "\"Bob Jones\",\"Beta\",\"+1 555 0101\",\"\",\"\"" + nl
                         + ContactsExporter.GroupRelationsDelimiter + nl, Encoding.UTF8.GetString(export.Data));
        }

        [Fact]
        public void RelationshipToAGroupThatIsNotImportedSkipsOnlyThatMember()
        {
            var contacts = new MemoryContacts();
            // Rows after the delimiter relate groups. Managers is never imported, so only that
            // relation is skipped; Ann and the group Sales are still added.
            var csv = Encoding.UTF8.GetBytes("Ann Smith,+1 555 0100,Sales\r\n" + ContactsExporter.GroupRelationsDelimiter + "\r\nSales,Managers\r\n");
            var import = Finish(new ContactsImporter(contacts).Import("7", false, csv, "text/csv", null,
                new[] { ContactsImportColumn.Name, ContactsImportColumn.FaxNumber, ContactsImportColumn.Group }));
            Assert.Equal(1, import.ContactsAdded);
            Assert.Equal(1, import.GroupsAdded);
            // The contact comes before the group it belongs to.
            Assert.Equal(new[] { "Ann Smith", "Sales" }, contacts.Items.Select(c => c.Name));
        }

        [Fact]
        public void BackgroundWorkRunsAndCanBeCancelled()
        {
            var service = new WorkService();
            var started = new ManualResetEventSlim();
            var work = new Work<int>(true);
            // The body blocks until cancelled, then throws through the token, so the work ends as
            // canceled rather than faulted.
            work.Run(token => { started.Set(); token.WaitHandle.WaitOne(); token.ThrowIfCancellationRequested(); return 1; });
            // Add returns while the body is still running.
            Assert.False(service.Add(work).IsCompleted);
            // Waiting until the body has started means cancellation reaches a running body.
            Assert.True(started.Wait(5000));

            Assert.True(service.TryRequestCancellation<int>(work.Id).IsCancellationRequested);
            // Asking with the wrong result type gives null, not the state.
            Assert.Null(service.TryGetSingle<string>(work.Id));
            var state = Poll(() => service.TryGetSingle<int>(work.Id));
            Assert.True(state.IsCanceled);
            Assert.False(state.IsFaulted);

            var done = new Work<int>(true);
            done.Run(token => 42);
            service.Add(done);
            Assert.Equal(42, Poll(() => service.Get<int>(new[] { done.Id }).Single()).Result);
        }

        /// <summary>
        /// Reads every 20 ms for up to 10 s, until the state is completed.
        /// </summary>
        private static WorkState<T> Poll<T>(Func<WorkState<T>> read)
        {
            for (var end = DateTime.Now.AddSeconds(10); DateTime.Now < end; Thread.Sleep(20))
            {
                var state = read();
                if (state.IsCompleted)
                    return state;
            }
            throw new TimeoutException();
        }

        /// <summary>
        /// Fails if the work is not done within 10 s or ended with an error.
        /// </summary>
        private static T Finish<T>(Work<T> work)
        {
            for (var end = DateTime.Now.AddSeconds(10); !work.IsCompleted; Thread.Sleep(20))
                Assert.True(DateTime.Now < end, "work timed out");
            Assert.Null(work.Error);
            return work.Result;
        }

        /// <summary>The contacts of one user in memory, in place of a fax server back end.</summary>
        private class MemoryContacts : IContactService
        {
            public readonly List<Contact> Items = new List<Contact>();

            public ResultSet Get(string forUserId, ContactWhere where, Search search, ContactOrder order, Paging paging)
            {
                // A null filter field matches everything. The total counts every match before
                // paging, so it can exceed the page.
                var items = Items.Where(c => (where.IsShared == null || c.IsShared == where.IsShared) && (where.IsGroup == null || c.IsGroup == where.IsGroup));
                return new ResultSet(paging.Apply(items), items.Count());
            }

            public string Create(Contact contact)
            {
                // Adding the same contact twice throws, so a double Create fails the test.
                if (Items.Contains(contact))
                    throw new InvalidOperationException("duplicate");
                Items.Add(contact);
                // Ids are 1-based positions: the first contact gets "1".
                return contact.Id = Items.Count.ToString();
            }

            public Contact GetSingle(string id, string forUserId) => Items.Single(c => c.Id == id);
            /// <summary>
            /// Members are neither kept nor returned; the tests check only counts and names.
            /// </summary>
            public IEnumerable<Contact> GetGroupMembers(string groupId) => new Contact[0];
            public void AddGroupMembers(string groupId, IEnumerable<string> memberIds) { }
            /// <summary>
            /// The importer and exporter must not call these; if they do, the test fails.
            /// </summary>
            public void Save(Contact contact) => throw new NotSupportedException();
            public bool Delete(string id) => throw new NotSupportedException();
            public void RemoveGroupMembers(string groupId, IEnumerable<string> memberIds) => throw new NotSupportedException();
            public WorkState<ContactsImporterScanResult> ImportScan(byte[] content, string mediaType) => throw new NotSupportedException();
            public WorkState<ContactsImporterResult> Import(string userId, bool importAsShared, byte[] content, string mediaType, string mappingType, ContactsImportColumn[] mapping) => throw new NotSupportedException();
            public WorkState<ContactsExporterResult> Export(string userId, bool includePrivate, bool includeShared) => throw new NotSupportedException();
        }
    }
}
