/*
 * Holds one client session with the fax server. It keeps the ConnectionInfo passed in, a remoting
 * proxy built on first use that each remote call here goes through, the server version once read,
 * and a table of required fields filled on first use. OpenConnection loads the login and
 * impersonation users into the ConnectionInfo, and the permission checks read them back from
 * there. Each loader builds a client collection with this Server as both connection and parent.
 * The single-item loaders return the first row, or null when there is none. Times are converted
 * with the ConnectionInfo's time zone, and the database side is UTC.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Runtime.Remoting;
using WelleTec.Api.Common;
using WelleTec.Tools.Diagnostics;
using static WelleTec.Api.Common.RFApi32;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// A client session with a WelleTec server: the connection information, the remoting server
	/// object (WelleTec.Api.Remoting.Server, "Api.rem"), the login and the object loaders.
	/// </summary>
	public class Server
	{
		/// <summary>
		/// There is one trace instance for all Server objects; OpenConnection and PurgeDocuments
		/// log their failures to it.
		/// </summary>
		internal static readonly EzTrace trace = new EzTrace("WelleTec.Api.Client", "WelleTec API Client");

		/// <summary>Which sending paths a field is required for.</summary>
		[Flags]
		public enum RequiredFieldFlags { NONE = 0, Fax = 0x1, SendFax = 0x2 }

		/// <summary>Fields that can be required when sending.</summary>
		public enum RequiredFieldNames { SenderFromName, SenderGeneralFaxNum, SenderPersonalFaxNum, SenderPersonalVoiceNum, ToName, ToCompany, ToVoice, Bi1, Bi2 }

		/// <summary>
		/// This is the caller's own ConnectionInfo object. OpenConnection and SharedGuid write
		/// GUIDs, authentication state and users into it, so the caller sees those changes.
		/// </summary>
		readonly ConnectionInfo m_ci;
		/// <summary>
		/// The remoting proxy is null until RemoteServer first builds it, and null again after
		/// CloseConnection.
		/// </summary>
		WelleTec.Api.Remoting.Server m_remote;
		/// <summary>
		/// Holds the build number from the last successful SetServerVersion, or 0 if none has
		/// succeeded.
		/// </summary>
		uint m_uiServerVersion;
		/// <summary>
		/// Built on the first RequiredFields access and then kept, so changes made to its entries
		/// persist across reads.
		/// </summary>
		Hashtable m_requiredFields;

		public Server(ConnectionInfo ci)
		{
			m_ci = ci;
		}

		/// <summary>
		/// Takes the current UI culture for the session. The server name can still be empty here,
		/// but RemoteServer throws if it is empty when first used.
		/// </summary>
		public Server(string strServerName, string strUserID, string strPassword)
			: this(new ConnectionInfo(strServerName, CultureInfo.CurrentUICulture, strUserID, strPassword))
		{
		}

		public ConnectionInfo ConnectionInfo
		{
			get { return m_ci; }
		}

		/// <summary>
		/// The remoting server object at {Formatter}://{ServerName}:{Port}/WelleTec.Api.Remoting/Api.rem.
		/// </summary>
		public WelleTec.Api.Remoting.Server RemoteServer
		{
			get
			{
				// The URI is fixed when the proxy is built. Changing the server name, port or
				// formatter in the ConnectionInfo takes effect only after CloseConnection clears
				// the proxy.
				if (m_remote == null)
				{
					if (string.IsNullOrEmpty(m_ci.ServerName))
						throw new ArgumentException("The server name is empty.", "ServerName");
					string strUri = string.Format("{0}://{1}:{2}/WelleTec.Api.Remoting/Api.rem", m_ci.Formatter, m_ci.ServerName, m_ci.Port);
					// Activator.GetObject only builds a proxy for the well-known object at that
					// URI. A server that cannot be reached shows up on the first call through the
					// proxy, not here.
					m_remote = (WelleTec.Api.Remoting.Server)Activator.GetObject(typeof(WelleTec.Api.Remoting.Server), strUri);
				}
				return m_remote;
			}
		}

		#region Connection

		public void OpenConnection()
		{
			OpenConnection(false);
		}

		/// <summary>
		/// Connects and logs in: reads the server's GUIDs (and with bReadVersion its version first,
		/// which stays set when the login fails), checks the password unless the connection is
		/// already authenticated or uses Windows authentication, and loads the login and
		/// impersonation users.
		/// </summary>
		public void OpenConnection(bool bReadVersion)
		{
			try
			{
				// Read first so that UiServerVersion is set even if a later step throws.
				if (bReadVersion)
					SetServerVersion();
				// Both GUIDs are read again on every open, so reopening after CloseConnection
				// refreshes them.
				m_ci.SharedGuid = RemoteServer.SharedGuid;
				m_ci.NodeGuid = RemoteServer.NodeGuid;

				// The authenticated state lives in the ConnectionInfo, and CloseConnection does
				// not clear it. Reopening an already authenticated connection therefore skips the
				// password check.
				if (!m_ci.ConnectionAuthenticated && !m_ci.UseNTAuthorization)
				{
					// The password is sent encrypted with the key from the local native library. A
					// false result, rather than an exception, means the credentials were rejected.
					if (!RemoteServer.VerifyUser(m_ci.CallerInfo, m_ci.LoginUserID, strEncrypt(m_ci.LoginPassword, GetEncryptionKey())))
						throw new UserNotAuthenticatedException();
					m_ci.SetConnectionAuthenticated(true);
				}

				// The login user is loaded on every path, including Windows authentication and an
				// already authenticated connection. If no user matches, UserDoesNotExistException
				// is thrown.
				User login = LoadUser(m_ci.LoginUserID);
				if (login == null)
					throw new UserDoesNotExistException();
				m_ci.SetLoginUser(login, false);

				// A separate impersonation user is loaded only when impersonation is on and its ID
				// differs from the login ID. The comparison is case-sensitive, because string !=
				// is ordinal.
				if (m_ci.UseImpersonation && m_ci.ImpersonationUserID != m_ci.LoginUserID)
				{
					User imp = LoadUser(m_ci.ImpersonationUserID);
					if (imp == null)
						throw new UserDoesNotExistException();
					m_ci.SetLoginUser(imp, true);
				}
			}
			catch (Exception e)
			{
				// Every failure, including the authentication exceptions above, is traced and then
				// rethrown with its original stack.
				trace.Error("Opening the connection to " + m_ci.ServerName, e);
				throw;
			}
		}

		public void CloseConnection()
		{
			// Only drops the proxy. The ConnectionInfo keeps its GUIDs, users and authenticated
			// state, and the next remote call builds a new proxy.
			m_remote = null;
		}

		/// <summary>
		/// The server's shared (cluster) GUID.
		/// </summary>
		public Guid SharedGuid
		{
			get
			{
				// Asks the server only while the stored value is null or empty. An empty answer
				// stays empty and is asked for again on the next read.
				if (string.IsNullOrEmpty(m_ci.SharedGuid))
					m_ci.SharedGuid = RemoteServer.SharedGuid;
				// An empty value gives Guid.Empty. Any other text goes to the Guid constructor,
				// which throws if the text is not in a GUID format.
				return string.IsNullOrEmpty(m_ci.SharedGuid) ? Guid.Empty : new Guid(m_ci.SharedGuid);
			}
		}

		/// <summary>
		/// The server's build number, 0 until read.
		/// </summary>
		public uint UiServerVersion
		{
			get { return m_uiServerVersion; }
		}

		public uint SetServerVersion()
		{
			RFVERSION vi = new RFVERSION();
			// Only the build field of the version is kept. On a false result the previous number
			// stays and is returned, which is 0 if none was ever read.
			if (RemoteServer.GetVersionInfo(m_ci.CallerInfo, m_ci.ServerName, ref vi, false))
				m_uiServerVersion = vi.build;
			return m_uiServerVersion;
		}

		public WelleTecActivatedFeatures GetActivatedFeatures()
		{
			return (WelleTecActivatedFeatures)RemoteServer.GetActivatedFeatures(m_ci.CallerInfo);
		}

		public string GetStatus(ushort usStatus, ushort usErrorCode, uint ulFlags, uint ulSendDateTime, ushort usPagesInFront, uint ulFlags2, string strToName, ref STATUS_TYPE statustype)
		{
			return RemoteServer.GetStatus(m_ci.CallerInfo, usStatus, usErrorCode, ulFlags, ulSendDateTime, usPagesInFront, ulFlags2, strToName, ref statustype);
		}

		/// <summary>
		/// The fields required when sending, by name (none is required unless set here).
		/// </summary>
		public Hashtable RequiredFields
		{
			get
			{
				// Each RequiredFieldNames value gets an entry with no flags, keyed by the boxed
				// enum value. Lookups must use the enum; its name as a string will not match.
				if (m_requiredFields == null)
				{
					m_requiredFields = new Hashtable();
					foreach (RequiredFieldNames name in Enum.GetValues(typeof(RequiredFieldNames)))
						m_requiredFields[name] = new RequiredFieldInfo(name, RequiredFieldFlags.NONE);
				}
				return m_requiredFields;
			}
		}

		#endregion

		#region Times

		/// <summary>The database keeps times in UTC.</summary>
		public DateTime DBTimeToLocalTime(DateTime dt)
		{
			// Both directions use the TimeZone held by the ConnectionInfo.
			return m_ci.TimeZone.ToLocalTime(dt);
		}

		public DateTime LocalTimeToDBTime(DateTime dt)
		{
			return m_ci.TimeZone.ToUniversalTime(dt);
		}

		/// <summary>Seconds since 1970-01-01 UTC.</summary>
		public long LocalTimeToCTime(DateTime dt)
		{
			// The local time is first taken to UTC, then the 1970 epoch is subtracted and the
			// fractional seconds are cut off. For example, a time that converts to 1970-01-01
			// 00:01:30.7 UTC gives 90.
			return (long)(LocalTimeToDBTime(dt) - new DateTime(1970, 1, 1)).TotalSeconds;
		}

		#endregion

		#region Permissions

		User ImpersonationUser
		{
			get { return m_ci.ImpersonationUser; }
		}

		/// <summary>
		/// The handle of the user the session acts for.
		/// </summary>
		public int OwnerHandle
		{
			// LoadFolders and GetNextViewID scope their queries by this handle of the user the
			// session acts for.
			get { return ImpersonationUser.handle; }
		}

		static void Demand(bool bAllowed, string strWhat)
		{
			if (!bAllowed)
				throw new NoDelegateAuthorityException("The delegate does not have the permission " + strWhat + ".");
		}

		// A session acting for itself has every permission; a delegate has those of its delegation.
		public void DemandReadPermission(DLGPERM_R perm)
		{
			Delegate d = m_ci.ConnectionDelegate;
			// Every requested bit must be granted. Asking for 0x5 (view plus print) from a
			// delegation holding only 0x1 gives 0x1 & 0x5 = 0x1, which is not 0x5, so it throws.
			Demand(d == null || (d.ReadPermissions & perm) == perm, perm.ToString());
		}

		public void DemandWritePermission(DLGPERM_W perm)
		{
			Delegate d = m_ci.ConnectionDelegate;
			Demand(d == null || (d.WritePermissions & perm) == perm, perm.ToString());
		}

		public void DemandDeletePermission(DLGPERM_D perm)
		{
			Delegate d = m_ci.ConnectionDelegate;
			Demand(d == null || (d.DeletePermissions & perm) == perm, perm.ToString());
		}

		public void DemandMiscPermission(DLGPERM_M perm)
		{
			Delegate d = m_ci.ConnectionDelegate;
			Demand(d == null || (d.MiscPermissions & perm) == perm, perm.ToString());
		}

		public void DemandOption(User.Options option)
		{
			// Options are checked on the user the session acts for. DemandAdmin and DemandPrivacy
			// instead use the login user's administrator flag.
			if (!ImpersonationUser.CheckOption(option))
				throw new UserOptionException("The user does not have the option " + option + ".");
		}

		/// <summary>
		/// Only the owner, the user the session acts for or an administrator sees a user's items.
		/// </summary>
		public void DemandPrivacy(string strOwnerUserID)
		{
			// The owner ID is compared case-insensitively with the acting user's ID, so "ABC"
			// matches "abc". If they differ, only an administrator login passes.
			if (string.Compare(strOwnerUserID, ImpersonationUser.UserID, true) != 0 && !m_ci.LoginUser.IsAdministrator)
				throw new PrivacyViolationException("The items of user " + strOwnerUserID + " are private.");
		}

		public void DemandAdmin()
		{
			if (!m_ci.LoginUser.IsAdministrator)
				throw new AdminRequiredException();
		}

		#endregion

		#region Loaders

		public DataTable CustomFill(string strSelect, string strTable)
		{
			return RemoteServer.SqlFill(m_ci.CallerInfo, strSelect, strTable);
		}

		public Globalization LoadGlobalization(string strNamespace, bool bAutoAdd)
		{
			return new Globalization(this, this, strNamespace, bAutoAdd);
		}

		public User LoadUser(int handle)
		{
			Users users = new Users(this, this, handle);
			return users.Count > 0 ? users[0] : null;
		}

		public User LoadUser(string strUserID)
		{
			Users users = new Users(this, this, strUserID);
			return users.Count > 0 ? users[0] : null;
		}

		public Users LoadUsers(string IDFilter, string NameFilter, string FaxFilter, string EmailFilter, string VoiceFilter, string strGeneralFilter, string OrderBy, int startRecord, int maxRecords, int maxRecordCount)
		{
			return new Users(this, this, IDFilter, NameFilter, FaxFilter, EmailFilter, VoiceFilter, strGeneralFilter, OrderBy, startRecord, maxRecords, maxRecordCount);
		}

		public Group LoadGroup(int handle)
		{
			Groups groups = new Groups(this, this, handle);
			return groups.Count > 0 ? groups[0] : null;
		}

		public Delegate LoadDelegate(string strDelegatorID, string strDelegateeID)
		{
			Delegates delegates = new Delegates(this, this, strDelegatorID, strDelegateeID);
			return delegates.Count > 0 ? delegates[0] : null;
		}

		public Document LoadDocument(int handle)
		{
			Documents documents = new Documents(this, this, handle);
			return documents.Count > 0 ? documents[0] : null;
		}

		public Documents LoadDocuments(Documents.Filter filter)
		{
			return new Documents(this, this, filter);
		}

		public int CountDocuments(Documents.Filter filter)
		{
			Documents.Filter count = filter.Clone();
			count.bJustCount = true;
			// Counts through a clone of the filter with bJustCount set, and reads TotalCount
			// instead of the rows.
			return new Documents(this, this, count).TotalCount;
		}

		/// <summary>
		/// Purges the documents the filter selects; returns how many were purged.
		/// </summary>
		public int PurgeDocuments(Documents.Filter filter, bool bContinueOnError)
		{
			int iPurged = 0;
			// The documents are loaded once before purging starts. Each one is purged by its own
			// remote call, so a failure affects only that document's purge.
			foreach (Document doc in LoadDocuments(filter))
			{
				try
				{
					RemoteServer.PurgeDocument(m_ci.CallerInfo, doc.handle);
					// Only successful purges are counted. With five documents, the second failing
					// and bContinueOnError true, the result is 4. With it false, the exception
					// propagates after the first document was already purged.
					iPurged++;
				}
				catch (Exception e)
				{
					trace.Error("Purging document " + doc.handle, e);
					if (!bContinueOnError)
						throw;
				}
			}
			return iPurged;
		}

		public Folders LoadFolders()
		{
			return new Folders(this, this, OwnerHandle);
		}

		public Form LoadForm(int iFormNum)
		{
			// FTNum is compared as a bare number, giving for example FTNum = 7.
			Forms forms = new Forms(this, this, FormatEqual(Column.Forms.FTNum, iFormNum.ToString()));
			return forms.Count > 0 ? forms[0] : null;
		}

		public Form LoadForm(string strCode)
		{
			// The code is quoted with any inner quotes doubled, so A'B becomes FTCode = 'A''B'. A
			// null code throws in Replace.
			Forms forms = new Forms(this, this, FormatEqual(Column.Forms.FTCode, "'" + strCode.Replace("'", "''") + "'"));
			return forms.Count > 0 ? forms[0] : null;
		}

		public Forms LoadForms()
		{
			return new Forms(this, this, null);
		}

		static string FormatEqual(Enum col, string strValue)
		{
			// The enum value is turned into text by its name, so Column.Forms.FTNum gives FTNum.
			return col + " = " + strValue;
		}

		public CoverSheets LoadCoverSheets()
		{
			return new CoverSheets(this, this);
		}

		public LibraryDocument LoadLibraryDocument(string strID)
		{
			LibraryDocuments docs = new LibraryDocuments(this, this, strID);
			return docs.Count > 0 ? docs[0] : null;
		}

		public LibraryDocuments LoadLibraryDocuments(string IDFilter, string DescriptionFilter, GFLAG flags, GFLAG published, string OrderBy, int startRecord, int maxRecords, int maxRecordCount)
		{
			return new LibraryDocuments(this, this, IDFilter, DescriptionFilter, flags, published, OrderBy, startRecord, maxRecords, maxRecordCount);
		}

		public LibraryDocuments GetEmptyLibraryDocumentsCollection()
		{
			return new LibraryDocuments(this, this);
		}

		public BillingCodes LoadBillingCodes(string BillingCode1Filter, string BillingCode2Filter, string DescriptionFilter, string OrderBy, int startRecord, int maxRecords, int maxRecordCount)
		{
			return new BillingCodes(this, this, BillingCode1Filter, BillingCode2Filter, DescriptionFilter, OrderBy, startRecord, maxRecords, maxRecordCount);
		}

		public BillingCodes LoadBillingCodes(string BillingCode1Filter, string BillingCode2Filter, string DescriptionFilter, string OrderBy, int startRecord, int maxRecords, out int recordCount)
		{
			// Passes 0 as maxRecordCount and returns the collection's TotalCount through the out
			// parameter.
			BillingCodes codes = LoadBillingCodes(BillingCode1Filter, BillingCode2Filter, DescriptionFilter, OrderBy, startRecord, maxRecords, 0);
			recordCount = codes.TotalCount;
			return codes;
		}

		public int DeleteBillingCodes(string BillingCode1Filter, string BillingCode2Filter, string DescriptionFilter)
		{
			return new BillingCodes(this, this).Delete(BillingCode1Filter, BillingCode2Filter, DescriptionFilter);
		}

		/// <summary>The billing field captions of the server's Configuration table.</summary>
		public string BillingDescription1
		{
			get { return ReadConfiguration(Column.Configuration.BillDesc1); }
		}

		public string BillingDescription2
		{
			get { return ReadConfiguration(Column.Configuration.BillDesc2); }
		}

		string ReadConfiguration(Column.Configuration col)
		{
			// Each caption read fetches the whole Configuration table again and uses only its
			// first row. A table with no rows gives an empty string.
			DataTable t = RemoteServer.SqlFill(m_ci.CallerInfo, "SELECT * FROM Configuration", SqlTable.Configuration);
			return t.Rows.Count > 0 ? ApiBaseRow.get_strProp(t.Rows[0], col) : string.Empty;
		}

		public WorkRequests LoadWorkRequests(REQUESTS BaseRequestTypes, string OrderBy, int startRecord, int maxRecords, int maxRecordCount)
		{
			return new WorkRequests(this, this, BaseRequestTypes, OrderBy, startRecord, maxRecords, maxRecordCount);
		}

		public int DeleteWorkRequests(REQUESTS BaseRequestTypes)
		{
			return new WorkRequests(this, this).Delete(BaseRequestTypes);
		}

		// Orphans: DocFiles no document uses, Notes no document uses.
		const string c_OrphanedDocFiles = "handle NOT IN (SELECT DocFileDBA FROM Documents WHERE DocFileDBA IS NOT NULL)";
		/// <summary>
		/// The IS NOT NULL filters matter here. In SQL, NOT IN over a list that holds a NULL is
		/// never true. Without them, no row would count as orphaned once any document had no file
		/// or note.
		/// </summary>
		const string c_OrphanedNotes = "handle NOT IN (SELECT NoteDBA FROM Documents WHERE NoteDBA IS NOT NULL)";

		public DocFiles LoadOrphanedDocFiles()
		{
			return new DocFiles(this, this, c_OrphanedDocFiles);
		}

		public Notes LoadOrphanedNotes()
		{
			return new Notes(this, this, c_OrphanedNotes);
		}

		public int PurgeOrphanedDocFiles()
		{
			// Deletes with the same conditions the loaders select with, so LoadOrphanedDocFiles
			// and LoadOrphanedNotes show what these calls remove.
			return RemoteServer.SqlDelete(m_ci.CallerInfo, SqlTable.DocFiles, c_OrphanedDocFiles);
		}

		public int PurgeOrphanedNotes()
		{
			return RemoteServer.SqlDelete(m_ci.CallerInfo, SqlTable.Notes, c_OrphanedNotes);
		}

		/// <summary>
		/// The next free view ID of the user the session acts for.
		/// </summary>
		public ulong GetNextViewID()
		{
			// Returns one above the acting user's highest view ID. ISNULL turns the MAX of no rows
			// into 0, so a user with no views gets 1, and views 1, 2 and 5 give 6.
			object o = RemoteServer.ExecuteScalar(m_ci.CallerInfo, string.Format(
				"SELECT ISNULL(MAX({0}), 0) + 1 FROM {1} WHERE {2} = {3}",
				Column.UserViews.ID, SqlTable.UserViews, Column.UserViews.Owner, OwnerHandle));
			// Convert.ToUInt64 accepts whichever numeric type the server returns for the scalar.
			return Convert.ToUInt64(o);
		}

		#endregion
	}
}
