/*
 * Wraps one denial history entry and is laid out like the approval entry. The constructor loads
 * the one denial-table row that shares the base entry's handle into ChildRow. Flags, ApproverID
 * and Notes read and write that row, and here ApproverID is printed as the person who denied.
 * ToString renders the time, a localised title, the denier, and then the notes or a no-notes line
 * when Notes is null or empty.
 */
using System;
using System.Text;
using System.Data;

namespace WelleTec.Api.Client
{
	public class HistoryDisapproved : History
	{
		public HistoryDisapproved(Server ServerConnection, object Parent, DataRow HistoryRow) : base(ServerConnection, Parent, HistoryRow)  
		{
			// The query needs handle from the base constructor. Zero or several rows throw before
			// ChildRow is set, so the properties never see a missing row.
			DataTable HistoryTable = SqlFill("SELECT * FROM dbo.HistoryDisapproved WHERE handle = " + handle, WelleTec.Api.Common.SqlTable.HistoryDisapproved);
			if (HistoryTable.Rows.Count != 1)
				throw new LorvidexException("Inconsistency in History records");

			ChildRow = HistoryTable.Rows[0];
		}

		public int Flags
		{
			get { return ApiBaseRow.get_intProp(ChildRow, WelleTec.Api.Common.SqlColumn.Flags); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.Flags, value); }
		}

		public string ApproverID
		{
			get { return ApiBaseRow.get_strProp(ChildRow, WelleTec.Api.Common.SqlColumn.ApproverID); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.ApproverID, value); }
		}

		public string Notes
		{
			get { return ApiBaseRow.get_strProp(ChildRow, WelleTec.Api.Common.SqlColumn.Notes); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.Notes, value); }
		}

		public override string ToString()
		{
			StringBuilder s = new StringBuilder().Append(Time.ToString("G"));
			s.Append(" ").Append(GetGlobalizedString("HistoryDisapproved.Title","Denial Record")).Append("\n");
			s.Append(string.Format(GetGlobalizedString("HistoryDisapproved.DeniedBy", "\tDenied by: {0}"),this.ApproverID)).Append("\n");
			if (this.Notes == null || this.Notes.Length == 0)
				s.Append(GetGlobalizedString("History.NoNotes", "\tNo notes.")).Append("\n");
			else
			{
				s.Append(GetGlobalizedString("History.Notes", "\tNotes: "));
				s.Append(Notes).Append("\n");
			}
			return s.ToString();
		}
	}
}
