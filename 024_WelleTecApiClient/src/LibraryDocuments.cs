using System;

using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;

using System.Data.Common;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// Open more than one LibraryDocument inside this table object.
	/// </summary>
	public class LibraryDocuments : ApiBaseTable
	{
		#region Initializers

		/// <summary>
		/// Initializes a new instance of the <see cref="LibraryDocuments"/> class.
		/// Intended to be used within the API
		/// </summary>
		/// <param name="ServerConnection"></param>
		/// <param name="Parent"></param>
		internal LibraryDocuments(Server ServerConnection, object Parent) : base(ServerConnection, Parent) 
		{
			// Only the schema is loaded here and no rows are fetched, so the table starts empty
			// but has the right columns for adding rows.
			GetSchema(SqlTable.LibDocs);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LibraryDocuments"/> class.
		/// Intended to be used within the API
		/// </summary>
		/// <param name="ServerConnection">The server connection to use.</param>
		/// <param name="Parent">The parent object for this object.</param>
		/// <param name="LibraryDocumentHandle">The library document handle to initialize from.</param>
		internal LibraryDocuments(Server ServerConnection, object Parent, int LibraryDocumentHandle)
			: base(ServerConnection, Parent)
		{
			// Every query reads from the group-filtered source rather than the raw table, so a
			// document outside the login user's group is not found even by handle.
			ExecSelect("*", SqlTable.LibDocs, FilteredLIbDocsDataSource, new[]{FormatParamEqual(Column.LibraryDocuments.handle, LibraryDocumentHandle)}, string.Empty, string.Empty, 0, 0, 0, string.Empty);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LibraryDocuments"/> class.
		/// Intended to be used within the API
		/// </summary>
		/// <param name="ServerConnection">The server connection to use.</param>
		/// <param name="Parent">The parent object for this object.</param>
		/// <param name="LibraryDocumentId">The library document id to initialize from.</param>
		internal LibraryDocuments(Server ServerConnection, object Parent, string LibraryDocumentId)
			: base(ServerConnection, Parent)
		{
			ExecSelect("*", SqlTable.LibDocs, FilteredLIbDocsDataSource, new[]{FormatParamEqual(Column.LibraryDocuments.ObjectID, LibraryDocumentId)}, string.Empty, string.Empty, 0, 0, 0, string.Empty);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LibraryDocuments"/> class. Intended to be used
		/// within the API
		/// </summary>
		/// <param name="ServerConnection">The server connection to use.</param>
		/// <param name="Parent">The parent object for this object.</param>
		/// <param name="startRecord">The start record.</param>
		/// <param name="maxRecords">The max records.</param>
		/// <param name="maxRecordCount">The max record count.</param>
		internal LibraryDocuments(Server ServerConnection, object Parent, int startRecord, int maxRecords, int maxRecordCount)
			: base(ServerConnection, Parent)
		{
			// An empty filter array selects every document visible to the group, paged by
			// startRecord and maxRecords.
			ExecSelect("*", SqlTable.LibDocs, FilteredLIbDocsDataSource, new string[]{}, string.Empty, string.Empty, startRecord, maxRecords, maxRecordCount, string.Empty);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LibraryDocuments"/> class. Intended to be used
		/// within the API
		/// </summary>
		/// <param name="ServerConnection">The server connection to use.</param>
		/// <param name="Parent">The parent object for this object.</param>
		/// <param name="IDFilter">The ID filter.</param>
		/// <param name="DescriptionFilter">The description filter.</param>
		/// <param name="flags">The flags.</param>
		/// <param name="OrderBy">The order by.</param>
		/// <param name="startRecord">The start record.</param>
		/// <param name="maxRecords">The max records.</param>
		/// <param name="maxRecordCount">The max record count.</param>
		internal LibraryDocuments(Server ServerConnection, object Parent, string IDFilter, string DescriptionFilter, GFLAG flags, string OrderBy, int startRecord, int maxRecords, int maxRecordCount)
			: base(ServerConnection, Parent)
		{
			System.Collections.Generic.List<string> paramList = new System.Collections.Generic.List<string>();

			// An empty ID or description means no filter on that column. A null string throws
			// here, so callers must pass an empty string instead.
			if (IDFilter.Length > 0)
			{
				paramList.Add(FormatParamLike(Column.LibraryDocuments.ObjectID, IDFilter));
			}

			if (DescriptionFilter.Length > 0)
			{
				paramList.Add(FormatParamLike(Column.LibraryDocuments.Description, DescriptionFilter));
			}

			if (flags != GFLAG.GFLAG_NONE)
			{
				// Matches rows where any of the given bits is set, not all of them. Because the
				// date bits are also GFLAG values, passing them here also requires the date flag
				// itself to be set on the row.
				paramList.Add(FormatParam(Column.LibraryDocuments.Flags, "&", "{0} <> 0", ((int)flags)));
			}

            if ((flags & GFLAG.GFLAG_DATES_ACTIVE) != 0)
            {
                // The expression keeps a document when its activation flag is off or its
                // activation date is already past. For example, a document with activation set for
                // tomorrow is left out today.
                paramList.Add(string.Format("(({0} & {1} = 0) OR ({2} < {3}))", Column.LibraryDocuments.Flags, (int)GFLAG.GFLAG_DATES_ACTIVE, Column.LibraryDocuments.EmbargoDate, DBDate(DateTime.Now)));
            }

            if ((flags & GFLAG.GFLAG_DATES_EXPIRE) != 0)
            {
                // The expression keeps a document when its expiry flag is off or its expiry date
                // is still ahead of the current time.
                paramList.Add(string.Format("(({0} & {1} = 0) OR ({2} > {3}))", Column.LibraryDocuments.Flags, (int)GFLAG.GFLAG_DATES_EXPIRE, Column.LibraryDocuments.ExpireDate, DBDate(DateTime.Now)));
            }

			ExecSelect("*", SqlTable.LibDocs, FilteredLIbDocsDataSource, paramList.ToArray(), OrderBy, string.Empty, startRecord, maxRecords, maxRecordCount, string.Empty);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LibraryDocuments"/> class. Intended to be used
		/// within the API
		/// </summary>
		/// <param name="ServerConnection">The server connection to use.</param>
		/// <param name="Parent">The parent object for this object.</param>
		/// <param name="IDFilter">The ID filter.</param>
		/// <param name="DescriptionFilter">The description filter.</param>
		/// <param name="flags">The flags.</param>
		/// <param name="published">Publish Method</param>
		/// <param name="OrderBy">The order by.</param>
		/// <param name="startRecord">The start record.</param>
		/// <param name="maxRecords">The max records.</param>
		/// <param name="maxRecordCount">The max record count.</param>
		internal LibraryDocuments(Server ServerConnection, object Parent, string IDFilter, string DescriptionFilter, GFLAG flags, GFLAG published, string OrderBy, int startRecord, int maxRecords, int maxRecordCount)
			: base(ServerConnection, Parent)
		{
			System.Collections.Generic.List<string> paramList = new System.Collections.Generic.List<string>();

			if (IDFilter.Length > 0)
			{
				paramList.Add(FormatParamLike(Column.LibraryDocuments.ObjectID, IDFilter));
			}

			if (DescriptionFilter.Length > 0)
			{
				paramList.Add(FormatParamLike(Column.LibraryDocuments.Description, DescriptionFilter));
			}

			
			// Unlike the overload above, only the published bits become a flag filter, so the date
			// bits in flags add the date conditions without also requiring those flag bits to be
			// set.
			if (published != GFLAG.GFLAG_NONE)
			{
				paramList.Add(FormatParam(Column.LibraryDocuments.Flags, "&", "{0} <> 0", ((int)published)));
			}

            if ((flags & GFLAG.GFLAG_DATES_ACTIVE) != 0)
            {
                paramList.Add(string.Format("(({0} & {1} = 0) OR ({2} < {3}))", Column.LibraryDocuments.Flags, (int)GFLAG.GFLAG_DATES_ACTIVE, Column.LibraryDocuments.EmbargoDate, DBDate(DateTime.Now)));
            }

            if ((flags & GFLAG.GFLAG_DATES_EXPIRE) != 0)
            {
                paramList.Add(string.Format("(({0} & {1} = 0) OR ({2} > {3}))", Column.LibraryDocuments.Flags, (int)GFLAG.GFLAG_DATES_EXPIRE, Column.LibraryDocuments.ExpireDate, DBDate(DateTime.Now)));
            }

			ExecSelect("*", SqlTable.LibDocs, FilteredLIbDocsDataSource, paramList.ToArray(), OrderBy, string.Empty, startRecord, maxRecords, maxRecordCount, string.Empty);
		}

		#endregion

		#region Properties

		private string FilteredLIbDocsDataSource
		{
			get
			{
				// The group handle is formatted straight into the source expression. This needs a
				// logged-in user at query time (a user without a group gives 0), and the value is
				// read again on each access.
				return string.Format("dbo.fnGetGroupLibDocs({0})", this.Server.ConnectionInfo.LoginUser.GroupID);
			}
		}
		#endregion

		#region Methods

        internal string DBDate(DateTime dt)
        {
            // The current time is converted to database time first, so the comparison against the
            // stored dates uses the server's clock frame.
            DateTime serverTime = m_server.LocalTimeToDBTime(dt);
            // 1753-01-01 is the earliest value the SQL Server DATETIME type accepts. Earlier
            // values are clamped to it so CONVERT does not fail.
            DateTime minimumTime = new DateTime(1753, 1, 1);
            if (serverTime < minimumTime)
            {
                serverTime = minimumTime;
            }
            // Style 120 is the ODBC canonical yyyy-mm-dd hh:mi:ss form. The fields are not
            // zero-padded, so a time of 9:05:03 on 2 March renders as '2024-3-2 9:5:3'.
            // Milliseconds are dropped.
            return string.Format("CONVERT(DATETIME, '{0}-{1}-{2} {3}:{4}:{5}', 120)", serverTime.Year, serverTime.Month, serverTime.Day, serverTime.Hour, serverTime.Minute, serverTime.Second);
        }

		/// <summary>
		/// Used to query the collection.
		/// </summary>
		/// <value></value>
		public LibraryDocument this[int Index]
		{
			get
			{
				return new LibraryDocument(m_server, this, m_data.Rows[Index]);
			}
		}

		/// <summary>
		/// Returns a container, ready to be populated and added to this table. It has not been added to the server. If you
		/// intend to submit this to the server, Create() must be called.
		/// </summary>
		public LibraryDocument New()
		{
			// The returned container is not added to the server until Create() is called.
			return new LibraryDocument(m_server, this);
		}

		#endregion
	}
}
