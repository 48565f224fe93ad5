/*
 * Wraps the NewDocs table as a list of NewDoc objects, loaded through the ApiBaseTable helpers.
 * One constructor only fetches the schema, one selects rows by handle, and one turns a Filter into
 * SQL condition strings plus an optional ordering expression before calling ExecSelect.
 * GetSelectionFields supplies the computed columns OwnerIDStr, FolderName, NumRecipients and
 * NumAttachments, and the Filter constructor maps sort names to the same expressions. Rows are
 * read back through the indexer, each wrapped in a new NewDoc, while New and NewFromDocument
 * create unsaved documents tied to this list.
 */
using System;
using System.Collections;
using static WelleTec.Api.Common.RFApi32;
using WelleTec.Api.Common;

using WelleTec.Api.Client;

namespace WelleTec.Api.Client
{
	/**
		Query and document list management. Contains methods for selection, and
		filters for the query.
	 */
	public class NewDocs : ApiBaseTable
	{
		/**
			Loads the schema without selecting any rows.
		 */
		internal NewDocs ( Server ServerConnection, object Parent) : base(ServerConnection, Parent)
		{
			GetSchema(SqlTable.NewDocs); 
		}
		//=========================================================================
		/**
			Loads the selected rows from the database.
		 */
		internal NewDocs (Server ServerConnection, object Parent, params int[] aiHandles) : base(ServerConnection, Parent)
		{
			ExecSelect(SqlTable.NewDocs, FormatParamIn(Column.NewDocs.handle, aiHandles));		
		}

		/**
			Loads selected rows from the database using filters in the arguments to the selection.

		*/
		public class Filter
		{
			public DateTime StartTime;
			public DateTime EndTime;
			public string[] astrUserIDs;
			public string[] astrGroupIDs;
			public string[] astrGeneral;
			public Folders.ID folder;
			public string strOrderBy;
			public int iStartRecord;
			public int iMaxRecords;
			public int iMaxRecordCount;

			public Filter ()
			{
				// A fresh filter starts with no time bounds, no IDs, no folder restriction and no
				// paging set.
				Empty();
			}

			public void Empty ()
			{
				// MinValue and MaxValue act as "no bound" markers; the filter constructor adds no
				// time condition while a field still holds its marker.
				StartTime = DateTime.MinValue;
				EndTime = DateTime.MaxValue;
				astrUserIDs = null;
				astrGroupIDs = null;
				astrGeneral = null;
				folder = Folders.ID.All;
				strOrderBy = null;
				iStartRecord = 0;
				iMaxRecords = 0;
			}
		}

