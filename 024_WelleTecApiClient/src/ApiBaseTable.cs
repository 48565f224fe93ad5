using System;
using System.Collections;
using System.Data;
using System.Text;
using WelleTec.Tools.Text;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
    /// <summary>
    /// Base class for all tables which contains methods for executing all the 
    /// different select operations.
    /// Also provides PrimaryKey search functionality.
    /// </summary>
    public class ApiBaseTable : ApiBase, IEnumerable
    {
        bool m_bJustCount;
        protected bool m_UseTotalCount = true;
        protected int m_totalCount = -1;
        protected System.Data.DataTable m_data;

        /// <summary>
        /// ApiBaseTable constructor
        /// </summary>
        /// <param name="ServerConnection">Handle to the server object</param>
        /// <param name="Parent">The object that owns this table</param>
        public ApiBaseTable(Server ServerConnection, object Parent) : base(ServerConnection, Parent)  
        {
        }

        /// <summary>
        /// Returns a reference to the m_data row collection
        /// </summary>
        public DataRowCollection Rows 
        {
            get 
            {
                return m_data.Rows;
            }
        }

        /// <summary>
        /// Returns a reference to the datatable
        /// </summary>
        public DataTable Table 
        {
            get 
            {
                if (m_data == null) 
                {
                    throw new TableNullException();
                }
                return m_data;
            }
            set 
            {
                m_data = value;
            }
        }

        /// <summary>
        /// Whether the table has been selected or its schema loaded.
        /// </summary>
        internal bool HasTable 
        {
            get 
            {
                return m_data != null;
            }
        }

        /// <summary>
        /// Returns the number of rows that could be in this collection if MaxRecords wasn't set.
        /// Be sure to use UseTotalCount option when calling Table methods (Find, CreateContent, etc.)
        /// that NEED this option to return the actual total data even if MaxRecords is set.
        /// </summary>
        public int TotalCount 
        {
            get 
            {
                if (m_totalCount != -1) 
                {
                    return m_totalCount;
                }
                return Count;
            }
        }

        /// <summary>
        ///  Sets whether or not the subsequent calls use MaxRecords to limit its responses.
        /// </summary>
        public bool UseTotalCount 
        {
            get 
            {
                return m_UseTotalCount;
            }
            set 
            {
                m_UseTotalCount = value;
            }
        }

        /// <summary>
        /// Returns the number of rows in this table, which is the number of records that were selected.
        /// </summary>
        public int Count 
        {
            get 
            {
                return Rows.Count;
            }
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public virtual BaseEnumerator GetEnumerator()
        {
            return new BaseEnumerator(this);
        }

        /// <summary>
        /// Enumerator for the table returns the Content of each row
        /// </summary>
        public class BaseEnumerator : IEnumerator
        {
            private readonly ApiBaseTable m_table;
            private int m_iIndex = -1;

            public BaseEnumerator(ApiBaseTable table)
            {
                m_table = table;
                m_iIndex = -1;
            }

            public void Reset()
            {
                m_iIndex = -1;
            }

            public bool MoveNext()
            {
                m_iIndex++;

                return (m_iIndex < m_table.Rows.Count);
            }

            public object Current 
            {
                get 
                {
                    return GetCurrent();
                }
            }

            public virtual ApiBase GetCurrent() 
            {
                return m_table.CreateContent(m_table.Rows[m_iIndex]);
            }
        }

        #endregion

        /// <summary>
        /// Returns the type of Content class for this table
        /// </summary>
        /// <returns>Content type</returns>
        public virtual Type GetContentType() 
        {
            return typeof(ApiBase);
        }

        /// <summary>
        /// Create the Content class content for this table. This needs to be 
        /// virtual/overridden because the signature for its constructors are 
        /// unknown.
        /// </summary>
        /// <param name="row">row containing data.</param>
        /// <returns>returns content class</returns>
        public ApiBase CreateContent(DataRow row) 
        {
            return CreateContent(row, GetContentType());
        }

        public ApiBase CreateContent(DataRow row, Type type) 
        {
            ApiBase newObject = (ApiBase)Activator.CreateInstance(type,
                System.Reflection.BindingFlags.Instance | 
                System.Reflection.BindingFlags.Public | 
                System.Reflection.BindingFlags.NonPublic, null, 
                new object[]{Server, this, row}, null);

            return newObject;
        }

        /// <summary>
        /// Add this row to this table.
        /// </summary>
        /// <param name="baseRow">baserow to add</param>
        public void Add(ApiBaseRow baseRow) 
        {
            Table.Rows.Add(baseRow.Row);
            m_totalCount = Rows.Count;
        }

        /// <summary>
        /// This routine finds the primary key. Or if the primary key isn't on
        /// a string field, the field specified to search on. Ex: JobString.
        /// </summary>
        /// <param name="eField">enum specifying the column to search on</param>
        /// <param name="oValue">search value</param>
        /// <returns>the content class containing the row. Null if not found</returns>
        public ApiBase Find(System.Enum eField, object oValue) 
        {
            return Find(eField.ToString(), oValue);
        }

        /// <summary>
        /// This routine finds the primary key. Or if the primary key isn't on
        /// a string field, the field specified to search on. Ex: JobString.
        /// </summary>
        /// <param name="strField">column to search on</param>
        /// <param name="oValue">search value</param>
        /// <returns>the content class containing the row. Null if not found</returns>
        public ApiBase Find(string strField, object oValue) 
        {
            return Find(strField, oValue, GetContentType());
        }

        /// <summary>
        /// This routine finds the primary key. Or if the primary key isn't on
        /// a string field, the field specified to search on. Ex: JobString.
        /// </summary>
        /// <param name="eField">enum specifying the column to search on</param>
        /// <param name="oValue">search value</param>
        /// <param name="typeRes">the object type of the Content class to return</param>
        /// <returns>the content class containing the row. Null if not found</returns>
        public ApiBase Find(
            Enum eField, 
            object oValue, 
            Type typeRes) 
        {
            return Find(eField.ToString(), oValue, typeRes);
        }

        /// <summary>
        /// This routine finds the primary key. Or if the primary key isn't on
        /// a string field, the field specified to search on. Ex: JobString.
        /// </summary>
        /// <param name="strField">enum specifying the column to search on</param>
        /// <param name="oValue">search value</param>
        /// <param name="typeRes">the object type of the Content class to return</param>
        /// <returns>the content class containing the row. Null if not found</returns>
        public ApiBase Find(
            string strField, 
            object oValue, 
            Type typeRes) 
        {
            ApiBase retValue = null;
            DataColumn columnForSearch = Table.Columns[strField];
            if (null != columnForSearch) 
            {
                DataRow row = null;
                //if the primary key is a key then use the fast lookup routine, 
                if (Table.PrimaryKey.Length == 1 && 
                    Table.PrimaryKey[0].ColumnName == strField) 
                {
                    row = Rows.Find(oValue);
                }
                else 
                {
                    // or use a slow table scan, skipping deleted rows
                    foreach (DataRow row2 in Rows) 
                    {
                        if (row2.RowState != DataRowState.Deleted && 
                            row2[columnForSearch].ToString() == oValue.ToString()) 
                        {
                            row = row2;
                            break;
                        }
                    }
                }
                if ( row != null) 
                {
                    retValue = CreateContent(row, typeRes);
                }
            }
            return (retValue);
        }

        /// <summary>
        /// Enable prevention of data duplication in the table.
        /// </summary>
        /// <param name="table">The DataTable for the scan.</param>
        /// <param name="bEnable">if true, it enables unique data column readonly=true.</param>
        /// <returns></returns>
        public static bool UpdateContraints(DataTable table, bool bEnable) 
        {
            bool bDataUpdate = false;
            foreach (DataColumn dc in table.Columns) 
            {
                if (dc.Unique == true) 
                {
                    dc.ReadOnly = bEnable;
                    bDataUpdate = true;
                }
            }
            return (bDataUpdate);
        }

        public bool Update() 
        {
            bool retValue = (m_server.RemoteServer.SqlUpdate(
                m_server.ConnectionInfo.CallerInfo,
                ref m_data) > 0);
            if (retValue) 
            {
                FireTableUpdate();
            }
            return retValue;
        }

        public event OnTableUpdate TableUpdate;

        private void FireTableUpdate() 
        {
            if (TableUpdate != null) 
            {
                TableUpdate(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Replaces ' with '' as per SQL spec.
        /// </summary>
        /// <param name="data">The value to have the quotes escaped</param>
        /// <returns>String with quotes escaped</returns>
        public static string EscapeQuotes(string data) 
        {
            return data.Replace("'", "''");
        }

        /// <summary>
        /// Formats "column = 'data'" using the proper escape quotes.
        /// </summary>
        /// <param name="column">Column name</param>
        /// <param name="data">data to return for column</param>
        /// <returns>"column = 'data'" escaped appropriately</returns>
        protected static string FormatParamEqual(object column, int data) 
        {
            return string.Format("{0}={1}", column, data);
        }

        /// <summary>
        /// Formats "column = 'data'" using the proper escape quotes.
        /// </summary>
        /// <param name="column">Column name</param>
        /// <param name="data">data to return for column</param>
        /// <returns>"column = 'data'" escaped appropriately</returns>
        protected static string FormatParamEqual(object column, string data) 
        {
            return string.Format("{0}='{1}'", column, EscapeQuotes(data));
        }

        /// <summary>
        ///  Formats "column LIKE '%data%'" using the proper escape quotes.
        /// </summary>
        /// <param name="column">Column name</param>
        /// <param name="data">data to return for column</param>
        /// <returns>"column LIKE '%data%'" escaped appropriately</returns>
        protected static string FormatParamLike(object column, string data) 
        {
            return FormatParam(column, "LIKE", "'%{0}%'", EscapeQuotes(data));
        }

        /// <summary>
        /// Formats "column = dbo.fnUserHandleFromID('data')" using the proper escape quotes.
        /// </summary>
        /// <param name="column">Column name</param>
        /// <param name="id">data to return for column</param>
        /// <returns>"column = dbo.fnUserHandleFromID('data')" escaped appropriately</returns>
        protected static string FormatParamUserHandleFromID(object column, string id) 
        {
            return FormatParam(column, "=", "dbo.fnUserHandleFromID('{0}')", EscapeQuotes(id));
        }

        /// <summary>
        /// Formats "column [operation] [targetFormat with eventual data]".
        /// </summary>
        /// <param name="column">Column name</param>
        /// <param name="operation">Operation</param>
        /// <param name="targetFormat">Target format of content</param>
        /// <param name="data">content</param>
        /// <returns>"column operation formatted-data"</returns>
        protected static string FormatParam(object column, string operation, string targetFormat, object data) 
        {
            return string.Format(
                "{0} {1} {2}", 
                column, 
                operation, 
                string.Format(targetFormat, data));
        }

        /// <summary>
        /// Formats "column IN (data1, data2, data3)".
        /// </summary>
        /// <param name="column">Column name</param>
        /// <param name="array">data to return for column</param>
        /// <returns>"column IN (data1, data2, data3)"</returns>
        protected static string FormatParamIn(object column, Array array) 
        {
            string result = string.Empty;
            if (array.Length > 0) 
            {
                StringBuilder list = new StringBuilder();
                foreach (object o in array) 
                {
                    if (list.Length != 0) 
                    {
                        list.Append(", ");
                    }
                    list.Append(o);
                }
                result = string.Format("{0} IN ({1})", column, list);
            }
            return result;
        }


        protected static string FormatParamInString(object column, Array array) 
        {
            string result = string.Empty;
            if (array.Length > 0) 
            {
                StringBuilder list = new StringBuilder();
                foreach (object o in array) 
                {
                    if (list.Length != 0) 
                    {
                        list.Append(", ");
                    }
                    list.Append(string.Format("'{0}'", EscapeQuotes(Convert.ToString(o))));
                }
                result = string.Format("{0} IN ({1})", column, list);
            }
            return result;
        }


        /// <summary>
        /// Formats "tablename.column IN (data1, data2, data3)".
        /// </summary>
        /// <param name="column">Column name</param>
        /// <param name="array">data to return for column</param>
        /// <param name="tableName">table name prefixed to the column</param>
        /// <returns>"tablename.column IN (data1, data2, data3)"</returns>
        protected static string FormatParamIn(object column, Array array, string tableName) 
        {
            string result = string.Empty;
            if (array.Length > 0) 
            {
                StringBuilder list = new StringBuilder();
                foreach (object o in array) 
                {
                    if (list.Length != 0) 
                    {
                        list.Append(", ");
                    }
                    list.Append(o);
                }
                result = string.Format("{0}.{1} IN ({2})", tableName, column, list);
            }
            return result;
        }
        #region ExecSelect

        internal virtual string[] GetSelectionFields() 
        {
            return new string[]{"*"};
        }

        protected string GetSelectionExpandedFields() 
        {
           return string.Join(", ", GetSelectionFields());
        }

        internal virtual string[] GetDefaultFilters(SqlTable table) 
        {
            string[] filters = null;
            SqlTable[] attachTables = new SqlTable[] {
                                      SqlTable.AccountGroupView,
                                      SqlTable.AccountGroup,
                                      SqlTable.AccountGroups,
                                      SqlTable.AccountGroupsView,
                                      SqlTable.AccountGroupView2,
                                      SqlTable.AccountGroup2,
                                      SqlTable.AccountGroups2
                                      };


            foreach(SqlTable attachTable in attachTables) 
            {
                if(table == attachTable) 
                {
                    filters = new string[]{FormatParamEqual(Column.Configuration.ServerGUID, 
                        "$(WelleTec_RemoteServer." + table.ToString() + "Guid)")};
                    break;
                }
            }

            return filters;
        }

        protected string GetDefaultExpandedFilters(SqlTable table) 
        {
            string[] filters = GetDefaultFilters(table);
            if (filters != null) 
            {
                return string.Join(" AND ", filters);
            }

            // If table is none of the above, return no filters
            return "";
        }



        internal static string CombineSelectConditions(string strQuery1, string strConjunction, string strQuery2) 
        {
            string result;

            if (strQuery1.Length != 0 && strQuery2.Length != 0) 
            {
                result = "(" + strQuery1 + " " + strConjunction + " " + strQuery2 + ")";
            }
            else 
            {
                result = strQuery1 + strQuery2;
            }
            return (result);
        }

        /// <summary>
        /// Execute a query on the specified table. WHERE1, WHERE2 and WHERE3 are
        /// concatenated together with an AND between each clause.
        /// </summary>
        /// <param name="table">The query table</param>
        /// <param name="WHERE1">where clause 1</param>
        /// <param name="WHERE2">where clause 2</param>
        /// <param name="WHERE3">where clause 3</param>
        protected void ExecSelect(SqlTable table, string WHERE1, string WHERE2, string WHERE3) 
        {
            ExecSelect(table, new string[]{WHERE1, WHERE2, WHERE3}, 0, 0, 0);
        }

        /// <summary>
        /// Execute a query on the specified table. WHERE1, WHERE2 and WHERE3 are
        /// concatenated together with an AND between each clause.
        /// </summary>
        /// <param name="table">The query table</param>
        /// <param name="WHERE1">where clause 1</param>
        /// <param name="WHERE2">where clause 2</param>
        /// <param name="WHERE3">where clause 3</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(SqlTable table, string WHERE1, string WHERE2, string WHERE3,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(table, new string[]{WHERE1, WHERE2, WHERE3}, 
                startRecord, maxRecords, maxRecordCount);
        }

        /// <summary>
        /// Executes an unrestricted select statement.
        /// </summary>
        /// <param name="table">The query table</param>
        /// <param name="WHERE1">where condition 1</param>
        /// <param name="WHERE2">where condition 2</param>
        protected void ExecSelect(SqlTable table, string WHERE1, string WHERE2) 
        {
            ExecSelect(table, new string[]{WHERE1, WHERE2}, 0, 0, 0);
        }

        protected void ExecSelect(SqlTable table, string WHERE1, string WHERE2, 
            string strJoins, bool hasJoinClause) 
        {
            if (hasJoinClause) 
            {
                ExecSelect(table, new string[]{WHERE1, WHERE2}, 0, 0, 0, strJoins);
                return;
            }
            ExecSelect(table, new string[]{WHERE1, WHERE2}, 0, 0, 0);
        }

        /// <summary>
        /// Executes an unrestricted select statement.
        /// </summary>
        /// <param name="table">The query table</param>
        /// <param name="WHERE1">where condition 1</param>
        /// <param name="WHERE2">where condition 2</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(SqlTable table, string WHERE1, string WHERE2,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(table, new string[]{WHERE1, WHERE2}, startRecord, maxRecords, maxRecordCount);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        /// <param name="WHERE">the where condition</param>
        protected void ExecSelect(SqlTable table, string WHERE) 
        {
            ExecSelect(table, new string[]{WHERE}, 0, 0, 0);
        }

        protected void ExecSelect(SqlTable table, string WHERE, 
            string strJoins, bool hasJoinClause) 
        {
            if (hasJoinClause) 
            {
                ExecSelect(table, new string[]{WHERE}, 0, 0, 0, strJoins);
                return;
            }
            ExecSelect(table, new string[]{WHERE}, 0, 0, 0);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        /// <param name="WHERE">the where condition</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(SqlTable table, string WHERE,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(table, new string[]{WHERE}, startRecord, maxRecords, maxRecordCount);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        protected void ExecSelect(SqlTable table) 
        {
            ExecSelect(table, new string[0], 0, 0, 0);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(SqlTable table,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(table, new string[0], startRecord, maxRecords, maxRecordCount);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        /// <param name="WHERE">an array of where conditions which are concatenated</param>
        protected void ExecSelect(SqlTable table, string[] WHERE) 
        {
            ExecSelect(table, WHERE, String.Empty, String.Empty, 0, 0, 0);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        /// <param name="WHERE">an array of where conditions which are concatenated</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(SqlTable table, string[] WHERE,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(table, WHERE, String.Empty, String.Empty, 
                startRecord, maxRecords, maxRecordCount);
        }

        protected void ExecSelect(SqlTable table, string[] WHERE,
            int startRecord, int maxRecords, int maxRecordCount, string strJoins) 
        {
            ExecSelect(table, WHERE, String.Empty, String.Empty, 
                startRecord, maxRecords, maxRecordCount, strJoins);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        /// <param name="Where">The WHERE conditions</param>
        protected void ExecSelect(SqlTable table, ArrayList WHERE) 
        {
            ExecSelect(table, WHERE, String.Empty, String.Empty, 0, 0, 0);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        /// <param name="Where">The WHERE conditions</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(SqlTable table, ArrayList WHERE,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(table, WHERE, String.Empty, String.Empty, 
                startRecord, maxRecords, maxRecordCount);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        /// <param name="WHERE">The WHERE conditions</param>
        /// <param name="OrderBy">The ordberby fields</param>
        /// <param name="OrderByFunction">if there are secondary functions that need to be applied to the 
        /// orderby field. Then they are listed here in Orderbyfunction</param>
        protected void ExecSelect(SqlTable table, ArrayList WHERE, 
            string OrderBy, string OrderByFunction) 
        {
            ExecSelect(table, (string[])WHERE.ToArray(typeof(string)),
                OrderBy, OrderByFunction, 0, 0, 0);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        /// <param name="WHERE">The WHERE conditions</param>
        /// <param name="OrderBy">The ordberby fields</param>
        /// <param name="OrderByFunction">if there are secondary functions that need to be applied to the 
        /// orderby field. Then they are listed here in Orderbyfunction</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(SqlTable table, ArrayList WHERE, 
            string OrderBy, string OrderByFunction,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(table, (string[])WHERE.ToArray(typeof(string)),
                OrderBy, OrderByFunction, startRecord, maxRecords, maxRecordCount);
        }

        protected void ExecSelect(SqlTable table, ArrayList WHERE,
            string OrderBy, string OrderByFunction,
            int startRecord, int maxRecords, int maxRecordCount,
            string strJoins) 
        {
            ExecSelect(table, (string[])WHERE.ToArray(typeof(string)),
                OrderBy, OrderByFunction, startRecord, maxRecords, maxRecordCount,
                strJoins);
        }


        protected void ExecCount(SqlTable table, ArrayList WHERE, 
            string OrderBy, string OrderByFunction,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            m_bJustCount = true;
            ExecSelect(table, (string[])WHERE.ToArray(typeof(string)),
                OrderBy, OrderByFunction, startRecord, maxRecords, maxRecordCount);
            m_bJustCount = false;
        }


        protected void ExecSelect(SqlTable table, string[] WHERE, 
            string OrderBy, string OrderByFunction) 
        {
            ExecSelect(GetSelectionExpandedFields(), table, WHERE, OrderBy, OrderByFunction, 
                0, 0, 0, null);
        }

        protected void ExecSelect(SqlTable table, string[] WHERE, 
            string OrderBy, string OrderByFunction,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(GetSelectionExpandedFields(), table, WHERE, OrderBy, OrderByFunction, 
                startRecord, maxRecords, maxRecordCount, null);
        }

        protected void ExecSelect(SqlTable table, string[] WHERE, 
            string OrderBy, string OrderByFunction,
            int startRecord, int maxRecords, int maxRecordCount,
            string strJoins) 
        {
            ExecSelect(GetSelectionExpandedFields(), table, WHERE, OrderBy, OrderByFunction, 
                startRecord, maxRecords, maxRecordCount, strJoins);
        }

        /// <summary>
        /// Executes an unrestricted select statement.
        /// </summary>
        /// <param name="columns">Column list to select</param>
        /// <param name="table">The query table</param>
        /// <param name="WHERE1">where condition 1</param>
        /// <param name="WHERE2">where condition 2</param>
        /// <param name="WHERE3">where condition 3</param>
        protected void ExecSelect(string columns, SqlTable table, 
            string WHERE1, string WHERE2, string WHERE3) 
        {
            ExecSelect(columns, table, new string[]{WHERE1, WHERE2, WHERE3}, 0, 0, 0);
        }

        /// <summary>
        /// Executes an unrestricted select statement.
        /// </summary>
        /// <param name="columns">Column list to select</param>
        /// <param name="table">The query table</param>
        /// <param name="WHERE1">where condition 1</param>
        /// <param name="WHERE2">where condition 2</param>
        /// <param name="WHERE3">where condition 3</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(string columns, SqlTable table, 
            string WHERE1, string WHERE2, string WHERE3,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(columns, table, new string[]{WHERE1, WHERE2, WHERE3}, 
                startRecord, maxRecords, maxRecordCount);
        }

        /// <summary>
        /// Executes an unrestricted select statement.
        /// </summary>
        /// <param name="columns">Column list to select</param>
        /// <param name="table">The query table</param>
        /// <param name="WHERE1">where condition 1</param>
        /// <param name="WHERE2">where condition 2</param>
        protected void ExecSelect(string columns, SqlTable table, string WHERE1, string WHERE2) 
        {
            ExecSelect(columns, table, new string[]{WHERE1, WHERE2}, 0, 0, 0);
        }

        /// <summary>
        /// Executes an unrestricted select statement.
        /// </summary>
        /// <param name="columns">Column list to select</param>
        /// <param name="table">The query table</param>
        /// <param name="WHERE1">where condition 1</param>
        /// <param name="WHERE2">where condition 2</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(string columns, SqlTable table, string WHERE1, string WHERE2,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(columns, table, new string[]{WHERE1, WHERE2}, startRecord, maxRecords, maxRecordCount);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        ///<param name="columns">Column list to select</param>
        /// <param name="WHERE">the where condition</param>
        protected void ExecSelect(string columns, SqlTable table, string WHERE) 
        {
            ExecSelect(columns, table, new string[]{WHERE}, 0, 0, 0);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        ///<param name="columns">Column list to select</param>
        /// <param name="WHERE">the where condition</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(string columns, SqlTable table, string WHERE,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(columns, table, new string[]{WHERE}, startRecord, maxRecords, maxRecordCount);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        ///<param name="columns">Column list to select</param>
        protected void ExecSelect(string columns, SqlTable table) 
        {
            ExecSelect(columns, table, new string[0], 0, 0, 0);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        ///<param name="columns">Column list to select</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(string columns, SqlTable table,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(columns, table, new string[0], startRecord, maxRecords, maxRecordCount);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        ///<param name="columns">Column list to select</param>
        /// <param name="WHERE">an array of where conditions which are concatenated</param>
        protected void ExecSelect(string columns, SqlTable table, string[] WHERE) 
        {
            ExecSelect(columns, table, WHERE, String.Empty, String.Empty, 0, 0, 0, null);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        ///<param name="columns">Column list to select</param>
        /// <param name="WHERE">an array of where conditions which are concatenated</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(string columns, SqlTable table, string[] WHERE,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(columns, table, WHERE, String.Empty, String.Empty, 
                startRecord, maxRecords, maxRecordCount, null);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        ///<param name="columns">Column list to select</param>
        /// <param name="Where">The WHERE conditions</param>
        protected void ExecSelect(string columns, SqlTable table, ArrayList WHERE) 
        {
            ExecSelect(columns, table, WHERE, String.Empty, String.Empty, 0, 0, 0, null);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        ///<param name="columns">Column list to select</param>
        /// <param name="Where">The WHERE conditions</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(string columns, SqlTable table, ArrayList WHERE,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(columns, table, WHERE, String.Empty, String.Empty, 
                startRecord, maxRecords, maxRecordCount, null);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        ///<param name="columns">Column list to select</param>
        /// <param name="WHERE">The WHERE conditions</param>
        /// <param name="OrderBy">The ordberby fields</param>
        /// <param name="OrderByFunction">if there are secondary functions that need to be applied to the 
        /// orderby field. Then they are listed here in Orderbyfunction</param>
        protected void ExecSelect(string columns, SqlTable table, ArrayList WHERE, 
            string OrderBy, string OrderByFunction) 
        {
            ExecSelect(columns, table, WHERE, OrderBy, OrderByFunction, 0, 0, 0, null);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        ///<param name="columns">Column list to select</param>
        /// <param name="WHERE">The WHERE conditions</param>
        /// <param name="OrderBy">The ordberby fields</param>
        /// <param name="OrderByFunction">if there are secondary functions that need to be applied to the 
        /// orderby field. Then they are listed here in Orderbyfunction</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(string columns, SqlTable table, ArrayList WHERE, 
            string OrderBy, string OrderByFunction,
            int startRecord, int maxRecords, int maxRecordCount) 
        {
            ExecSelect(columns, table, WHERE, OrderBy, OrderByFunction, 
                startRecord, maxRecords, maxRecordCount, null);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        ///<param name="columns">Column list to select</param>
        /// <param name="WHERE">The WHERE conditions</param>
        /// <param name="OrderBy">The ordberby fields</param>
        /// <param name="OrderByFunction">if there are secondary functions that need to be applied to the 
        /// orderby field. Then they are listed here in Orderbyfunction</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelect(string columns, SqlTable table, ArrayList WHERE, 
            string OrderBy, string OrderByFunction,
            int startRecord, int maxRecords, int maxRecordCount, string strJoins) 
        {
            ExecSelect(columns, table, (string[])WHERE.ToArray(typeof(string)), OrderBy, 
                OrderByFunction, startRecord, maxRecords, maxRecordCount, strJoins);
        }


        protected void ExecSelect(string columns, SqlTable table, string[] WHERE, 
            string OrderBy, string OrderByFunction,
            int startRecord, int maxRecords, int maxRecordCount,
            string strJoins) 
        {
            ExecSelect(columns, table, table.ToString(), WHERE, 
                OrderBy, OrderByFunction, startRecord, maxRecords, maxRecordCount,
                strJoins);
        }

        /// <summary>
        /// Execute a query on the default table for this content class.
        /// </summary>
        /// <param name="WHERE">The WHERE conditions</param>
        /// <param name="OrderBy">The ordberby fields</param>
        /// <param name="OrderByFunction">if there are secondary functions that need to be applied to the 
        /// orderby field. Then they are listed here in Orderbyfunction</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        protected void ExecSelectFunction(SqlTable tableUpdate, string strSelectTable, string[] WHERE, string OrderBy) 
        {
            ExecSelectFunction(tableUpdate, strSelectTable, WHERE, OrderBy, string.Empty, 0, 0, 0, null);
        }

        protected void ExecSelectFunction(SqlTable tableUpdate, string strSelectTable, string[] WHERE, 
            string OrderBy, string OrderByFunction,
            int startRecord, int maxRecords, int maxRecordCount,
            string strJoins) 
        {
            ExecSelect(GetSelectionExpandedFields(), tableUpdate, strSelectTable, WHERE, 
                OrderBy, OrderByFunction, startRecord, maxRecords, maxRecordCount,
                strJoins);
        }

        /// <summary>
        /// Instructs the SQL database to read uncommitted updates from transactions 
        /// </summary>
        /// <remarks>
        /// Used to solve a problem where we have a lot of unbounded rows in transactions and want to 
        /// see the changes prior to the transaction's commit or rollback
        /// It is afterwards reset to COMMITTED
        /// </remarks>
        private string AddUncommitted(string sSelect)
        {
            return "SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED\r\n" + sSelect + "\r\nSET TRANSACTION ISOLATION LEVEL READ COMMITTED";
        }

        /// <summary>
        /// Executes a custom select on the database via the Server object.
        /// The WHERE conditions are concatenated together with an 
        /// AND between each clause.
        /// </summary>
        /// <param name="columns">Columns to select</param>
        /// <param name="tableUpdate">The componenet table</param>
        /// <param name="strSelectTable">The table to use for the select</param>
        /// <param name="WHERE">WHERE conditions</param>
        /// <param name="OrderBy">ORDER BY column</param>
        /// <param name="OrderByFunction">Function used in OrderBy column</param>
        /// <param name="startRecord">Start Record; 0 means from start</param>
        /// <param name="maxRecords">Max records returned; 0 means all that met requirements</param>
        /// <param name="maxRecordCount">Max records to scan in query on server side; 0 means all</param>
        /// <param name="strJoins">custom select joins to extract from other tables</param>
        protected void ExecSelect(string columns, SqlTable tableUpdate, string strSelectTable, string[] WHERE, 
            string OrderBy, string OrderByFunction,
            int startRecord, int maxRecords, int maxRecordCount,
            string strJoins) 
        {
            bool bUsingSqlServer2000Paging = (startRecord != 0 || maxRecords != 0);
            string strSelect = string.Format("SELECT {0} FROM {1} ", columns, strSelectTable);
            if (bUsingSqlServer2000Paging) 
            {
                // add tablename with "AS", so we have some unique column name that we can refer
                // to when we use our sub-select in tt_start.
                strSelect += " AS " + tableUpdate;
            }

            string strCount;
            if (maxRecordCount > 0) 
            {
                strCount = string.Format("SELECT TOP {0} handle FROM {1} ", 
                    maxRecordCount + 1, strSelectTable);
            }
            else 
            {
                strCount = string.Format("SELECT COUNT(1) FROM {0} ", strSelectTable);
            }

            if (strJoins != null) 
            {
                strSelect += " " + strJoins;
            }

            string strCompTable = GetDefaultExpandedFilters(tableUpdate);

            string strSelectWhere = "";
            if (WHERE != null && WHERE.Length > 0) 
            {
                strSelectWhere = string.Join(" AND ", WHERE);
            }
            strSelectWhere = CombineSelectConditions(strSelectWhere, " AND ", strCompTable);
            if (strSelectWhere.Length > 0) 
            {
                strSelect += " WHERE ";
                strCount += " WHERE ";
            }
            strSelectWhere = ExpandMacros(strSelectWhere);
            strSelect = ExpandMacros(strSelect);

            strSelectWhere = ConvertTimesFromSpecifiedLocalTime(strSelectWhere);
            strSelect = ConvertTimesFromSpecifiedLocalTime(strSelect);

            strSelect += strSelectWhere;
            strCount += strSelectWhere;
            if (maxRecordCount > 0) 
            {
                strCount = string.Format("Select COUNT(1) FROM ({0}) AS tCOUNT", strCount);
            }
            if (!string.IsNullOrEmpty(OrderBy))
            {
                strSelect += " ORDER BY " + OrderBy;
            }

            WelleTec.Api.Client.Server.trace.Info("Executing Select Statement: " + strSelect);

            if (!bUsingSqlServer2000Paging) 
            {
                if (m_bJustCount) 
                {
                    m_totalCount = (int)m_server.RemoteServer.ExecuteScalar(this.Server.ConnectionInfo.CallerInfo, AddUncommitted(strCount));
                }
                else 
                {
                    Table = m_server.RemoteServer.SqlFill(this.Server.ConnectionInfo.CallerInfo, AddUncommitted(strSelect), strSelectTable);
                    m_totalCount = m_data.Rows.Count;
                }
            }
            else 
            {
                // SQL Server 2000 paging method.
                if (!m_bJustCount)
                {
                    string handle = tableUpdate + ".handle";
                    string strWhere = string.IsNullOrEmpty(strSelectWhere) ? string.Empty : "("+strSelectWhere+")";
                    string strOrderBy = string.IsNullOrEmpty(OrderBy) ? handle + " DESC" : OrderBy;

                    // Locate the Where statement and select everything up to it to use as the SELECT
                    int firstWhere = strSelect.IndexOf("WHERE", StringComparison.Ordinal);
                    string strSelectInEmbedded;
                    if (firstWhere > 0)
                    {
                        strSelectInEmbedded = strSelect.Remove(firstWhere);
                    }
                    else
                    {
                        firstWhere = strSelect.IndexOf("ORDER BY", StringComparison.Ordinal);
                        strSelectInEmbedded = firstWhere > 0 ? strSelect.Remove(firstWhere) : strSelect;
                    }
                    
                    // Remove "SELECT" from the String
                    strSelectInEmbedded = strSelectInEmbedded.Remove(0, 6);

                    // Build the query
                    StringBuilder pagingQuery = new StringBuilder();

                    // Build the SELECT TOP (MAX RECORDS) statements
                    pagingQuery.Append(string.Format("Select {0}{1} WHERE ", maxRecords > 0 ? "TOP " + maxRecords + " " : string.Empty, strSelectInEmbedded));

                    // Add any where we need that are not built around the handle
                    if (!string.IsNullOrEmpty(strWhere))
                    {
                        pagingQuery.Append(string.Format("{0} AND ", strWhere));
                    }

                    // Handle Criteria string is "SELECT TOP (MAX RECORDS) [COLUMNLIST] FROM [TABLE] WHERE [HANDLE] NOT IN ("
                    pagingQuery.Append(string.Format("{0} NOT IN (SELECT TOP {1} {0} ", handle, startRecord));

                    // Determine whether we're working from a standard table or an sqlselectfunction table
                    if (!string.IsNullOrEmpty(OrderByFunction) && !string.IsNullOrEmpty(OrderBy))
                    {
                        // Allows for ordering values off of results from a function as opposed to a straight table;
                        // the derived table takes the table's name, so the table's handle column names its rows
                        string[] cols = OrderBy.Split(' ');

                        pagingQuery.Append(string.Format("From (Select *, {0} As {1} From {2}) {3} ",
                            OrderByFunction, cols[0], strSelectTable, tableUpdate));
                    }
                    else if (strSelectTable.Contains("dbo."))
                    {
                        pagingQuery.Append(string.Format("From {0} AS {1} ", strSelectTable, tableUpdate));
                    }
                    else
                    {
                        pagingQuery.Append(string.Format("From {0} ", strSelectTable));
                    }

                    // Again, add in any where we need that are not built around the handle
                    if (!string.IsNullOrEmpty(strWhere))
                    {
                        pagingQuery.Append(string.Format("WHERE {0} ", strWhere));
                    }

                    // Add the ORDER BY statement for the Handle order closure
                    pagingQuery.Append(string.Format("ORDER BY {0}) ORDER BY {0}", strOrderBy));
                    
                    string tableName = strSelectTable;
                    if (strSelectTable != tableUpdate.ToString()) {
                        tableName = tableUpdate.ToString();
                    }

                    // Finally, execute the query
                    Table = m_server.RemoteServer.SqlFill(this.Server.ConnectionInfo.CallerInfo, AddUncommitted(pagingQuery.ToString()), tableName);
                }

                // Next, the total count of records.
                if (m_UseTotalCount || m_bJustCount)
                {
                    m_totalCount = (int)m_server.RemoteServer.ExecuteScalar(this.Server.ConnectionInfo.CallerInfo, AddUncommitted(strCount));
                }
                else
                {
                    m_totalCount = Count;
                }
            }

            if (!m_bJustCount) 
            {
                Table.TableName = tableUpdate.ToString();
                if (ApiBase.Hook != null)
                {
                    ApiBase.Hook.OnSelect(Table);
                }
            }
        }


        /// <summary>
        /// Find all the dates in the WHERE string which specify a specific timezone and set 
        /// the date to match the local timezone.
        /// </summary>
        /// <param name="strSQL">WHERE string</param>
        protected string ConvertTimesFromSpecifiedLocalTime(string strSQL) 
        {
            // regular expression that matches: hh:mm:ss
            string strTime = @":d+[\::d+]+";

            // regular expression that matches: hh-mm-ss
            string strDate = @":d+[\-:d+]+";

            // regular expression that matches the following cases: hh:mm:ss, hh:mm:ss dd-mm-yyyy, 
            // dd-mm-yyyy hh:mm:ss, dd-mm-yyyy.
            //
            string pattern = String.Format(@"'({0}|{0}:b+{1}|{1}:b+{0}|{1})'", strTime, strDate);
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(pattern);

            // Create a matcher with an input string.
            System.Text.RegularExpressions.Match m = re.Match(strSQL);
            while (m.Success) 
            {
                // if there is a group
                if (m.Groups.Count > 1) 
                {
                    System.Text.RegularExpressions.Group group = m.Groups[1];
                    try 
                    {
                        DateTime t = Convert.ToDateTime(group.Value);
                        strSQL = strSQL.Replace(m.Value, 
                            this.Server.ConnectionInfo.TimeZone.ToUniversalTime(t).ToString());
                    }
                    catch (Exception e) 
                    {
                        WelleTec.Api.Client.Server.trace.Error("Converting string to DateTime", e);
                    }
                }

                m = m.NextMatch();
            }

            return strSQL;
        }

        /// <summary>
        /// Find all the dates in the Table and convert them to the 
        /// specified timezone.
        /// </summary>
        /// <param name="bToLocal">Convert to local time?</param>
        protected void ConvertTimesToSpecifiedTime(bool bToLocal) 
        {
            // Collect all the date fields record in an ArrayList
            ArrayList dateFields = new ArrayList();
            foreach (DataColumn colData in Table.Columns) 
            {
                if (colData.DataType == typeof(DateTime)) 
                {
                    dateFields.Add(colData);
                }
            }

            // Now go through each row regardless of filter and convert them as needed.
            foreach (DataRow rowData in Table.Rows) 
            {
                foreach (DataColumn colData in dateFields) 
                {
                    if (rowData[colData] != null && 
                        rowData[colData] != DBNull.Value) 
                    {
                        if (bToLocal) 
                        {
                            rowData[colData] = Server.DBTimeToLocalTime(
                                Convert.ToDateTime(rowData[colData]));
                        }
                        else 
                        {
                            rowData[colData] = Server.LocalTimeToDBTime(
                                Convert.ToDateTime(rowData[colData]));
                        }
                    }
                }
            }
        }

        private string ExpandMacros(string strSrc) 
        {
            return Strings.ExpandMacros(strSrc, Server.ConnectionInfo, "ConnectionInfo");
        }

        #endregion


        protected int ExecDelete(SqlTable table, ArrayList WHERE) 
        {
            return ExecDelete(table, (string[])WHERE.ToArray(typeof(string)));
        }

        protected int ExecDelete(SqlTable table, params string[] WHERE) 
        {
            int retVal = m_server.RemoteServer.SqlDelete(
                    m_server.ConnectionInfo.CallerInfo,
                    table,
                    String.Join(" AND ", WHERE));
            m_totalCount -= retVal;
            if (m_totalCount < 0) 
            {
                m_totalCount = 0;
            }
            return retVal;
        }

        protected void GetSchema(SqlTable table) 
        {
            Table = m_server.RemoteServer.SqlGetSchema(m_server.ConnectionInfo.CallerInfo, table);
        }

        protected void GetSchema(string strObject) 
        {
            Table = m_server.RemoteServer.SqlGetSchema(m_server.ConnectionInfo.CallerInfo, strObject);
        }

    }
}
