/*
 * Selects rows from the Delegates table through one of several constructors, each calling
 * ExecSelect with a different filter: one delegate handle, a delegator ID, a delegator and
 * delegatee pair, or a delegator with sorting and paging. GetSelectionFields adds the delegatee's
 * user ID and name as the computed columns ID and Description. The indexer and Find wrap a loaded
 * row of m_data in a Delegate that shares this server connection and has this collection as its
 * parent, while New gives a Delegate with no row.
 */
using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;
using System;

namespace WelleTec.Api.Client
{
    /// <summary>
    /// Delegates allow other users ("delegatees") to access resources belonging to a particular user ("delegator").
    /// If the delegatee has the appropriate read/write/delete permissions, he or she may view, edit, forward, or delete the delegator's fax messages.
    /// This aids users who need to share a particular resource.
    /// </summary>
    public class Delegates : ApiBaseTable
    {
        internal Delegates(Server ServerConnection, object Parent) : base(ServerConnection, Parent) { }

        internal Delegates(Server ServerConnection, object Parent, int DelegateHandle)
            : this(ServerConnection, Parent)
        {
            ExecSelect(SqlTable.Delegates, FormatParamEqual(SqlColumn.handle, DelegateHandle));
        }
        internal Delegates(Server ServerConnection, object Parent, string DelegatorID)
            : this(ServerConnection, Parent)
        {
            ExecSelect(SqlTable.Delegates, FormatParamUserHandleFromID(SqlColumn.Delegator, DelegatorID));
        }

        internal Delegates(Server ServerConnection, object Parent, string DelegatorID, string sortOrder, int startRecord, int maxRecords, int maxRecordCount)
            : this(ServerConnection, Parent)
        {
            string sortColumn;
            // The match is case-sensitive: "ID" sorts by the delegatee's user ID, "Description" by
            // the delegatee's name, and any other value, null included, leaves sortColumn empty
            // while sortOrder is still passed to ExecSelect.
            switch (sortOrder)
            {
                case "ID":
                    sortColumn = "dbo.fnUserIDFromHandle(Delegates.Delegatee)";
                    break;

                case "Description":
                    sortColumn = "dbo.fnUserNameFromHandle(Delegates.Delegatee)";
                    break;

                default:
                    sortColumn = string.Empty;
                    break;
            }
            ExecSelect(SqlTable.Delegates, new string[] { FormatParamUserHandleFromID(SqlColumn.Delegator, DelegatorID) }, sortOrder, sortColumn, startRecord, maxRecords, maxRecordCount);
        }
        internal Delegates(Server ServerConnection, object Parent, string DelegatorID, string DelegateeID)
            : this(ServerConnection, Parent)
        {
            ExecSelect(SqlTable.Delegates, FormatParamUserHandleFromID(SqlColumn.Delegator, DelegatorID), FormatParamUserHandleFromID(SqlColumn.Delegatee, DelegateeID));
        }

        public Delegate this[int Index]
        {
            // A fresh Delegate is built on each access; an Index outside the loaded rows makes
            // DataRowCollection throw.
            get { return new Delegate(m_server, this, m_data.Rows[Index]); }
        }
        /// <summary>
        /// Used instead of new to create new Delegate instance
        /// </summary>
        /// <returns>A new Delegate instance</returns>
        public Delegate New()
        {
            return new Delegate(m_server, this);
        }

        public Delegate Find(int handle)
        {
            // For handle 42 the filter is "handle = 42"; zero matches or more than one both throw.
            System.Data.DataRow[] rows = m_data.Select(("handle = " + handle));
            if (rows.Length != 1)
                throw new LorvidexException("Unable to find Delegate by handle");

            return new Delegate(m_server, this, rows[0]);
        }

        internal override string[] GetSelectionFields()
        {
            // The ID and Description aliases use the same functions as the sort expressions in the
            // paging constructor.
            return new string[]
            {
                "Delegates.*",
                "dbo.fnUserIDFromHandle(Delegates.Delegatee) AS ID",
                "dbo.fnUserNameFromHandle(Delegates.Delegatee) AS Description"
            };
        }
        public override Type GetContentType()
        {
            return typeof(Delegate);
        }

    }
}
