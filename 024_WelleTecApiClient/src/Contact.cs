/*
 * Wraps one row of the contacts table as a Contact, exposing its columns and flag bits as
 * properties and routing edits and deletions through server permission checks. A contact flagged
 * as a group entry acts as a distribution list. Its members are read through Contents, which
 * queries a server-side table function for the list handle. They are rewritten by UpdateContents,
 * which replaces every DistributionLists row for that handle. Contents can also be built from a
 * contacts table, turning each filled fax, email or mobile column into a separate typed member
 * row.
 */
using System;
using System.Data;
using WelleTec.Api.Common;
using WelleTec.Tools;
using static WelleTec.Api.Common.RFApi32;
using System.ComponentModel;

namespace WelleTec.Api.Client
{
public class Contact:ApiBaseRow
{
    internal Contact(Server ServerConnection, Object Parent):
    base(ServerConnection,Parent)
    {
    }
    internal Contact(Server ServerConnection, Object Parent, System.Data.DataRow ContactRow):
    base(ServerConnection,Parent,ContactRow)
    {
    }

    /// <summary>
    /// Matches names case-insensitively, so "email" and "EMAIL" both give Email; Enum.Parse also
    /// accepts a numeric string such as "2", giving Fax. Any parse failure, including a null or
    /// unknown name, returns Invalid instead of throwing.
    /// </summary>
    public static Contact.Type ParseType(string strContactType)
    {
        try
        {
            return (Contact.Type)Convert.ToInt32(Enum.Parse(typeof(Contact.Type),strContactType,true));
        }
        catch
        {
            return Contact.Type.Invalid;
        }
    }

    /// <summary>
    /// Replaces the list's membership rather than merging: all existing rows for this handle are
    /// deleted first, then one row per entry in contents is written. An empty contents leaves the
    /// list with no members.
    /// </summary>
    public void UpdateContents(Contact.Contents contents)
    {
        // The schema is fetched only to get an empty table with the DistributionLists columns, so
        // new rows can be built with NewRow.
        DataTable tableEmpty = m_server.RemoteServer.SqlGetSchema(m_server.ConnectionInfo.CallerInfo, SqlTable.DistributionLists);
        this.Server.RemoteServer.SqlDelete(m_server.ConnectionInfo.CallerInfo,SqlTable.DistributionLists, Column.DistributionLists.ListHandle.ToString() + "=" + handle);

        foreach(DataRow rowSrc in contents.Rows)
        {
            // Each source row is wrapped as a Content so its handle and type string can be read
            // through the row accessors.
            Contact.Content content = new Content(this.Server,this,rowSrc);
            DataRow rowDest = tableEmpty.NewRow();
            rowDest[Column.DistributionLists.ListHandle.ToString()] = this.handle;
            rowDest[Column.DistributionLists.ItemHandle.ToString()] = content.handle;
            rowDest[Column.DistributionLists.ContactType.ToString()] = content.Type;
            tableEmpty.Rows.Add(rowDest);
        }
        // Sends all collected rows in one call; nothing is written between the delete and this
        // point.
        m_server.RemoteServer.SqlUpdate(m_server.ConnectionInfo.CallerInfo,tableEmpty);
    }

    /// <summary>
    /// A distribution list can only fill a recipient as Group; an ordinary contact may fill with
    /// any type, and the chosen type decides which column is copied.
    /// </summary>
    public void FillRecipientRow(System.Data.DataRow rowRecipient, Contact.Type type)
    {
        if(this.IsList && type != Contact.Type.Group)
            throw new LorvidexException("Attempt to fill recipient with type "+ type.ToString() + " where source was a distribution list");

        Recipients.CopyContact(this.Row,type,ref rowRecipient);
    }

    /// <summary>
    /// The read-only and permission checks run first, so a refused delete throws without reaching
    /// DeleteContact.
    /// </summary>
    public void Delete()
    {
        this.DemandDelete();
        this.m_server.RemoteServer.DeleteContact(m_server.ConnectionInfo.CallerInfo,this.handle);
    }

    public void DemandEdit()
    {
        this.m_server.DemandWritePermission(DLGPERM_W.DLGP_EDITDOCUMENTS);
    }

    /// <summary>
    /// The read-only flag is checked first, so a read-only contact throws naming its ID even when
    /// the caller holds delete permission.
    /// </summary>
    public void DemandDelete()
    {
        if(this.ReadOnly)
            throw new LorvidexException(String.Format("Contact:{0} is marked read only and cannot be deleted",ID));
        this.m_server.DemandDeletePermission(DLGPERM_D.DLGP_DELETEDOCUMENTS);
    }

    /// <summary>
    /// Each read builds a new Contents, which runs a fresh server query for this contact's handle,
    /// so keep the result rather than reading the property repeatedly.
    /// </summary>
    public Contents Members
    {
        get
        {
            return new Contents(this.m_server,this,this);
        }
    }

