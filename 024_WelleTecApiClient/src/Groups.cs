/*
 * Exposes rows of the Groups table as Group objects. Each constructor runs one query through the
 * base table class before any row is read: schema only, a single group by handle or GroupID, a
 * paged list, a sorted paged list, or a list filtered by ID and administrator. The indexer wraps
 * the loaded rows, New creates a blank Group tied to the same server, and GetSelectionFields adds
 * a computed Members count to every select.
 */
using System;
using System.Collections;

using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
	#region ·- Public class Groups 
	
	public class Groups : ApiBaseTable
	{
		#region ·- Constructors 
		
		/// <summary>
		/// Requests only the Groups schema and runs no select.
		/// </summary>
		internal Groups(Server ServerConnection, Object Parent) : base(ServerConnection, Parent)
		{
			// discover data...
			GetSchema(SqlTable.Groups);
		}

		internal Groups(Server ServerConnection, Object Parent, int GroupHandle) : base(ServerConnection, Parent)
		{
			ExecSelect(SqlTable.Groups, FormatParamEqual(SqlColumn.handle, GroupHandle));
		}

		internal Groups(Server ServerConnection, Object Parent, int startRecord, int maxRecords, int maxRecordCount) : base(ServerConnection, Parent)
		{
			ExecSelect(SqlTable.Groups, new string[] {}, startRecord, maxRecords, maxRecordCount);
		}

		/// <summary>
		/// Members is a computed column, so sorting on it passes the function call as the custom
		/// sort column. For example, sortBy "Members DESC" splits to "Members". sortBy must not be
		/// null here, unlike OrderBy below, which is checked first.
		/// </summary>
		internal Groups(Server ServerConnection, Object Parent, string sortBy, int startRecord, int maxRecords, int maxRecordCount) : base(ServerConnection, Parent)
		{
			string customSortColumn;
			// not presently in a full query
			if (sortBy.Split(' ')[0] == "Members")
				customSortColumn = "dbo.fnGetUserCountForGroup(Groups.handle)";
			else
				customSortColumn = String.Empty;
			ExecSelect(SqlTable.Groups, new string[] {}, sortBy, customSortColumn, startRecord, maxRecords, maxRecordCount);
		}

		internal Groups(Server ServerConnection, Object Parent, string GroupID) : base(ServerConnection, Parent)
		{
			ExecSelect(SqlTable.Groups, FormatParamEqual(Column.Groups.GroupID, GroupID));
		}

		internal Groups(Server ServerConnection, Object Parent, string IDFilter, string AdminFilter, string AltAdminFilter, string GeneralFilter, string OrderBy, int startRecord, int maxRecords, int maxRecordCount) : base(ServerConnection, Parent)
		{
			// Each non-empty filter adds one condition. If every filter is empty, the list stays
			// empty and the select is paged but unfiltered.
			ArrayList al = new ArrayList();
			if (!String.IsNullOrEmpty(IDFilter))
				al.Add(FormatParamLike(SqlColumn.GroupID, IDFilter));
			// With both admin filters, one condition matches any group member or the Admin or
			// AltAdmin column. The single-filter branches only accept members whose Type is
			// 'admin' or 'altadmin'. Quotes are doubled so the ID stays inside its SQL literal.
			if (!String.IsNullOrEmpty(AdminFilter) && !String.IsNullOrEmpty(AltAdminFilter))
				al.Add(String.Format("(dbo.fnUserHandleFromID('{0}') in (SELECT UserTarget FROM GroupUsers WHERE GroupOwner = Groups.handle) OR {1} = '{0}' OR {2} = '{0}')", AdminFilter.Replace("'", "''"), SqlColumn.Admin, SqlColumn.AltAdmin));
			else if (!String.IsNullOrEmpty(AdminFilter))
				al.Add(String.Format("(dbo.fnUserHandleFromID('{0}') in (SELECT UserTarget FROM GroupUsers WHERE GroupOwner = Groups.handle AND Type = 'admin') OR {1} = '{0}')", AdminFilter.Replace("'", "''"), SqlColumn.Admin));
			else if (!String.IsNullOrEmpty(AltAdminFilter))
				al.Add(String.Format("(dbo.fnUserHandleFromID('{0}') in (SELECT UserTarget FROM GroupUsers WHERE GroupOwner = Groups.handle AND Type = 'altadmin') OR {1} = '{0}')", AltAdminFilter.Replace("'", "''"), SqlColumn.AltAdmin));
			if (!String.IsNullOrEmpty(GeneralFilter))
				al.Add(GeneralFilter);
			string customSortColumn = String.Empty;
			// not presently in a full query
			if (!String.IsNullOrEmpty(OrderBy) && OrderBy.Split(' ')[0] == "Members")
				customSortColumn = "dbo.fnGetUserCountForGroup(Groups.handle)";
			ExecSelect(SqlTable.Groups, al, OrderBy, customSortColumn, startRecord, maxRecords, maxRecordCount);
		}
		
		#endregion

		#region ·- Public Properties   

		/// <summary>
		/// Builds a new Group around row Index on every access. The row lookup rejects an index
		/// that is out of range.
		/// </summary>
		public Group this[int Index]
		{
			get
			{
				return new Group(this.m_server, this, this.m_data.Rows[Index]);
			}
		}

		#endregion

		#region ·- Public Functions 

		public Group New()
		{
			return new Group(this.m_server, this);
		}
        
		#endregion

		#region ·- Public Functions implementing overrides

		/// <summary>
		/// The alias Members is the sort key the constructors check for.
		/// </summary>
		internal override string[] GetSelectionFields()
		{
			return new string[] {"Groups.*",
				"dbo.fnGetUserCountForGroup(Groups.handle) AS Members"};
		}
        
		public override Type GetContentType()
		{
			return typeof(Group);
		}


		#endregion
	}

	#endregion
}
