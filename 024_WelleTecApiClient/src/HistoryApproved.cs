/*
 * Wraps one approval history entry. After the base History constructor sets up the parent row,
 * this constructor loads the one approval-table row with the same handle into ChildRow. Flags,
 * ApproverID and Notes read and write that row. ToString renders the time, a localised title, the
 * approver, and then either the notes or a no-notes line when Notes is null or empty.
 */
using System;
using System.Text;
using System.Data;

namespace WelleTec.Api.Client
{
	public class HistoryApproved : History
	{
		public HistoryApproved(Server ServerConnection, object Parent, DataRow HistoryRow) : base(ServerConnection, Parent, HistoryRow)  
		{
			// Relies on handle, which the base constructor has already set. Any row count other
			// than exactly one throws, so a constructed object always has a ChildRow.
			DataTable HistoryTable = SqlFill("SELECT * FROM dbo.HistoryApproved WHERE handle = " + handle, WelleTec.Api.Common.SqlTable.HistoryApproved);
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
			s.Append(" ").Append(GetGlobalizedString("HistoryApproved.Title","Approval Record")).Append("\n");
			s.Append(string.Format(GetGlobalizedString("HistoryApproved.ApprovedBy", "\tApproved by: {0}"),this.ApproverID)).Append("\n");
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
