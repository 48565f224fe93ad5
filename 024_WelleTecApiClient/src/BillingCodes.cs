/*
 * Loads billing codes from BillCodesView and wraps its rows as BillingCode objects. Every
 * constructor first loads the schema. The others then select either one code by handle or a
 * filtered, ordered and paged set of codes. Delete removes rows using the same filter rules as the
 * search.
 */
namespace WelleTec.Api.Client
{
	using System;
	using System.Collections;
    using WelleTec.Api.Common;
	
	public class BillingCodes : ApiBaseTable
	{
        internal BillingCodes(Server ServerConnection, object Parent)
            : base(ServerConnection, Parent)
        {
            this.GetSchema(SqlTable.BillCodesView);
        }

        internal BillingCodes(Server ServerConnection, object Parent, int BillingCodeHandle)
            : this(ServerConnection, Parent)
        {
            ExecSelect(SqlTable.BillCodesView, FormatParamEqual(SqlColumn.handle, BillingCodeHandle));
        }

        internal BillingCodes(Server ServerConnection, object Parent, string BillingCode1Filter, string BillingCode2Filter, string DescriptionFilter,
            string OrderBy, int startRecord, int maxRecords, int maxRecordCount) : this(ServerConnection, Parent)
        {
            // Each non-empty filter adds a LIKE condition and an empty string is skipped. A null
            // filter throws when Length is read.
            ArrayList whereClause = new ArrayList();
            if (BillingCode1Filter.Length > 0)
            {
                whereClause.Add(FormatParamLike(SqlColumn.BillInfo1, BillingCode1Filter));
            }
            if (BillingCode2Filter.Length > 0)
            {
                whereClause.Add(FormatParamLike(SqlColumn.BillInfo2, BillingCode2Filter));
            }
            if (DescriptionFilter.Length > 0)
            {
                whereClause.Add(FormatParamLike(SqlColumn.Description, DescriptionFilter));
            }

            // OrderBy, startRecord, maxRecords and maxRecordCount pass straight to the paged
            // select. With all three filters empty, the condition list is empty.
            ExecSelect(SqlTable.BillCodesView, whereClause, OrderBy, string.Empty, startRecord, maxRecords, maxRecordCount);
        }

        internal int Delete(string BillingCode1Filter, string BillingCode2Filter, string DescriptionFilter)
        {
            ArrayList whereClause = new ArrayList();
            if (BillingCode1Filter.Length > 0)
            {
                whereClause.Add(FormatParamLike(SqlColumn.BillInfo1, BillingCode1Filter));
            }
            if (BillingCode2Filter.Length > 0)
            {
                whereClause.Add(FormatParamLike(SqlColumn.BillInfo2, BillingCode2Filter));
            }
            if (DescriptionFilter.Length > 0)
            {
                whereClause.Add(FormatParamLike(SqlColumn.Description, DescriptionFilter));
            }
            // The conditions are built exactly as in the search constructor, and ExecDelete's
            // result is returned unchanged.
            return ExecDelete(SqlTable.BillCodesView, whereClause);
        }
        public BillingCode this[int Index]
        {
            get
            {
                // Wraps the row anew on each access, and an out-of-range index is left to the row
                // collection.
                return new BillingCode(m_server, this, m_data.Rows[Index]);
            }
        }

        public BillingCode NewBillingCode
        {
            get
            {
                // Each read creates a new BillingCode that is not taken from the loaded rows.
                return new BillingCode(this.Server, this);
            }
        }
	}
}