    /// <summary>
    /// This and the four flag properties below all use the single Flags column, each reading or
    /// writing its own PHONEFLAG bit.
    /// </summary>
    public bool IsList
    {
        get
        {
            return this.get_Flag(Column.Contacts.Flags,PHONEFLAG.PHONEFLAG_GROUPENTRY);
        }
        set
        {
            this.set_Flag(Column.Contacts.Flags,PHONEFLAG.PHONEFLAG_GROUPENTRY,value);
        }
    }

    public bool Published
    {
        get
        {
            return this.get_Flag(Column.Contacts.Flags,PHONEFLAG.PHONEFLAG_PUBLISHED);
        }
        set
        {
            this.set_Flag(Column.Contacts.Flags,PHONEFLAG.PHONEFLAG_PUBLISHED,value);
        }
    }

    public bool ExternallyAvailable
    {
        get
        {
            return this.get_Flag(Column.Contacts.Flags,PHONEFLAG.PHONEFLAG_EXTAVAIL);
        }
        set
        {
            this.set_Flag(Column.Contacts.Flags,PHONEFLAG.PHONEFLAG_EXTAVAIL,value);
        }
    }

    public bool ReadOnly
    {
        get
        {
            return this.get_Flag(Column.Contacts.Flags,PHONEFLAG.PHONEFLAG_READONLY);
        }
        set
        {
            this.set_Flag(Column.Contacts.Flags,PHONEFLAG.PHONEFLAG_READONLY,value);
        }
    }

    public bool HideFromCCList
    {
        get
        {
            return this.get_Flag(Column.Contacts.Flags,PHONEFLAG.PHONEFLAG_HIDEFROMCC);
        }
        set
        {
            this.set_Flag(Column.Contacts.Flags,PHONEFLAG.PHONEFLAG_HIDEFROMCC,value);
        }
    }

    public int OwnerHandle
    {
        get { return this.get_intProp(Column.Contacts.OwnerHandle); }
        set { this.set_Prop(Column.Contacts.OwnerHandle, value); }
    }

    public string ID
    {
        get { return this.get_strProp(Column.Contacts.ID); }
        set { this.set_Prop(Column.Contacts.ID, value); }
    }

    public string Name
    {
        get { return this.get_strProp(Column.Contacts.Name); }
        set { this.set_Prop(Column.Contacts.Name, value); }
    }

    public string Company
    {
        get { return this.get_strProp(Column.Contacts.Company); }
        set { this.set_Prop(Column.Contacts.Company, value); }
    }

    public string City
    {
        get { return this.get_strProp(Column.Contacts.City); }
        set { this.set_Prop(Column.Contacts.City, value); }
    }

    public string Address
    {
        get { return this.get_strProp(Column.Contacts.Address1); }
        set { this.set_Prop(Column.Contacts.Address1, value); }
    }

    public string PrimaryFax
    {
        get { return this.get_strProp(Column.Contacts.PrimaryFax); }
        set { this.set_Prop(Column.Contacts.PrimaryFax, value); }
    }

    public string SecondaryFax
    {
        get { return this.get_strProp(Column.Contacts.SecondaryFax); }
        set { this.set_Prop(Column.Contacts.SecondaryFax, value); }
    }

    public string PrimaryVoice
    {
        get { return this.get_strProp(Column.Contacts.PrimaryVoice); }
        set { this.set_Prop(Column.Contacts.PrimaryVoice, value); }
    }

    public string SecondaryVoice
    {
        get { return this.get_strProp(Column.Contacts.SecondaryVoice); }
        set { this.set_Prop(Column.Contacts.SecondaryVoice, value); }
    }

    public string MobilePhone
    {
        get { return this.get_strProp(Column.Contacts.MobilePhone); }
        set { this.set_Prop(Column.Contacts.MobilePhone, value); }
    }

    public string EmailAddress
    {
        get { return this.get_strProp(Column.Contacts.EmailAddress); }
        set { this.set_Prop(Column.Contacts.EmailAddress, value); }
    }

    public string SecureCSID
    {
        get { return this.get_strProp(Column.Contacts.SecureCSID); }
        set { this.set_Prop(Column.Contacts.SecureCSID, value); }
    }

    public string BillInfo1
    {
        get { return this.get_strProp(Column.Contacts.BillInfo1); }
        set { this.set_Prop(Column.Contacts.BillInfo1, value); }
    }

    public string BillInfo2
    {
        get { return this.get_strProp(Column.Contacts.BillInfo2); }
        set { this.set_Prop(Column.Contacts.BillInfo2, value); }
    }

    public string Notes
    {
        get { return this.get_strProp(Column.Contacts.Notes); }
        set { this.set_Prop(Column.Contacts.Notes, value); }
    }

	/// <summary>
	/// One member row of a distribution list, read from the columns of the list contents table.
	/// </summary>
	public class Content:ApiBaseRow
	{