		internal NewDocs (Server ServerConnection, object Parent, Filter filter) : base(ServerConnection, Parent)
		{
			ArrayList conditions = new ArrayList();
			// StartTime is inclusive and EndTime exclusive, so two consecutive ranges that share a
			// boundary never both match the same document.
			if (filter.StartTime != DateTime.MinValue)
			{
				conditions.Add(string.Format("({0} >= {1})", Column.NewDocs.CreationTime, DBDate(filter.StartTime))); 
			}
			if (filter.EndTime != DateTime.MaxValue)
			{
				conditions.Add(string.Format("({0} < {1})", Column.NewDocs.CreationTime, DBDate(filter.EndTime))); 
			}

			ArrayList ids = new ArrayList();
			if (filter.astrUserIDs != null && filter.astrUserIDs.Length > 0)
			{
				string [] strIDs = new string[filter.astrUserIDs.Length];
				for (int i=0; i<filter.astrUserIDs.Length; i++)
				{
					// A null ID becomes an empty string, and each single quote is doubled so the
					// value stays inside its quoted SQL literal; for example a'b becomes 'a''b'.
					strIDs[i] = "\'" + (filter.astrUserIDs[i] ?? string.Empty).Replace("'", "''") + "\'";
				}
				ids.Add(string.Format("(dbo.fnUserIDFromHandle({0}) IN ({1}) )", Column.NewDocs.UserHandle, string.Join(",", strIDs))); 
			}

			if (filter.astrGroupIDs != null && filter.astrGroupIDs.Length > 0)
			{
				for (int i=0; i<filter.astrGroupIDs.Length; i++)
				{
					// Each group adds its own clause rather than joining one IN list, because
					// every group ID is passed separately to the membership function.
					ids.Add(string.Format("{0} IN (SELECT {1} FROM dbo.fnGroupMembersFromID(\'{2}\') )", Column.NewDocs.UserHandle, Column.NewDocs.handle, (filter.astrGroupIDs[i] ?? string.Empty).Replace("'", "''"))); 
				}
			}

			const string strOrAnd = " OR ";
			if (ids.Count > 0)
			{
				// User and group clauses are joined with OR into one parenthesized condition, so a
				// row matching any listed user or any listed group qualifies; two users and one
				// group give the single user IN clause OR the group clause.
				conditions.Add("(" + string.Join(strOrAnd, (string[])ids.ToArray(typeof(string))) + ")");
			}

			if ((filter.astrGeneral != null) && (filter.astrGeneral.Length > 0))
			{
				// General entries are inserted exactly as given, joined with AND into a single
				// condition.
				conditions.Add(string.Join(" AND ", filter.astrGeneral));
			}

			if (filter.folder != Folders.ID.All)
			{
				conditions.Add(FormatParamEqual(Column.NewDocs.FolderIndex, (int)filter.folder));
			}

			string strOrderTransform;
			// For sort names that are computed aliases from GetSelectionFields, the same SQL
			// expression is passed along; any other name, including null, yields an empty
			// transform.
			switch (filter.strOrderBy)
			{
				case "OwnerIDStr":
					strOrderTransform = "dbo.fnUserIDFromHandle(NewDocs.UserHandle)";
					break;
				case "FolderName":
					strOrderTransform = "dbo.fnGetFolderNameFromID(NewDocs.FolderIndex, NewDocs.UserHandle, '$(WelleTec_ConnectionInfo.UICultureName)')";
					break;
				case "NumRecipients":
					strOrderTransform = "dbo.fnGetRecipientCountForDoc(NewDocs.handle)";
					break;
				case "NumAttachments":
					strOrderTransform = "dbo.fnGetAttachmentCountForDoc(NewDocs.handle)";
					break;
				default:
					strOrderTransform = string.Empty;
					break;
			}

			// Paging values come straight from the filter; all conditions, the order name and the
			// transform go to the base class in one call.
			ExecSelect(SqlTable.NewDocs, conditions, filter.strOrderBy, strOrderTransform, filter.iStartRecord, filter.iMaxRecords, filter.iMaxRecordCount);
		}

		//=========================================================================
		/**
			Returns an indexed document in the list.
		 */
		public NewDoc this [int Index]
		{
			get 
			{
				// Each access builds a new NewDoc around the row at Index rather than returning a
				// cached object.
				return new NewDoc(m_server, this, m_data.Rows[Index]);
			}
		}
		//=========================================================================
		/**
			Returns a new document that can be added to the list.
		 */
		public NewDoc New()
		{
			return new NewDoc(m_server, this);
		}	
		//=========================================================================
		/**
			Returns a new document that can be added to the list
		 */
		public NewDoc NewFromDocument(Document docSrc)
		{
			NewDoc ndNew = New();
			// The copy from docSrc is made onto an object that is already attached to this list.
			ndNew.FromDocument(docSrc);

			return ndNew;
		}
		//=========================================================================
		internal string DBDate(DateTime dt)
		{
			// The value is shifted from local time to database time first; components are written
			// without zero padding, so a month of 3 appears as 3, not 03, inside the style 120
			// CONVERT.
			DateTime dtDB = m_server.LocalTimeToDBTime(dt);
			return string.Format("CONVERT(DATETIME, '{0}-{1}-{2} {3}:{4}:{5}', 120)",
				dtDB.Year, dtDB.Month, dtDB.Day, dtDB.Hour, dtDB.Minute, dtDB.Second);
		}
		//=========================================================================
		internal override string[] GetSelectionFields()
		{
			// The first entry returns every table column; the other four add computed values under
			// the aliases that the Filter sort names refer to.
			string[] astrSelectionFields = new string[5] 
				{
					"NewDocs.*",
					"dbo.fnUserIDFromHandle(NewDocs.UserHandle) AS OwnerIDStr",
					"dbo.fnGetFolderNameFromID(NewDocs.FolderIndex, NewDocs.UserHandle, '$(WelleTec_ConnectionInfo.UICultureName)') AS FolderName",
					"dbo.fnGetRecipientCountForDoc(NewDocs.handle) AS NumRecipients",
					"dbo.fnGetAttachmentCountForDoc(NewDocs.handle) AS NumAttachments"
				};

			return astrSelectionFields;
		}
		//=========================================================================
	}
}
