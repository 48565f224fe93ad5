/*
 * Wraps one OCR history entry. The constructor loads the single OCR-table row by the base entry's
 * handle into ChildRow, which TimeToOCR, Error1 and Msg read and write. ToString renders the time
 * and a localised title, a duration line only when Error1 is 0, and the message line in every
 * case.
 */
using System;
using System.Text;
using System.Data;

namespace WelleTec.Api.Client
{
	public class HistoryOCR : History
	{
		public HistoryOCR(Server ServerConnection, object Parent, DataRow HistoryRow) : base(ServerConnection, Parent, HistoryRow)  
		{
			DataTable HistoryTable = SqlFill("SELECT * FROM dbo.HistoryOCR WHERE handle = " + handle, WelleTec.Api.Common.SqlTable.HistoryOCR);
			if (HistoryTable.Rows.Count != 1)
				throw new LorvidexException("Inconsistency in History records");

			ChildRow = HistoryTable.Rows[0];
		}

		public int TimeToOCR
		{
			get { return ApiBaseRow.get_intProp(ChildRow, WelleTec.Api.Common.SqlColumn.TimeToOCR); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.TimeToOCR, value); }
		}

		public UInt64 Error1
		{
			get { return ApiBaseRow.get_ulongProp(ChildRow, WelleTec.Api.Common.SqlColumn.Error1); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.Error1, value); }
		}

		public string Msg
		{
			get { return ApiBaseRow.get_strProp(ChildRow, WelleTec.Api.Common.SqlColumn.Msg); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.Msg, value); }
		}
		
		
		
		public override string ToString()
		{
			StringBuilder s = new StringBuilder().Append(Time.ToString("G"));
			s.Append(" ").Append(GetGlobalizedString("HistoryOCR.Title","OCR Record")).Append("\n");
			if (Error1 == 0)
			{
				// TimeToOCR is split into whole minutes and leftover seconds. For example, 125
				// gives 125 / 60 = 2 minutes and 125 % 60 = 5 seconds.
				s.Append(string.Format(GetGlobalizedString("HistoryOCR.OCR", "\tTime to OCR was {0} minutes, {1} seconds."), (TimeToOCR / 60), (TimeToOCR % 60))).Append("\n");
			}
			s.Append(string.Format(GetGlobalizedString("HistoryOCR.Message","\t{0}"),this.Msg)).Append("\n");
			return s.ToString();
		}
	}
}
