/*
 * Wraps one file-routing history entry. The constructor loads the single routing-table row with
 * the base entry's handle into ChildRow, which Flags, Error and RoutePath read and write. ToString
 * renders the time and a localised title, then one line chosen by Error.
 */
using System;
using System.Text;
using System.Data;

namespace WelleTec.Api.Client
{
	public class HistoryFileRouted : History
	{
		public HistoryFileRouted(Server ServerConnection, object Parent, DataRow HistoryRow)
			: base(ServerConnection, Parent, HistoryRow)
		{
			// Uses handle from the base constructor. A row count other than one throws.
			DataTable HistoryTable = SqlFill("SELECT * FROM dbo.HistoryFileRouted WHERE handle = " + handle,
				WelleTec.Api.Common.SqlTable.HistoryFileRouted);
			if (HistoryTable.Rows.Count != 1)
				throw new LorvidexException("Inconsistency in History records");

			ChildRow = HistoryTable.Rows[0];
		}

		public int Flags
		{
			get { return ApiBaseRow.get_intProp(ChildRow, WelleTec.Api.Common.SqlColumn.Flags); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.Flags, value); }
		}

		public int Error
		{
			get { return ApiBaseRow.get_intProp(ChildRow, WelleTec.Api.Common.SqlColumn.Error); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.Error, value); }
		}

		public string RoutePath
		{
			get { return ApiBaseRow.get_strProp(ChildRow, WelleTec.Api.Common.SqlColumn.RoutePath); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.RoutePath, value); }
		}

		public override string ToString()
		{
			StringBuilder s = new StringBuilder().Append(Time.ToString("G"));
			s.Append(" ").Append(GetGlobalizedString("HistoryFileRouted.Title","File Route Record")).Append("\n");
			// Error 0 means success, and only the path is printed. Any other value, such as 5,
			// prints that code together with the path.
			if (Error == 0)
				s.Append(string.Format(GetGlobalizedString("HistoryFileRouted.FileRouteOK", "\tSuccessfully routed to path \"{0}\""), RoutePath)).Append("\n");
			else
				s.Append(string.Format(GetGlobalizedString("HistoryFileRouted.FileRouteERROR", "\tError {0} routing fax to path \"{1}\""), Error, RoutePath)).Append("\n");

			return s.ToString();
		}
	}
}
