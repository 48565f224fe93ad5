/*
 * Wraps the Printers table as a list of Printer objects, filled through the ApiBaseTable selection
 * helpers. Constructors either load only the schema or select by handle, by NetPrintID, or a page
 * of all rows; the indexer wraps a selected row, and New creates a printer attached to this list.
 */
using System;
using static WelleTec.Api.Common.RFApi32;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
	//=========================================================================
	/**
		Printer management.  
	 */
	public class Printers : ApiBaseTable
	{
		internal Printers(Server ServerConnection, object Parent) : base(ServerConnection, Parent)
		{
			GetSchema(SqlTable.Printers);
		}
		//=========================================================================
		internal Printers(Server ServerConnection, object Parent, int PrinterHandle) : base(ServerConnection, Parent)
		{
			ExecSelect(SqlTable.Printers, FormatParamEqual(SqlColumn.handle, PrinterHandle));
		}
		//=========================================================================
		internal Printers(Server ServerConnection, object Parent, string NetPrintID) : base(ServerConnection, Parent)
		{
			ExecSelect(SqlTable.Printers, FormatParamEqual(SqlColumn.NetPrintID, NetPrintID));
		}
		//=========================================================================
		internal Printers(Server ServerConnection, object Parent, int startRecord, int maxRecords, int maxRecordCount) : base(ServerConnection, Parent)
		{
			// An empty condition array places no restriction, so only startRecord, maxRecords and
			// maxRecordCount limit the rows returned.
			ExecSelect(SqlTable.Printers, new string[] {}, startRecord, maxRecords, maxRecordCount);
		}
		//=========================================================================
		/**
			Returns a printer. 
		 */
		public Printer this[int Index] 
		{
			// Each access creates a new Printer around the row at Index instead of reusing an
			// earlier object.
			get { return new Printer(m_server, this, m_data.Rows[Index]); }
		}
		//=========================================================================
		/**
			Returns a new printer object attached to this list.
		 */
		public Printer New()
		{
			return new Printer(m_server, this);
		}
		//=========================================================================
	}
}
