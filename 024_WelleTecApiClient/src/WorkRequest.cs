using System;
using System.Data;
using System.Collections;
using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// Represents a request queue entry.
	/// </summary>
	public class WorkRequest : ApiBaseRow
	{
		/// <summary>
		/// Represents an instance of a request queue entry.
		/// </summary>
		public WorkRequest(Server ServerConnection, object Parent, DataRow WorkRequestRow) : base(ServerConnection, Parent, WorkRequestRow)
		{}
	}

	/// <summary>
	/// Represents the collection of request queue entries.
	/// </summary>
	public class WorkRequests : ApiBaseTable
	{
		/// <summary>
		/// Represents a collection of requests.
		/// </summary>
		internal WorkRequests(Server ServerConnection, object Parent) : base(ServerConnection, Parent)
		{}

		/// <summary>
		/// Get request records
		/// </summary>
		/// <param name="BaseRequestTypes">REQUESTS enumeration flags to get</param>
		/// <param name="OrderBy">Order by</param>
		/// <param name="startRecord">Start retrieving with this record</param>
		/// <param name="maxRecords">Max number of records to retrieve</param>
		/// <param name="maxRecordCount">Number of total records in the table</param>
		internal WorkRequests( Server ServerConnection, object Parent, REQUESTS BaseRequestTypes, string OrderBy, int startRecord, int maxRecords, int maxRecordCount ) : this(ServerConnection, Parent)
		{
			ArrayList aFilters = new ArrayList();

			// NONE adds no type criterion, so requests of every type are selected. Otherwise a row
			// matches if it shares any bit with the mask, e.g. mask 0x5 yields "(REQTYPE & 0x5) !=
			// 0".
			if( BaseRequestTypes != REQUESTS.NONE )
				aFilters.Add(string.Format("({0} & 0x{1:x}) != 0", Column.Requests.REQTYPE, (uint)BaseRequestTypes));
			ExecSelect( SqlTable.Requests, aFilters, OrderBy, string.Empty, startRecord, maxRecords, maxRecordCount );
		}

		internal int Delete( REQUESTS BaseRequestTypes)
		{
			ArrayList aFilters = new ArrayList();
			// As in the select, NONE passes an empty criteria list, so no type restriction reaches
			// ExecDelete. The return value is whatever ExecDelete reports.
			if( BaseRequestTypes != REQUESTS.NONE )
				aFilters.Add(string.Format("({0} & 0x{1:x}) != 0", Column.Requests.REQTYPE, (uint)BaseRequestTypes));
			return ExecDelete( SqlTable.Requests, aFilters );
		}

		public WorkRequest this[int Index]
		{
			// The index is not range-checked here. An out-of-range value fails in the row
			// collection.
			get { return new WorkRequest( m_server, this, m_data.Rows[Index] ); }
		}

	}
}
