using System;
using System.Web;
using System.Collections;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// Class containing WelleTec User objects
	/// </summary>
	public class Users : ApiBaseTable
	{
		/// <summary>
		/// Defaults to false, so GetDefaultFilters excludes internal users unless a constructor or
		/// caller turns this on.
		/// </summary>
		private bool includeInternalUsers;

		internal Users( Server ServerConnection, object Parent, bool bGetSchema ) : base( ServerConnection, Parent )
		{
			if (bGetSchema)
			{
				GetSchema( Common.SqlTable.Users );
			}
		}

		internal Users( Server ServerConnection, object Parent, int UserHandle ) : base( ServerConnection, Parent )
		{
			// Set ahead of the select because GetDefaultFilters reads this flag and adds the
			// internal-user exclusion only while it is false; a lookup by handle should find any
			// user.
			IncludeInternalUsers = true;
			ExecSelect( Common.SqlTable.Users, FormatParamEqual( Common.Column.Users.handle, UserHandle ) );
		}

		internal Users( Server ServerConnection, object Parent, string UserID ) : base( ServerConnection, Parent )
		{
			// Same as the handle lookup: a single user requested by ID is returned even when
			// internal.
			IncludeInternalUsers = true;
			ExecSelect( Common.SqlTable.Users, FormatParamEqual( Common.Column.Users.UserID, UserID ) );
		}

		/// <summary>
		/// The array lookups leave the flag false, so internal users in the list are filtered out.
		/// </summary>
		internal Users( Server ServerConnection, object Parent, string[] UserIds ) : base( ServerConnection, Parent )
		{
			ExecSelect( Common.SqlTable.Users, FormatParamInString( Common.Column.Users.UserID, UserIds ) );
		}

		internal Users( Server ServerConnection, object Parent, int[] UserHandles ) : base( ServerConnection, Parent )
		{
			ExecSelect( Common.SqlTable.Users, FormatParamIn( Common.Column.Users.handle, UserHandles ) );
		}

		/// <summary>
		/// Gets a group of users whose primary group ID matches the given ID
		/// Note: if a recordset size limiter is applied, call 
		/// the <see cref="Server.NextRecords"/> function to get the next chunk
		/// of users, and the <see cref="Server.PreviousRecords"/> function 
		/// to get a previous chunk.
		/// </summary>
		/// <param name="ServerConnection">The WelleTec server connection</param>
		/// <param name="GroupID">The group ID to filter on</param>
		/// <param name="startRecord">Start retrieving with this record</param>
		/// <param name="maxRecords">Max number of records to retrieve</param>
		/// <param name="maxRecordCount">Number of total records in the table</param>
		internal Users(Server ServerConnection, object Parent, string GroupID, int startRecord, int maxRecords, int maxRecordCount)
			: base(ServerConnection, Parent)
		{
			// The group ID is placed inside a quoted SQL literal, so single quotes are doubled,
			// e.g. O'Neil becomes O''Neil. A null ID passes through as null.
			string safeGroupID = GroupID == null ? null : GroupID.Replace("'", "''");
			ExecSelect(Common.SqlTable.Users, FormatParam(Common.Column.Users.GroupID, "=", "dbo.fnGroupHandleFromID('{0}')", safeGroupID), startRecord, maxRecords, maxRecordCount);
		}

		internal Users( Server ServerConnection, object Parent, int startRecord, int maxRecords, int maxRecordCount ) : base( ServerConnection, Parent )
		{
			// An empty criteria array selects every row the default filters allow, one page at a
			// time.
			ExecSelect( Common.SqlTable.Users, new string[] {}, startRecord, maxRecords, maxRecordCount );
		}

		/// <summary>
		/// Get user records via a WelleTec Filter specification
		/// </summary>
		/// <param name="IDFilter">User ID filter</param>
		/// <param name="NameFilter">Name filter</param>
		/// <param name="FaxFilter">Fax ID filter</param>
		/// <param name="EmailFilter">Email filter</param>
		/// <param name="VoiceFilter">Telephone filter</param>
		/// <param name="strGeneralFilter">General filter</param>
		/// <param name="OrderBy">Order by</param>
		internal Users( Server ServerConnection, object Parent, string IDFilter, string NameFilter, string FaxFilter, string EmailFilter, string VoiceFilter, string strGeneralFilter, string OrderBy, int startRecord, int maxRecords, int maxRecordCount ) : base( ServerConnection, Parent )
		{
			// Every filter argument must be non-null because Length is read directly; an empty
			// string skips that criterion. strGeneralFilter is added verbatim as a criterion, with
			// no LIKE wrapping.
			ArrayList aFilters = new ArrayList();
			if (IDFilter.Length > 0)
				aFilters.Add(FormatParamLike(Column.Users.UserID, IDFilter));
			if (NameFilter.Length > 0)
				aFilters.Add(FormatParamLike(Column.Users.UserName, NameFilter));
			if (FaxFilter.Length > 0)
				aFilters.Add(FormatParamLike(Column.Users.STDIDNum, FaxFilter));
			if (EmailFilter.Length > 0)
				aFilters.Add(FormatParamLike(Column.Users.EmailAddr, EmailFilter));
			if (VoiceFilter.Length > 0)
				aFilters.Add(FormatParamLike(Column.Users.STFromPhone, VoiceFilter));
			if (strGeneralFilter.Length > 0)
				aFilters.Add(strGeneralFilter);
			ExecSelect(Common.SqlTable.Users, aFilters, OrderBy, string.Empty, startRecord, maxRecords, maxRecordCount);
		}

		/// <summary>
		/// Create a new user using a template
		/// </summary>
		/// <param name="strTemplateUserID">Template ID</param>
		/// <param name="strNewUserID">New user ID</param>
		/// <param name="bEnsureUnique">If set asserts user ID will be unique</param>
		internal Users( Server ServerConnection, object Parent, string strTemplateUserID, string strNewUserID, bool bEnsureUnique ) : base( ServerConnection, Parent )
		{
			// The admin check runs before any ID handling. ConformUserID may rewrite either ID in
			// place. If the new ID fails, the template ID is never checked and Table is left
			// unassigned.
			m_server.DemandAdmin();
			if ( User.ConformUserID( ref strNewUserID ) &&
				User.ConformUserID( ref strTemplateUserID ) )
				Table = m_server.RemoteServer.CreateUser( m_server.ConnectionInfo.CallerInfo, strTemplateUserID, strNewUserID, bEnsureUnique );
		}

		/// <summary>
		/// Get the user at a specific index
		/// </summary>
		public User this[int Index]
		{
			get
			{
				// Only an index at or past the row count raises LorvidexException.
				if (Index < m_data.Rows.Count)
					return new User(m_server, this, m_data.Rows[Index]);
				else
					throw new LorvidexException("User object not found");
			}
		}

		/// <summary>
		/// Return internally generated users as content
		/// </summary>
		public bool IncludeInternalUsers
		{
			get { return includeInternalUsers; }
			set { includeInternalUsers = value; }
		}

		/// <summary>
		/// List of default filters to be applied against generic list content
		/// </summary>
		internal override string [] GetDefaultFilters(SqlTable table)
		{
			// The base list may be null. The result is never null but can be empty.
			string [] list = base.GetDefaultFilters( table );
			ArrayList aList = new ArrayList();
			if ( list != null )
				aList.AddRange( list );
			if ( !includeInternalUsers )
				aList.Add( string.Format( "({0} & {1}) = 0", Column.Users.UserFlags2, 16 ) );
			return (string[])aList.ToArray(typeof(string));
		}

		/// <summary>
		/// Type of User class contained in table
		/// </summary>
		/// <returns></returns>
		public override Type GetContentType()
		{
			return typeof( Client.User );
		}

		/// <summary>
		/// Create a new (empty) User object
		/// </summary>
		/// <returns>New user</returns>
		public User New()
		{
			return new User( m_server, this );
		}

		/// <summary>
		/// Load by SID
		/// </summary>
		/// <param name="SID"></param>
		public void LoadBySid(string SID)
		{
			ExecSelect(SqlTable.Users, FormatParamEqual(Column.Users.SID, SID));
		}

		/// <summary>
		/// Load by GUID
		/// </summary>
		/// <param name="GUID"></param>
		public void LoadBySyncGuid(string GUID)
		{
			ExecSelect(SqlTable.Users, FormatParamEqual(Column.Users.SyncGuid, GUID));
		}

		/// <summary>
		/// Load by RouteInformation.
		/// Use <see cref="WelleTec.Api.Client.RoutingInformation"/> to parse response.
		/// </summary>
		/// <param name="RouteInfo"></param>
		public void LoadByRouteInfo(string RouteInfo)
		{
			ExecSelect(SqlTable.Users, FormatParamEqual(Column.Users.RouteInfo, RouteInfo));
		}
	}
}
