/*
 * Wraps one InterConnect history entry exchanged with another server. The constructor loads the
 * matching row by handle into ChildRow. The direction comes from the Flags column and the outcome
 * from ErrCode, and ToString picks one of three lines from them.
 */
using System.Text;
using System.Data;

namespace WelleTec.Api.Client
{
	public class HistoryInterConnect : History
	{
		public HistoryInterConnect(Server ServerConnection, object Parent, DataRow HistoryRow) : base(ServerConnection, Parent, HistoryRow)  
		{
			DataTable HistoryTable = SqlFill("SELECT * FROM dbo.HistoryInterConnect WHERE handle = " + handle, WelleTec.Api.Common.SqlTable.HistoryInterConnect);
			if (HistoryTable.Rows.Count != 1)
				throw new LorvidexException("Inconsistency in History records");

			ChildRow = HistoryTable.Rows[0];
		}

		/// <summary>
		/// Flags equal to 0 means sent. Any other value, such as 1 or 2, counts as received, and
		/// ReceivedType is simply the inverse.
		/// </summary>
		public bool SentType
		{
			get { return (ApiBaseRow.get_intProp(ChildRow, WelleTec.Api.Common.SqlColumn.Flags) == 0); }
		}

		public bool ReceivedType
		{
			get { return !SentType; }
		}

		public bool Error
		{
			get { return this.ErrCode != 0; }
		}

		public int ErrCode
		{
			get { return ApiBaseRow.get_intProp(ChildRow, WelleTec.Api.Common.SqlColumn.ErrCode); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.ErrCode, value); }
		}

		public string ServerName
		{
			get { return ApiBaseRow.get_strProp(ChildRow, WelleTec.Api.Common.SqlColumn.FromServer); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.FromServer, value); }
		}

		public override string ToString()
		{
			StringBuilder s = new StringBuilder().Append(Time.ToString("G"));
			s.Append(" ").Append(GetGlobalizedString("HistoryInterConnect.Title","InterConnect Record")).Append("\n");
			// A received entry always prints the success-from line, even when ErrCode is non-zero.
			// Only sent entries check Error to choose between the success line and the error line
			// with its code.
			if (this.ReceivedType)
				s.Append(string.Format(GetGlobalizedString("HistoryInterConnect.FromMessage", "\tSuccessful InterConnect from {0}"), ServerName)).Append("\n");
			else if (!Error)
				s.Append(string.Format(GetGlobalizedString("HistoryInterConnect.ToMessage", "\tSuccessful InterConnect to {0}"), ServerName)).Append("\n");
			else
				s.Append(string.Format(GetGlobalizedString("HistoryInterConnect.ErrorMessage", "\tError {0} attempting InterConnect to {1}"), ErrCode, ServerName)).Append("\n");

			return s.ToString();
		}
	}
}
