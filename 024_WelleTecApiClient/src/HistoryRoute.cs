/*
 * Wraps one route history entry. The constructor loads the single route-table row by the base
 * entry's handle into ChildRow, which Flags, PrevOwnerID and Notes read and write. ToString
 * renders the time, a localised title, an automatic or manual route line, and then the notes or a
 * no-notes line.
 */
using System;
using System.Text;
using System.Data;

namespace WelleTec.Api.Client
{
	public class HistoryRoute : History
	{
		public HistoryRoute(Server ServerConnection, object Parent, DataRow HistoryRow) : base(ServerConnection, Parent, HistoryRow)  
		{
			// Needs handle from the base constructor. A row count other than one throws.
			DataTable HistoryTable = SqlFill("SELECT * FROM dbo.HistoryRoute WHERE handle = " + handle, WelleTec.Api.Common.SqlTable.HistoryRoute);
			if (HistoryTable.Rows.Count != 1)
				throw new LorvidexException("Inconsistency in History records");

			ChildRow = HistoryTable.Rows[0];
		}

		public int Flags
		{
			get { return ApiBaseRow.get_intProp(ChildRow, WelleTec.Api.Common.SqlColumn.Flags); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.Flags, value); }
		}

		public string PrevOwnerID
		{
			get { return ApiBaseRow.get_strProp(ChildRow, WelleTec.Api.Common.SqlColumn.PrevOwnerID); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.PrevOwnerID, value); }
		}

		public string Notes
		{
			get { return ApiBaseRow.get_strProp(ChildRow, WelleTec.Api.Common.SqlColumn.Notes); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.Notes, value); }
		}

		public override string ToString()
		{
			StringBuilder s = new StringBuilder().Append(Time.ToString("G"));
			s.Append(" ").Append(GetGlobalizedString("HistoryRoute.Title","Route Record")).Append("\n");
			// Only the lowest Flags bit decides the line: Flags 3 gives automatic and Flags 2
			// gives manual.
			if ((Flags & 1) > 0)
				s.Append(string.Format(GetGlobalizedString("HistoryRoute.AutoRoute", "\tAutomatically routed from {0}"), PrevOwnerID)).Append("\n");
			else
				s.Append(string.Format(GetGlobalizedString("HistoryRoute.ManualRoute", "\tManually routed from {0}"), PrevOwnerID)).Append("\n");

			// Null and empty notes both print the no-notes line.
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
