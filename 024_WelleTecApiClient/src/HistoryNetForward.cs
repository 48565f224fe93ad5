/*
 * Wraps one forward history entry. The constructor loads the single forward-table row that shares
 * the base entry's handle into ChildRow, and Flags, PrevOwnerID, UsersForwardedTo and Notes read
 * and write it. ToString renders the time, a localised title, and one line naming the previous
 * owner and the recipients, followed by the notes or a no-notes line.
 */
using System;
using System.Text;
using System.Data;

namespace WelleTec.Api.Client
{
	public class HistoryNetForward : History
	{
		public HistoryNetForward(Server ServerConnection, object Parent, DataRow HistoryRow) : base(ServerConnection, Parent, HistoryRow)  
		{
			// Needs handle from the base constructor. Zero or several rows throw, so no half-built
			// object is left.
			DataTable HistoryTable = SqlFill("SELECT * FROM dbo.HistoryNetForward WHERE handle = " + handle, WelleTec.Api.Common.SqlTable.HistoryNetForward);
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

		public string UsersForwardedTo
		{
			get { return ApiBaseRow.get_strProp(ChildRow, WelleTec.Api.Common.SqlColumn.UsersForwardedTo); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.UsersForwardedTo, value); }
		}

		public string Notes
		{
			get { return ApiBaseRow.get_strProp(ChildRow, WelleTec.Api.Common.SqlColumn.Notes); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.Notes, value); }
		}

		public override string ToString()
		{
			StringBuilder s = new StringBuilder().Append(Time.ToString("G"));
			s.Append(" ").Append(GetGlobalizedString("HistoryNetForward.Title","Forward Record")).Append("\n");
			// UsersForwardedTo is printed exactly as stored, as one string, in the second slot of
			// the format.
			s.Append(string.Format(GetGlobalizedString("HistoryNetForward.Forwarded", "\tForwarded from {0} to {1}"), PrevOwnerID, UsersForwardedTo)).Append("\n");
			// Null and empty notes are treated alike.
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
