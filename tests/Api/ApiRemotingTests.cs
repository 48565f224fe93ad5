using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using WelleTec.Api.Client;
using WelleTec.Api.Common;
using Xunit;

namespace Fax.Suite.Tests.Api
{
    /// <summary>
    /// Starts the remoting server (WelleTec.Api.Remoting.exe, port from its TcpPort setting, 34987 by default)
    /// under Mono for the tests of the class, and stops it by its process id.
    /// </summary>
    public class RemotingServerFixture : IDisposable
    {
        public const int Port = 34987;
        readonly Process process;

        public RemotingServerFixture()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WelleTec.Api.Remoting.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            for (DateTime end = DateTime.Now.AddSeconds(30); ; Thread.Sleep(200))
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { if (DateTime.Now > end || process.HasExited) throw; }
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(10000);
        }
    }

    /// <summary>
    /// Plays the remoting server for a client Server: keeps the SQL of each SqlFill and answers with empty tables
    /// (GetStatus with the To name it is given, SqlUpdate with no row written).
    /// </summary>
    class SqlCapture : RealProxy
    {
        public string Sql = "";

        SqlCapture() : base(typeof(WelleTec.Api.Remoting.Server)) { }

        public static Server NewServer(out SqlCapture capture)
        {
            Server server = new Server(new ConnectionInfo("127.0.0.1", CultureInfo.InvariantCulture, RemotingServerFixture.Port, "ADMIN", "secret"));
            capture = new SqlCapture();
            typeof(Server).GetField("m_remote", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(server, capture.GetTransparentProxy());
            return server;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            if (call.MethodName == "SqlFill")
                Sql = Regex.Match((string)call.Args[1], @"WHERE (.*)").Groups[1].Value.Trim();
            object result = call.MethodName == "ExecuteScalar" || call.MethodName == "SqlUpdate" ? (object)0 : call.MethodName == "GetStatus" ? call.Args[7] : new DataTable();
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    public class ApiRemotingTests : IClassFixture<RemotingServerFixture>
    {
        static Server NewServer()
        {
            return new Server(new ConnectionInfo("127.0.0.1", CultureInfo.InvariantCulture, RemotingServerFixture.Port, "ADMIN", "secret"));
        }

        static T Load<T>(params object[] args)
        {
            return (T)Activator.CreateInstance(typeof(T), BindingFlags.NonPublic | BindingFlags.Instance, null, args, null);
        }

        [Fact]
        public void ClientReachesServerOnLoopback()
        {
            Server server = NewServer();
            Assert.True(RemotingServices.IsTransparentProxy(server.RemoteServer));
            // The server's own setting (its default when unset) comes back across the channel.
            Assert.Equal("0123456789(-)/\\,ABCDEFGHIJKLMNWTP;!#* {}@.&+", server.RemoteServer.ValidFaxCharacters);
            // Logging in needs the native rfapi32 password functions, which this machine lacks.
            Assert.Throws<DllNotFoundException>(() => server.OpenConnection(true));
            Assert.Equal(0u, server.UiServerVersion);
        }

        [Fact]
        public void UsersCallReachesServerDatabaseCode()
        {
            Assert.Throws<SqlException>(() => NewServer().LoadUsers("", "", "", "", "", "", "UserID", 0, 20, 0));
        }

        [Fact]
        public void DocumentCallsReachServerDatabaseCode()
        {
            Server server = NewServer();
            Assert.Throws<SqlException>(() => server.LoadDocument(1));
            Assert.Throws<SqlException>(() => server.CountDocuments(new Documents.Filter()));
        }

        [Fact]
        public void StatisticsCallReachesServerDatabaseCode()
        {
            IStat stat = new Stat();
            stat.OpenConnection("127.0.0.1", "ADMIN", "secret");
            Assert.Throws<SqlException>(() => stat.Setup("Pages", "Pages sent", 3600, false, ""));
        }

        /// <summary>
        /// A Document reads its row by the column names of the Documents query, in both of its select
        /// lists (server builds below 2658 and from 2658). The document's row is set directly, since
        /// the constructor loads the owner and files from a database.
        /// </summary>
        [Fact]
        public void DocumentReadsTheDocumentsQueryColumns()
        {
            const BindingFlags member = BindingFlags.NonPublic | BindingFlags.Instance;
            foreach (uint build in new uint[] { 2657, 2658 })
            {
                var server = (Server)FormatterServices.GetUninitializedObject(typeof(Server));
                typeof(Server).GetField("m_uiServerVersion", member).SetValue(server, build);
                var documents = (Documents)FormatterServices.GetUninitializedObject(typeof(Documents));
                typeof(ApiBase).GetField("m_server", member).SetValue(documents, server);
                var table = new DataTable();
                foreach (string field in (string[])typeof(Documents).GetMethod("GetSelectionFields", member).Invoke(documents, null))
                    table.Columns.Add(Regex.Match(field, @"\w+$").Value);
                for (int i = 1; i <= 2; i++)
                {
                    DataRow row = table.Rows.Add();
                    row["OwnerID"] = 100 * i; row["DocFileDBA"] = 200 * i; row["Flags"] = 0x10 * i; row["FRFlags2"] = 0x100 * i;
                    row["FolderIndex"] = 3 * i; row["Status"] = 10 + i; row["ToName"] = "Name" + i; row["ToCompany"] = "Company" + i;
                    var doc = (Document)FormatterServices.GetUninitializedObject(typeof(Document));
                    typeof(ApiBaseRow).GetField("m_row", member).SetValue(doc, row);
                    Assert.Equal(new object[] { 100 * i, 200 * i, (Document.DocumentFlags)(0x10UL * (ulong)i | 0x100UL * (ulong)i << 32),
                        3 * i, (RFApi32.FAXSTAT)(10 + i), "Name" + i, "Company" + i },
                        new object[] { doc.OwnerID, doc.DocFileDBA, doc.Flags, doc.FolderIndex, doc.Status, doc.ToName, doc.ToCompany });
                }
            }
        }

        /// <summary>
        /// Column members are read by name (ToString) as SQL and DataRow column names: a member added under a
        /// new name must not share its value with a differently spelled one, or ToString may give the other name.
        /// </summary>
        [Fact]
        public void ColumnNamesRoundTrip()
        {
            foreach (Type t in typeof(Column).GetNestedTypes())
            {
                if (!t.IsEnum) continue;
                foreach (string name in Enum.GetNames(t))
                    Assert.Equal(name.ToLowerInvariant(), Enum.Parse(t, name).ToString().ToLowerInvariant());
            }
        }

        /// <summary>
        /// A history template's backslash or tilde that starts no known code is copied as it is
        /// (the expansion runs on a pool thread, so a loop that never ends fails the wait).
        /// </summary>
        [Fact]
        public void HistoryDetailCopiesUnknownCodes()
        {
            foreach (string template in new[] { "Saved to C:\\Faxes", "Pages 1 ~ 3" })
            {
                var history = (HistoryGeneric)FormatterServices.GetUninitializedObject(typeof(HistoryGeneric));
                typeof(HistoryGeneric).GetField("m_detailMsg", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(history, template);
                var details = System.Threading.Tasks.Task.Run(() => history.DetailMessage);
                Assert.True(details.Wait(5000), template);
                Assert.Equal(template, details.Result);
            }
        }

        /// <summary>
        /// A caller's file name names a file of the logical folder (or of the temp folder that rfapi files
        /// pass through), never one outside it: a rooted name is neither read nor overwritten.
        /// </summary>
        [Fact]
        public void FileNamesStayInsideTheirFolder()
        {
            Server server = NewServer();
            string name = Guid.NewGuid().ToString("N") + ".txt", folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string outside = Path.Combine(folder, name);
            Directory.CreateDirectory(folder);
            System.IO.File.WriteAllText(outside, "kept");
            byte[] read = null;
            try { read = server.RemoteServer.LoadFile(null, outside, LogicalDirectory.Root); } catch (IOException) { }
            Assert.Null(read);
            foreach (LogicalDirectory dir in new[] { LogicalDirectory.Root, LogicalDirectory.CmdData })
                try { server.RemoteServer.SaveFile(null, new byte[] { 1 }, outside, dir); } catch (Exception) { }
            Assert.Equal("kept", System.IO.File.ReadAllText(outside));
            Directory.Delete(folder, true);
            System.IO.File.Delete(Path.Combine(Path.GetTempPath(), name));
        }

        /// <summary>
        /// A delegate without the right to approve documents may not disapprove one either.
        /// </summary>
        [Fact]
        public void DisapproveDemandsTheApprovalRight()
        {
            const BindingFlags member = BindingFlags.NonPublic | BindingFlags.Instance;
            var ci = new ConnectionInfo("127.0.0.1", CultureInfo.InvariantCulture, RemotingServerFixture.Port, "ASSISTANT", "secret");
            var delegation = new DataTable();
            delegation.Columns.Add("MiscPermissions", typeof(long));
            delegation.Rows.Add(0L);
            typeof(ConnectionInfo).GetField("m_tblDelegate", member).SetValue(ci, delegation);
            var doc = (Document)FormatterServices.GetUninitializedObject(typeof(Document));
            typeof(ApiBase).GetField("m_server", member).SetValue(doc, new Server(ci));
            Assert.Throws<NoDelegateAuthorityException>(() => doc.Disapprove("Wrong number"));
        }

        [Fact]
        public void CombineFaxInfoListRemovesTheGivenEntry()
        {
            var list = new CombineFaxInfoList();
            CombineFaxInfo first = new CombineFaxInfo(3) { DocumentHandle = 1 }, second = new CombineFaxInfo(3) { DocumentHandle = 2 };
            list.Add(first);
            list.Add(second);
            list.Remove(second);
            Assert.Equal(1, list.Count);
            Assert.Same(first, list[0]);
        }

        /// <summary>
        /// A contacts filter with other phonebooks keeps the owner's contacts or the published contacts of those phonebooks;
        /// a fax number filter keeps to the owner's contacts.
        /// </summary>
        [Fact]
        public void ContactsFilterKeepsEachConditionWhole()
        {
            SqlCapture capture;
            Server server = SqlCapture.NewServer(out capture);
            var table = new DataTable();
            foreach (string name in new[] { "OtherPBID_", "OtherPBPass_" })
                for (int i = 0; i < 4; i++)
                    table.Columns.Add(name + i);
            var filter = new Contacts.Filter { OwnerID = "ME" };
            filter.SetOtherPhonebooks(new User(server, server, table.Rows.Add("BOSS")));
            Load<Contacts>(server, server, filter);
            Assert.Equal("(OwnerHandle = dbo.fnUserHandleFromID('ME') OR (OwnerHandle = dbo.fnUserHandleFromID('BOSS') AND Flags & 2 != 0))", capture.Sql);
            Load<Contacts>(server, server, new Contacts.Filter { OwnerID = "ME", FaxNumber = "555" });
            Assert.Equal("OwnerHandle = dbo.fnUserHandleFromID('ME') AND (PrimaryFax LIKE '%555%' OR SecondaryFax LIKE '%555%')", capture.Sql);
        }

        /// <summary>
        /// A user without a cover sheet of their own and without a group has no cover sheet name.
        /// </summary>
        [Fact]
        public void CoverModelNameOfUserWithoutGroup()
        {
            var table = new DataTable();
            table.Columns.Add("FCSModelName");
            table.Columns.Add("GroupID", typeof(int));
            Server server = NewServer();
            Assert.Equal("", new User(server, server, table.Rows.Add("", 0)).CoverModelName);
        }

        /// <summary>
        /// A user loaded with encrypted phonebook passwords and saved, twice, after another change keeps them as loaded.
        /// </summary>
        [Fact]
        public void SavedUserKeepsItsEncryptedPhonebookPasswords()
        {
            SqlCapture capture;
            Server server = SqlCapture.NewServer(out capture);
            var users = Load<Users>(server, server, false);
            users.Table = new DataTable();
            foreach (string name in new[] { "UserName", "OtherPBPass_0", "OtherPBPass_1", "OtherPBPass_2", "OtherPBPass_3" })
                users.Table.Columns.Add(name);
            var user = new User(server, users, users.Table.Rows.Add("Ann", "1A21B4", "2C7", "", null));
            users.Table.AcceptChanges();
            user.UserName = "Anne";
            user.UpdateParent();
            user.UpdateParent();
            Assert.Equal(new[] { "1A21B4", "2C7", "", "" },
                new[] { user.OtherPhonebookPassword1, user.OtherPhonebookPassword2, user.OtherPhonebookPassword3, user.OtherPhonebookPassword4 });
        }

        /// <summary>
        /// A new documents filter compares the creation time with a database date in server time.
        /// </summary>
        [Fact]
        public void NewDocsFilterComparesCreationTimeWithADatabaseDate()
        {
            SqlCapture capture;
            Server server = SqlCapture.NewServer(out capture);
            DateTime start = new DateTime(2026, 3, 2, 9, 5, 3), db = server.LocalTimeToDBTime(start);
            Load<NewDocs>(server, server, new NewDocs.Filter { StartTime = start });
            Assert.Equal(string.Format("(CreationTime >= CONVERT(DATETIME, '{0:yyyy-M-d H:m:s}', 120))", db), capture.Sql);
        }

        /// <summary>
        /// A collection's New gives a row of its own kind, ready to be populated and created.
        /// </summary>
        [Fact]
        public void NewGivesTheCollectionsRow()
        {
            SqlCapture capture;
            Server server = SqlCapture.NewServer(out capture);
            Assert.IsType<WelleTec.Api.Client.Group>((object)Load<Groups>(server, server).New());
            Assert.IsType<LibraryDocument>((object)server.GetEmptyLibraryDocumentsCollection().New());
            Assert.IsType<Printer>((object)Load<Printers>(server, server).New());
        }

        /// <summary>
        /// A later page of a list sorted by a computed column leaves out the rows of the earlier pages, read from
        /// the derived table that the sort column is computed in.
        /// </summary>
        [Fact]
        public void LaterPageSortedByComputedColumnSkipsEarlierRows()
        {
            SqlCapture capture;
            Server server = SqlCapture.NewServer(out capture);
            Load<Groups>(server, server, "Members DESC", 20, 20, 0);
            Assert.Contains("Groups.handle NOT IN (SELECT TOP 20 Groups.handle From (Select *, dbo.fnGetUserCountForGroup(Groups.handle) As Members From Groups) Groups ", capture.Sql);
        }

        /// <summary>
        /// A login user without a group can look up a library document.
        /// </summary>
        [Fact]
        public void LibraryDocumentOfLoginUserWithoutGroup()
        {
            SqlCapture capture;
            Server server = SqlCapture.NewServer(out capture);
            var table = new DataTable();
            table.Columns.Add("UserID");
            table.Columns.Add("GroupID", typeof(int));
            typeof(ConnectionInfo).GetMethod("SetLoginUser", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(server.ConnectionInfo, new object[] { new User(server, server, table.Rows.Add("ADMIN", 0)), false });
            Assert.Null(server.LoadLibraryDocument("FORM1"));
        }

        /// <summary>
        /// A document whose To name is a database null asks for its status text with an empty name.
        /// </summary>
        [Fact]
        public void StatusOfDocumentWithoutToName()
        {
            SqlCapture capture;
            Server server = SqlCapture.NewServer(out capture);
            var table = new DataTable();
            foreach (string name in new[] { "Flags", "Status", "ErrorCode", "PagesInFront", "FRFlags2" })
                table.Columns.Add(name, typeof(int));
            table.Columns.Add("ToName");
            const BindingFlags member = BindingFlags.NonPublic | BindingFlags.Instance;
            var doc = (Document)FormatterServices.GetUninitializedObject(typeof(Document));
            typeof(ApiBase).GetField("m_server", member).SetValue(doc, server);
            typeof(ApiBaseRow).GetField("m_row", member).SetValue(doc, table.Rows.Add(0, 0, 0, 0, 0, DBNull.Value));
            Assert.Equal("", doc.GetStatusString());
        }
    }
}
