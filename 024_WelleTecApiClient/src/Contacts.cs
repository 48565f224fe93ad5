/*
 * Loads sets of contact rows from the Contacts table through the base class's select methods and
 * wraps single rows as Contact objects. Each constructor picks one query: the table layout only,
 * one row by handle, rows by ID and owner, every row of one owner (plain, ordered or paged), or a
 * search built from a Filter. The Filter constructor turns each non-empty criterion into a SQL
 * predicate string, doubling single quotes in text values, and hands the list to ExecSelect
 * together with ordering and paging values. The nested Filter also packs a user's extra phonebook
 * IDs into one delimited string that the constructor splits again.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using WelleTec.Api.Common;
using WelleTec.Tools;
using static WelleTec.Api.Common.RFApi32;

//-------------------------------------------------------------------------
//
// Contacts
//
// Class for accessing many contacts
//
//-------------------------------------------------------------------------

namespace WelleTec.Api.Client
{
public class Contacts:ApiBaseTable
{
	internal Contacts(Server ServerConnection, object Parent):
		base(ServerConnection,Parent)
	{
        // Only the table layout is requested here; no filter is given, unlike the other
        // constructors.
        this.GetSchema(SqlTable.Contacts);
	}

	internal Contacts(Server ServerConnection, object Parent, int ContactHandle):
		base(ServerConnection,Parent)
	{
        this.ExecSelect(SqlTable.Contacts,ApiBaseTable.FormatParamEqual(SqlColumn.handle,ContactHandle));
	}

    internal Contacts(Server ServerConnection, object Parent, string ContactID, string OwnerID):
        base(ServerConnection,Parent)
    {
        this.ExecSelect(SqlTable.Contacts,
            ApiBaseTable.FormatParamEqual(SqlColumn.ID,ContactID),
            ApiBaseTable.FormatParamUserHandleFromID(SqlColumn.OwnerHandle,OwnerID));
    }

    internal Contacts(Server ServerConnection, object Parent, string UserID):
        base(ServerConnection,Parent)
    {
        this.ExecSelect(SqlTable.Contacts, ApiBaseTable.FormatParamUserHandleFromID(SqlColumn.OwnerHandle,UserID));
    }

    internal Contacts(Server ServerConnection, object Parent, string UserID, bool isOrdered, string orderBy):
        base(ServerConnection,Parent)
    {
        ArrayList filters = new ArrayList();
        filters.Add(ApiBaseTable.FormatParamUserHandleFromID(SqlColumn.OwnerHandle,UserID));

        // The owner predicate goes into a list so that the list overload, which accepts an order
        // clause, can be used; the last argument is passed as an empty string.
        this.ExecSelect(SqlTable.Contacts, filters,orderBy,"");
    }

    internal Contacts(Server ServerConnection, object Parent, string UserID, int startRecord, int maxRecords, int maxRecordCount) :
        base(ServerConnection,Parent)
	{
	    // The paging values are passed through unchanged together with the single owner predicate.
	    this.ExecSelect(SqlTable.Contacts, 
            ApiBaseTable.FormatParamUserHandleFromID(
                SqlColumn.OwnerHandle,
                UserID),
                startRecord,maxRecords,
            maxRecordCount);
	}

    private static string EscapeSql(string strValue)
    {
        // Doubles each single quote so that a value such as O'Neil becomes O''Neil inside a quoted
        // SQL literal; null stays null.
        return strValue == null ? null : strValue.Replace("'", "''");
    }

    private static void AddFilter(ArrayList arFilters, string strFormat, Column.Contacts col, string strValue)
    {
        // A null or empty value adds no predicate, so an unset text criterion does not narrow the
        // search.
        if(strValue != null && strValue.Length > 0)
        {
		    arFilters.Add(String.Format(strFormat,
                col,
				EscapeSql(strValue))
			    );
        }
    }

    private static void AddFilter(ArrayList arFilters, string strFormat, Column.Contacts col1, string strValue, Column.Contacts col2)
    {
        if(strValue != null && strValue.Length > 0)
        {
		    // The format may use {1} twice, as the fax and voice patterns do, so that one value is
		    // matched against two columns.
		    arFilters.Add(String.Format(strFormat,
                col1,
                EscapeSql(strValue),
                col2)
            );
        }
    }

    private static void AddFilter(ArrayList arFilters,string strFormat, Column.Contacts col, ulong ulValue)
    {
        // Zero adds nothing, so a Flags or NotFlags value of 0 leaves the flags column unfiltered.
        if(ulValue > 0)
        {
            arFilters.Add(String.Format(strFormat,
                col,
                ulValue));
        }
    }

    internal Contacts(Server ServerConnection, object Parent, Contacts.Filter filter):
        base(ServerConnection,Parent)
    {
        ArrayList arFilters = new ArrayList();

        // Without other phonebooks only the owner's own contacts are selected, and a null or empty
        // OwnerID adds no owner predicate at all.
        if(filter.OtherPhonebooks == null || filter.OtherPhonebooks.Length == 0)
        {
            Contacts.AddFilter(arFilters,@"{0} = dbo.fnUserHandleFromID('{1}')",Column.Contacts.OwnerHandle,filter.OwnerID);
        }
        else
        {
            // Construct the phonebooks OR clause
            StringBuilder sbPhonebooks = new StringBuilder();
            sbPhonebooks.Append("(");
            // In this branch the owner's own term is written even when OwnerID is empty.
            sbPhonebooks.Append(String.Format(@"{0} = dbo.fnUserHandleFromID('{1}')",Column.Contacts.OwnerHandle,EscapeSql(filter.OwnerID)));
            // Rows from other phonebooks must have the published bit set in their flags column.
            System.String szPublicFlags = System.Convert.ToUInt64(PHONEFLAG.PHONEFLAG_PUBLISHED).ToString();
            String strPublicPred = String.Format(@"{0} & {1} != 0",Column.Contacts.Flags,szPublicFlags);
            
            // For "bob,pw;carol,;" the split gives "bob,pw", "carol," and a trailing "", and the
            // part before the comma is taken as the user ID, so the clause becomes (own OR (bob
            // AND published) OR (carol AND published)); the empty trailing record is skipped by
            // the length check.
            string[] strAr = filter.OtherPhonebooks.Split(Contacts.Filter.RECORD_DELIM);
            String strPhonebookUserID;
            foreach(String strRecord in strAr)
            {
                strPhonebookUserID = strRecord;
                strPhonebookUserID = strPhonebookUserID.Split(Contacts.Filter.COLUMN_DELIM)[0];
                if(strPhonebookUserID.Length != 0)
                {
                    sbPhonebooks.Append(String.Format(@" OR ({0} = dbo.fnUserHandleFromID('{1}') AND {2})",Column.Contacts.OwnerHandle,EscapeSql(strPhonebookUserID),strPublicPred));
                }
            }
            sbPhonebooks.Append(")");

            // The whole OR group is stored as one entry, so it combines with the other predicates
            // as a single unit.
            arFilters.Add(sbPhonebooks.ToString());
        }

        // Text criteria match by substring, because each value is placed between % wildcards.
        Contacts.AddFilter(arFilters,@"{0} LIKE '%{1}%'", Column.Contacts.ID,filter.ID);
        Contacts.AddFilter(arFilters,@"{0} LIKE '%{1}%'", Column.Contacts.Name,filter.Name);
        Contacts.AddFilter(arFilters,@"({0} LIKE '%{1}%' OR {2} LIKE '%{1}%')",Column.Contacts.PrimaryFax,filter.FaxNumber,Column.Contacts.SecondaryFax);
        Contacts.AddFilter(arFilters,@"{0} LIKE '%{1}%'",Column.Contacts.EmailAddress,filter.Email);
        Contacts.AddFilter(arFilters,@"{0} LIKE '%{1}%'", Column.Contacts.Company,filter.Company);
        Contacts.AddFilter(arFilters,@"{0} LIKE '%{1}%'", Column.Contacts.MobilePhone,filter.Mobile);
        Contacts.AddFilter(arFilters,@"({0} LIKE '%{1}%' OR {2} LIKE '%{1}%')",Column.Contacts.PrimaryVoice,filter.Voice,Column.Contacts.SecondaryVoice);
        Contacts.AddFilter(arFilters,@"{0} LIKE '%{1}%'", Column.Contacts.City,filter.City);
        // Flags keeps rows that have at least one of the given bits set; NotFlags keeps only rows
        // that have none of its bits set.
        Contacts.AddFilter(arFilters,@"({0} & {1}) != 0", Column.Contacts.Flags,(ulong)filter.Flags);
        Contacts.AddFilter(arFilters,@"({0} & {1}) = 0", Column.Contacts.Flags,(ulong)filter.NotFlags);
        
        // Ordering and paging come from the filter; the conj field is not passed.
        this.ExecSelect(SqlTable.Contacts,arFilters,filter.OrderBy,String.Empty, filter.StartRecord,filter.MaxRecords, filter.MaxRecordCount);
    }

	public Contact this[int Index]
	{
		get
		{
			// A new Contact is built over the row at Index on each access; an index outside the
			// loaded rows throws from the row collection.
			return new Contact(m_server, this, m_data.Rows[Index]);
		}

	}
    public Contact New()
    {
        // The create permission is checked before the unsaved Contact is handed out.
        this.DemandCreate();
        return new Contact(m_server,this);
    }

    public Recipients ConvertToRecipients()
    {
        return new Recipients(m_server,this,this);
    }

    public Contact.Contents ConvertToContents()
    {
        return new Contact.Contents(m_server,this,this);
    }

    public void DemandCreate()
    {
        // New relies on this check; callers can also use it to test the permission before they
        // create contacts.
        this.m_server.DemandWritePermission(DLGPERM_W.DLGP_CREATEDOCUMENTS);
    }
    public class Filter
    {
        public Filter()
        {
            // A new filter starts with every criterion cleared through Empty.
            this.Empty();
        }
        public void Empty()
        {
            this.Name = null;
            this.FaxNumber = null;
            this.Email = null;
            this.Company = null;
            this.Mobile = null;
            this.Voice = null;
            this.City = null;
            this.OwnerID = null;
            this.m_OtherPhonebooks=null;
            this.Flags = 0;
            this.NotFlags = 0;
            this.conj = LogicalConjunction.AND;
            this.OrderBy = null;
            this.StartRecord = 0;
            this.MaxRecords=0;
            this.MaxRecordCount=0;
        }
        
        public string OwnerID;
        /// <summary>
        /// Outside code can read this value but cannot set it; only SetOtherPhonebooks and Empty
        /// change it.
        /// </summary>
        private string m_OtherPhonebooks;
        public string OtherPhonebooks
        {
            get
            {
                return this.m_OtherPhonebooks;
            }
        }

        /// <summary>
        /// Checks the user's four slots in order, and each non-empty ID appends "ID,password;" with
        /// the password left out when it is empty; the return value counts the IDs added. Any
        /// earlier value is replaced, and a user with no IDs leaves an empty string, which the
        /// constructor treats like null.
        /// </summary>
        public uint SetOtherPhonebooks(WelleTec.Api.Client.User u)
        {
            uint count=0;
            StringBuilder sb = new StringBuilder();
            if(!(u.OtherPhonebookUserID1 == null || u.OtherPhonebookUserID1.Length == 0))
            {
                sb.Append(u.OtherPhonebookUserID1).Append(COLUMN_DELIM);
                if(!(u.OtherPhonebookPassword1 == null || u.OtherPhonebookPassword1.Length == 0))
                {
                    sb.Append(u.OtherPhonebookPassword1);
                }
                sb.Append(RECORD_DELIM);
                count++;
            }
            if(!(u.OtherPhonebookUserID2 == null || u.OtherPhonebookUserID2.Length == 0))
            {
                sb.Append(u.OtherPhonebookUserID2).Append(COLUMN_DELIM);
                if(!(u.OtherPhonebookPassword2 == null || u.OtherPhonebookPassword2.Length == 0))
                {
                    sb.Append(u.OtherPhonebookPassword2);
                }
                sb.Append(RECORD_DELIM);
                count++;
            }
            if(!(u.OtherPhonebookUserID3 == null || u.OtherPhonebookUserID3.Length == 0))
            {
                sb.Append(u.OtherPhonebookUserID3).Append(COLUMN_DELIM);
                if(!(u.OtherPhonebookPassword3 == null || u.OtherPhonebookPassword3.Length == 0))
                {
                    sb.Append(u.OtherPhonebookPassword3);
                }
                sb.Append(RECORD_DELIM);
                count++;
            }
            if(!(u.OtherPhonebookUserID4 == null || u.OtherPhonebookUserID4.Length == 0))
            {
                sb.Append(u.OtherPhonebookUserID4).Append(COLUMN_DELIM);
                if(!(u.OtherPhonebookPassword4 == null || u.OtherPhonebookPassword4.Length == 0))
                {
                    sb.Append(u.OtherPhonebookPassword4);
                }
                sb.Append(RECORD_DELIM);
                count++;
            }
            this.m_OtherPhonebooks = sb.ToString();
            return count;
        }
        /// <summary>
        /// SetOtherPhonebooks writes with these delimiters and the filter constructor splits with
        /// them, so both must agree.
        /// </summary>
        internal static char RECORD_DELIM = ';';
        internal static char COLUMN_DELIM = ',';

        public string ID;
        public string Name;
        public string FaxNumber;
        public string Email;
        public string Company;
        public string Mobile;
        public string Voice;
        public string City;
        /// <summary>
        /// Flags and NotFlags are cast to ulong and tested bitwise against the flags column.
        /// </summary>
        public PHONEFLAG Flags;
        public PHONEFLAG NotFlags;
        public LogicalConjunction conj;
        public string OrderBy;
        public int StartRecord;
        public int MaxRecords;
        public int MaxRecordCount;
    }
}
}