        internal Content(WelleTec.Api.Client.Server server, object Parent):
            base(server,Parent)
		{
		}

        internal Content(WelleTec.Api.Client.Server server, object Parent, System.Data.DataRow row) :
            base(server, Parent, row)
		{
		}

        public string ID
        {
            get { return this.get_strProp(Column.DistributionListContents.ID); }
            set { this.set_Prop(Column.DistributionListContents.ID, value); }
        }

        public string Name
        {
            get { return this.get_strProp(Column.DistributionListContents.Name); }
            set { this.set_Prop(Column.DistributionListContents.Name, value); }
        }

        /// <summary>
        /// Holds the contact type as text, as written by CopyContact (for example "SMS"), not as a
        /// Contact.Type value.
        /// </summary>
        public string Type
        {
            get { return this.get_strProp(Column.DistributionListContents.ContactType); }
            set { this.set_Prop(Column.DistributionListContents.ContactType, value); }
        }
    }
	public class Contents:ApiBaseTable
    {
        /// <summary>
        /// Loads only the column layout of the contents function, giving an empty table ready for
        /// rows.
        /// </summary>
        public Contents(Server server, object Parent):
            base(server,Parent)
        {
            this.GetSchema("dbo.fnGetContentsOfDL(0)");
        }

        /// <summary>
        /// Formats the list handle into the table function call and fills from it; handle 42 gives
        /// SELECT * FROM dbo.fnGetContentsOfDL(42).
        /// </summary>
        internal Contents(WelleTec.Api.Client.Server server, object Parent, Contact DL):
            base(server,Parent)
        {
            string strDL = String.Format("dbo.fnGetContentsOfDL({0})",DL.handle);
            this.Table = this.Server.CustomFill(String.Format("SELECT * FROM {0}",strDL), strDL);
        }

        /// <summary>
        /// Chains to the schema constructor so the table has columns before rows are added.
        /// </summary>
        public Contents(Server ServerConnection, object Parent, Contacts contacts):
            this(ServerConnection,Parent)
        {
            // Fax, email and mobile are tried in this order, and each filled column adds its own
            // member row: a contact with fax and email but an empty mobile number yields two rows.
            Recipient.Type[] arTypes = {Recipient.Type.PrimaryFax,Recipient.Type.EmailAddress,Recipient.Type.MobilePhone};

            foreach(DataRow rowContact in contacts.Table.Rows)
            {
                foreach(Recipient.Type type in arTypes)
                {
                    // The recipient type name is used as the column name; a DBNull value or an
                    // empty string is skipped.
                    string strVal = rowContact[type.ToString()] as string;
                    if(strVal != null && strVal.Length > 0)
                    {
                        DataRow rowNew = this.CopyContact(rowContact,Recipients.RecipientToContactType(type));
                        this.m_data.Rows.Add(rowNew);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the row from this table's schema but does not add it; the caller must add it to
        /// the table.
        /// </summary>
        public System.Data.DataRow CopyContact(System.Data.DataRow rowContact, Contact.Type type)
        {
            DataRow rowContent = this.m_data.NewRow();
            Contents.CopyContact(rowContact,type,ref rowContent);
            return rowContent;
        }

        public static void CopyContact(System.Data.DataRow rowContact, Contact.Type type, ref System.Data.DataRow rowContent)
        {
            // Starts at PrimaryFax so that any type not listed in the switch falls back to the fax
            // column.
            WelleTec.Api.Common.Column.Contacts iColSrc = Column.Contacts.PrimaryFax;
            switch(type)
            {
                // Invalid is treated like Fax.
                case Contact.Type.Fax: case Contact.Type.Invalid:
                    iColSrc = Column.Contacts.PrimaryFax;
                    break;
                case Contact.Type.Email:
                    iColSrc = Column.Contacts.EmailAddress;
                    break;
                case Contact.Type.SMS:
                    iColSrc = Column.Contacts.MobilePhone;
                    break;
                // A group member takes its ID as the address value.
                case Contact.Type.Group:
                    iColSrc = Column.Contacts.ID;
                    break;
            }
            // The chosen source column is passed twice, after the ID and Name columns of both the
            // contacts and contents tables.
            ApiBaseRow.CopyFields(new Enum[]{Column.Contacts.ID,Column.DistributionListContents.ID,Column.Contacts.Name,Column.DistributionListContents.Name
                    ,iColSrc,iColSrc},rowContact,rowContent);
            // Stores the type name, so Contact.Type.SMS becomes the text "SMS" that Content.Type
            // later returns.
            rowContent[Column.Contacts.ContactType.ToString()] = type.ToString();
        }
    }
		
	/// <summary>
	/// Numeric values are fixed explicitly; Invalid is the value ParseType returns when parsing
	/// fails.
	/// </summary>
	public enum Type
	{
		Email = 0,
		SMS = 1,
		Fax = 2,
		Group = 3,
		Invalid = 4,
    };
}
}
