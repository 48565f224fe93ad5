/*
 * Base for the history record types. It wraps the main history row, demands view-history read
 * permission on construction, and gives subclasses a detail row slot, SQL access through the
 * server, and localized messages from one shared string table.
 */
using System;
using System.Data;
using System.Resources;
using System.Threading;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
	// This class is the base of each of the different types
	// of history records.
	public class History : ApiBaseRow
	{
		protected DataRow m_childRow;
		protected static Mutex mutHistoryGlobal = new Mutex();
		protected static Globalization HistoryGlobalization;

		internal History(Server ServerConnection, Object Parent, DataRow HistoryRow) : base(ServerConnection, Parent, HistoryRow)
		{
			m_server.DemandReadPermission(RFApi32.DLGPERM_R.DLGP_VIEWHISTORY);
		}

		public DataRow ChildRow
		{
			get{return m_childRow;}
			set{m_childRow = value;}
		}

		public DateTime Time
		{
			get
			{
				return get_datetimeProp(Column.History.TRDateTime);
			}
			set
			{
				set_Prop(Column.History.TRDateTime, value);
			}
		}

		public int OwnerHandle
		{
			get
			{
				return get_intProp(Column.History.Owner);
			}
		}

		internal DataTable SqlFill(string strSelect, SqlTable table)
		{
			return m_server.RemoteServer.SqlFill(m_server.ConnectionInfo.CallerInfo, strSelect, table);
		}

		protected string GetHistoryMessage(string Key, string DefaultValue)
		{
			try
			{
				// The table for the generic history namespace is loaded lazily, once, under a
				// static mutex, so all records share it. It is loaded with auto-add off, so
				// lookups never write. Any failure returns DefaultValue.
				History.mutHistoryGlobal.WaitOne();
				if (History.HistoryGlobalization == null)
				{
					string strNamespace = "WelleTec.SQL.HistoryGeneric";
					History.HistoryGlobalization = m_server.LoadGlobalization(strNamespace, false);
				}

				return History.HistoryGlobalization.GetElement(Key, m_server.ConnectionInfo.UICultureName, DefaultValue).Data;
			}
			catch (Exception)
			{
				return DefaultValue;
			}
			finally
			{
				History.mutHistoryGlobal.ReleaseMutex();
			}
		}
	}
}
