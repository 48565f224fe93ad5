/*
 * Loads history rows into the inherited table and hands each row back as a typed History object.
 * The owner constructor runs one select, filtered on the owner column equal to the given handle.
 * The two-argument constructor runs no select itself. The indexer reads the row's record-type
 * column to choose the History subclass, and builds a new wrapper over the same DataRow on every
 * call.
 */
using System;
using System.Data;

using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;
using WelleTec.Tools;

namespace WelleTec.Api.Client
{
	public class Histories : ApiBaseTable
	{

		#region Constructors

		internal Histories(Server ServerConnection, object Parent) : base(ServerConnection, Parent) { }

		/// <summary>
		/// Chaining to the two-argument constructor sets up the base before ExecSelect fills the
		/// table.
		/// </summary>
		internal Histories(Server ServerConnection, object Parent, int OwnerHandle) : this(ServerConnection, Parent)
		{
			// This script will get all the history rows for the document or user with the given handle

			ExecSelect(WelleTec.Api.Common.SqlTable.History, ApiBaseTable.FormatParamEqual(Column.History.Owner, OwnerHandle));
		}

		#endregion

		/// <summary>
		/// Returns a History Object appropriate to the row selected and returns a strongly typed object
		/// </summary>
		/// <param name="Index"></param>
		/// <returns></returns>
		public History this[int Index]
		{
			get
			{
				// An index outside 0..Rows.Count-1 throws from the DataRowCollection before any
				// type check.
				DataRow ntRow = m_data.Rows[Index];

                // The stored type value is read as a 16-bit integer and cast to HISTTYPE, so the
                // switch matches on its numeric value.
                switch ((WelleTec.Api.Common.RFApi32.HISTTYPE)Convert.ToInt16(ntRow[Column.History.TRRecType.ToString()]))
				{
					case HISTTYPE.HIST_PRINT:
						return new HistoryPrint(m_server, this, m_data.Rows[Index]);
					case HISTTYPE.HIST_APPROVED:
						return new HistoryApproved(m_server, this, m_data.Rows[Index]);
					case HISTTYPE.HIST_CONVERSION_ERROR:
						return new HistoryConversionError(m_server, this, m_data.Rows[Index]);
					case HISTTYPE.HIST_DISAPPROVED:
						return new HistoryDisapproved(m_server, this, m_data.Rows[Index]);
					case HISTTYPE.HIST_FILE_RORDERED:
						return new HistoryFileRouted(m_server, this, m_data.Rows[Index]);
					case HISTTYPE.HIST_GENERIC:
						return new HistoryGeneric(m_server, this, m_data.Rows[Index]);
					case HISTTYPE.HIST_INTERCONNECT:
						return new HistoryInterConnect(m_server, this, m_data.Rows[Index]);
                    case HISTTYPE.HIST_NET_FORWARD:
                        return new HistoryNetForward(m_server, this, m_data.Rows[Index]);
                    case HISTTYPE.HIST_OCR:
                        return new HistoryOCR(m_server, this, m_data.Rows[Index]);
					case HISTTYPE.HIST_ROUTE:
						return new HistoryRoute(m_server, this, m_data.Rows[Index]);
					case HISTTYPE.HIST_SECURE_DOCS:
						return new HistorySecureDocs(m_server, this, m_data.Rows[Index]);
					case HISTTYPE.HIST_TRX:
						return new HistoryTRX(m_server, this, m_data.Rows[Index]);
					// Any type value without a case above ends here, so no generic fallback object
					// is returned.
					default:
						throw new LorvidexException("History type unknown");
				}
			}
		}
	}
}
