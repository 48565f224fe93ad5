using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;
using System;
using System.Data;

namespace WelleTec.Api.Client
{
    /// <summary>
    /// Delegates allow other users ("delegatees") to access resources belonging to a particular user ("delegator").
    /// If the delegatee has the appropriate read/write/delete permissions, he or she may view, edit, forward, or delete the delegator's fax messages.
    /// This aids users who need to share a particular resource.
    /// </summary>
    public class Delegate : ApiBaseRow
    {
        /// <summary>
        /// Each ALL*PERM constant ORs every flag of its own permission enum into one mask, so a
        /// grant holds every right of that group only when its field equals the whole mask. The
        /// four masks cover the read, write, delete and misc groups in the same order as the
        /// properties below.
        /// </summary>
        [Obsolete("There is no need for this constant. Use CanViewDocument instead, which returns a bool.")]
        public static ulong ALLREADPERM = (ulong) (DLGPERM_R.DLGP_VIEWDOCUMENT | DLGPERM_R.DLGP_VIEWFIRSTPAGE | DLGPERM_R.DLGP_PRINTDOCUMENTS | DLGPERM_R.DLGP_VIEWHISTORY | DLGPERM_R.DLGP_BROWSEALLFOLDERS | DLGPERM_R.DLGP_USECONTACTS | DLGPERM_R.DLGP_EXPORTIMAGES | DLGPERM_R.DLGP_MAILIMAGES);

        /// <summary>
        /// This mask combines all eleven write flags, from creating documents through moving a
        /// document. A flag added to DLGPERM_W later is left out until it is also added here.
        /// </summary>
        [Obsolete("There is no need for this constant. Use CanCreateDocuments, etc., instead, which returns a bool.")]
        public static ulong ALLWRITEPERM = (ulong) (DLGPERM_W.DLGP_CREATEDOCUMENTS | DLGPERM_W.DLGP_EDITDOCUMENTS | DLGPERM_W.DLGP_UPDATEDOCUMENTSTATUS | DLGPERM_W.DLGP_FWDORROUTEDOCUMENTS | DLGPERM_W.DLGP_OCRDOCUMENTS | DLGPERM_W.DLGP_CREATEFOLDERS | DLGPERM_W.DLGP_RENAMEFOLDERS | DLGPERM_W.DLGP_CREATECONTACTS | DLGPERM_W.DLGP_EDITCONTACTS | DLGPERM_W.DLGP_ANNOTATEDOCUMENTS | DLGPERM_W.DLGP_MOVEDOCUMENT);

        /// <summary>
        /// The delete mask covers the three delete rights, one each for documents, folders and
        /// contacts.
        /// </summary>
        [Obsolete("There is no need for this constant. Use CanDeleteDocuments, etc., instead, which returns a bool.")]
        public static ulong ALLDELETEPERM = (ulong) (DLGPERM_D.DLGP_DELETEDOCUMENTS | DLGPERM_D.DLGP_DELETEFOLDERS | DLGPERM_D.DLGP_DELETECONTACTS);

        /// <summary>
        /// The misc mask includes DLGP_REQUIRESAPPROVAL. Unlike the other flags in this group, that
        /// one marks a rule on the delegator's outgoing messages rather than a right the delegatee
        /// gains.
        /// </summary>
        [Obsolete("There is no need for this constant. Use CanApproveDocuments, etc., instead, which returns a bool.")]
        public static ulong ALLMISCPERM = (ulong) (DLGPERM_M.DLGP_APPROVEDOCUMENTS | DLGPERM_M.DLGP_MODIFYUSEROPTS | DLGPERM_M.DLGP_MODIFYDELEGATES | DLGPERM_M.DLGP_TOGGLEREFUSEDISTRIBUTIONS | DLGPERM_M.DLGP_REQUIRESAPPROVAL);

        /// <summary>
        /// The row-less constructor is used by Delegates.New to build a grant that the collection
        /// has not loaded. It is internal so that outside callers create grants only through a
        /// collection.
        /// </summary>
        internal Delegate(Server ServerConnection, object Parent)
            : base(ServerConnection, Parent)
        { }

        /// <summary>
        /// This constructor wraps an existing DataRow without copying its values, so the setters
        /// below write directly into that row.
        /// </summary>
        public Delegate(Server ServerConnection, object Parent, DataRow DelegateRow)
            : base(ServerConnection, Parent, DelegateRow)
        { }

        /// <summary>
        /// Gets the handle of the delegator.
        /// </summary>
        /// <remarks>The Delegator is the user whose resources are shared. With this handle, you can execute a stored procedure in the database to get the user ID.
        /// Use <see cref="m_server.GetUserName(int)"/> to get the user name.</remarks>
        public int Delegator
        {
            // The delegator's handle is stored as an int. Like the permission fields, this
            // setter runs the permission check first.
            get { return this.get_intProp(SqlColumn.Delegator); }
            set { DemandModifyDelegates(); set_Prop(SqlColumn.Delegator, value); }
        }
        /// <summary>
        /// Gets the handle of the delegatee.
        /// </summary>
        /// <remarks>The Delegatee is the user who will be allowed to access the Delegator's resources. With this handle, you can execute a stored procedure in the database to get the user ID.
        /// Use <see cref="m_server.GetUserName(int)"/> to get the user name.</remarks>
        public int Delegatee
        {
            // The delegatee's handle works the same way. Changing it runs the DemandModifyDelegates
            // check as well.
            get { return this.get_intProp(SqlColumn.Delegatee); }
            set { DemandModifyDelegates(); set_Prop(SqlColumn.Delegatee, value); }
        }

        /// <summary>
        /// Either a group or a single user can receive a grant. The value is read through
        /// get_intProp but exposed as Nullable&lt;int&gt;.
        /// </summary>
        public Nullable<int> GroupDelegatee
        {
            get { return this.get_intProp(SqlColumn.GroupDelegatee); }
            set { DemandModifyDelegates(); set_Prop(SqlColumn.GroupDelegatee, value); }
        }
        /// <summary>
        /// Gest a DLGFLAGS constant detailing the delegation type and status.
        /// </summary>
        /// <remarks>This field specifies whether the delegate is permanent or not and is used only by the system admin console.
        /// Use the <see cref="DLGFLAGS"/> enumeration to examine and decode this property.</remarks>
        public DLGFLAGS Flags
        {
            // When the column holds DBNull, the getter returns zero, which means no flags are set,
            // instead of throwing.
            get
            {
                // The stored value goes through Convert.ToUInt64 and is then cast to the enum. A
                // negative value in the column would make this conversion throw OverflowException.
                if (m_row[SqlColumn.Flags.ToString()] != System.DBNull.Value)
                    return (DLGFLAGS)System.Convert.ToUInt64(m_row[SqlColumn.Flags.ToString()]);
                else
                    return 0;
            }
            // The check runs before the write. If the caller lacks the modify-delegates right, the
            // exception leaves the row unchanged.
            set
            {
                DemandModifyDelegates();
                // The value is written as Int64, so a flag in bit 63 is stored as a negative
                // number. Reading that value back through ToUInt64 would then fail.
                m_row[SqlColumn.Flags.ToString()] = System.Convert.ToInt64(value);
            }
        }
        /// <summary>
        /// Gets a DLGPERM_R constant indicating what readable resources the delegatee has access to for the delegator.
        /// </summary>
        /// <remarks>
        /// Use the <see cref="DLGPERM_R"/> constants to decode this value.
        /// If a delegatee only has the P_DLG_VIEWDOCUMENT permission, this field will return the following value:
        /// 
        /// DLGPERM_R ApiDlgPermWho = DLGPERM_R.DLGP_VIEWDOCUMENT
        /// 
        /// If the delegatee has view, print, and document history permissions, this field will return the following value:
        /// 
        /// DLGPERM_R ApiDlgPermWho = DLGPERM_R.DLGP_VIEWDOCUMENT | DLGPERM_R.DLGP_PRINTDOCUMENTS | DLGPERM_R.DLGP_VIEWHISTORY;
        /// </remarks>
        public DLGPERM_R ReadPermissions
        {
            // All four permission getters follow the same rule: DBNull reads as zero, meaning no
            // permissions, so an unsaved or incomplete row reports that nothing is granted.
            get
            {
                if (m_row[SqlColumn.ReadPermissions.ToString()] != System.DBNull.Value)
                    return (DLGPERM_R)System.Convert.ToUInt64(m_row[SqlColumn.ReadPermissions.ToString()]);
                else
                    return 0;
            }
            // Assigning the whole mask replaces every read flag at once. Use the Can* properties
            // below to change one right and keep the others.
            set
            {
                DemandModifyDelegates();
                // The value is stored as Int64 to match the read step. Both sides must use the
                // same width, or stored masks will not round-trip.
                m_row[SqlColumn.ReadPermissions.ToString()] = System.Convert.ToInt64(value);
            }
        }
        /// <summary>
        /// If true, the delegatee can view documents owned by the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to view the contents of a document.
        /// This applies to accessing a document in a book or to the "DISPLAY" document action.
        /// </remarks>
        public bool CanViewDocument
        {
            // Each Can* property tests one bit of the shared read mask. For example, if the mask
            // holds VIEWDOCUMENT and PRINTDOCUMENTS, this returns true and CanViewHistory returns
            // false.
            get { return this.get_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_VIEWDOCUMENT); }
            // Each Can* setter runs the permission check first, then sets or clears only its own
            // bit in the mask. The other bits in the same column are left as they are.
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_VIEWDOCUMENT, value); }
        }
        /// <summary>
        /// If true, the delegatee can see the first page of documents owned by the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to see a thumbnail image of the first page of a document.
        /// This applies to accessing a document in a book.
        /// </remarks>
        public bool CanViewFirstPage
        {
            get { return this.get_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_VIEWFIRSTPAGE); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_VIEWFIRSTPAGE, value); }
        }
        /// <summary>
        /// If true, the delegatee can print documents owned by the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to print the contents of a document.
        /// This applies to accessing a document in a book or to the "PRINT" document action.
        /// </remarks>
        public bool CanPrintDocuments
        {
            get { return this.get_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_PRINTDOCUMENTS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_PRINTDOCUMENTS, value); }
        }
        /// <summary>
        /// If true, the delegatee can view the history of documents owned by the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to view the history of a document.
        /// This applies to accessing a document in a book.
        /// </remarks>
        public bool CanViewHistory
        {
            get { return this.get_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_VIEWHISTORY); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_VIEWHISTORY, value); }
        }
        /// <summary>
        /// If true, the delegatee can browse all folders belonging to the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to browse all of the delegator's folders. By setting this, the delegatee will be able to view all folders as well as folders that the delegator does not have permission to view.
        /// </remarks>
        public bool CanBrowseAllFolders
        {
            // This flag grants browsing of folders beyond what the delegator can view. It is a
            // wider right than the other read flags.
            get { return this.get_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_BROWSEALLFOLDERS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_BROWSEALLFOLDERS, value); }
        }
        /// <summary>
        /// If true, the delegatee can access the delegator's contacts.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to change/preview the list of all contacts the delegator has in their contacts.
        /// </remarks>
        public bool CanUseContacts
        {
            get { return this.get_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_USECONTACTS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_USECONTACTS, value); }
        }
        /// <summary>
        /// If true, the delegatee can export document images owned by the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to retrieve a file containing a document's image on the file store.
        /// </remarks>
        public bool CanExportImages
        {
            get { return this.get_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_EXPORTIMAGES); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_EXPORTIMAGES, value); }
        }
        /// <summary>
        /// If true, the delegatee can attach documents owned by the delegator in outgoing messages.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to forward documents.
        /// </remarks>
        public bool CanMailImages
        {
            get { return this.get_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_MAILIMAGES); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.ReadPermissions, (long)DLGPERM_R.DLGP_MAILIMAGES, value); }
        }
        /// <summary>
        /// Gets a DLGPERM_W constant indicating what writeable resources the delegatee has access to for the delegator.
        /// </summary>
        /// <remarks>
        /// Use the <see cref="DLGPERM_W"/> constants to decode this value.
        /// If a delegatee has permission to create documents, edit documents, and create folders, this field will return the following value:
        /// 
        /// DLGPERM_W ApiDlgPermWho = DLGPERM_W.DLGP_CREATEDOCUMENTS | DLGPERM_W.DLGP_EDITDOCUMENTS | DLGPERM_W.DLGP_CREATEFOLDERS;
        /// 
        /// </remarks>
        public DLGPERM_W WritePermissions
        {
            // The write mask follows the same DBNull-as-zero rule as ReadPermissions.
            get
            {
                if (m_row[SqlColumn.WritePermissions.ToString()] != System.DBNull.Value)
                    return (DLGPERM_W)System.Convert.ToUInt64(m_row[SqlColumn.WritePermissions.ToString()]);
                else
                    return 0;
            }
            // Replacing the write mask clears any write flags that are not in the new value.
            set
            {
                DemandModifyDelegates();
                m_row[SqlColumn.WritePermissions.ToString()] = System.Convert.ToInt64(value);
            }
        }
        /// <summary>
        /// If true, delegatee can send new outgoing messages in the name of the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to create new messages.
        /// </remarks>
        public bool CanCreateDocuments
        {
            get { return this.get_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_CREATEDOCUMENTS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_CREATEDOCUMENTS, value); }
        }
        /// <summary>
        /// If true, the delegatee can edit messages created by the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to edit documents.
        /// </remarks>
        public bool CanEditDocuments
        {
            get { return this.get_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_EDITDOCUMENTS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_EDITDOCUMENTS, value); }
        }
        /// <summary>
        /// If true, the delegatee can update the status of messages owned by the delegator (queue a message for rerouting).
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to update document statuses.
        /// This applies to the "RESEND", "FORCEFAIL", and "RETRYPAUSED/SUSPEND" document actions.
        /// </remarks>
        public bool CanUpdateDocumentStatus
        {
            get { return this.get_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_UPDATEDOCUMENTSTATUS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_UPDATEDOCUMENTSTATUS, value); }
        }
        /// <summary>
        /// If true, the delegatee can forward or create routes for documents owned by the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to route documents to another users or to destinations in a route.
        /// </remarks>
        public bool CanForwardOrRouteDocuments
        {
            get { return this.get_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_FWDORROUTEDOCUMENTS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_FWDORROUTEDOCUMENTS, value); }
        }
        /// <summary>
        /// If true, the delegatee can OCR pages within documents owned by the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to send document pages to the OCR server.
        /// </remarks>
        public bool CanOCRDocuments
        {
            get { return this.get_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_OCRDOCUMENTS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_OCRDOCUMENTS, value); }
        }
        /// <summary>
        /// If true, the delegatee can create new folders in which the delegator can store documents.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to create, through the client-scanning or media-scanning interface, a new folder within a book.
        /// </remarks>
        public bool CanCreateFolders
        {
            get { return this.get_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_CREATEFOLDERS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_CREATEFOLDERS, value); }
        }
        /// <summary>
        /// If true, the delegatee can rename folders owned by the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to rename folders in a book that the user has access to.
        /// </remarks>
        public bool CanRenameFolders
        {
            get { return this.get_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_RENAMEFOLDERS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_RENAMEFOLDERS, value); }
        }
        /// <summary>
        /// If true, the delegatee can add contacts to the delegator's list.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to create new contacts in the users' address books.
        /// </remarks>
        public bool CanCreateContacts
        {
            get { return this.get_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_CREATECONTACTS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_CREATECONTACTS, value); }
        }
        /// <summary>
        /// If true, the delegatee can edit the delegator's contacts.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to edit contacts in the users' address books.
        /// </remarks>
        public bool CanEditContacts
        {
            get { return this.get_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_EDITCONTACTS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_EDITCONTACTS, value); }
        }
        /// <summary>
        /// If true, the delegatee can add annotations to documents owned by the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to annotate the document (TIFF images only).
        /// </remarks>
        public bool CanAnnotateDocuments
        {
            get { return this.get_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_ANNOTATEDOCUMENTS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_ANNOTATEDOCUMENTS, value); }
        }
        /// <summary>
        /// If true, the delegatee can move documents owned by the delegator to different folders (within the same book).
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to move documents from one folder to another between books.
        /// NOTE: This method has been renamed (from CanModifyDocuments to CanMoveDocuments.)
        /// This defines a new permission and is not an indication that the delegatee can modify document contents directly.
        /// To control modification of document contents, use <see cref="CanEditDocuments"/>.
        /// </remarks>
        public bool CanMoveDocuments
        {
            // The flag is named DLGP_MOVEDOCUMENT, in the singular, unlike the property name. It
            // controls only moving documents. Editing content is governed by DLGP_EDITDOCUMENTS.
            get { return this.get_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_MOVEDOCUMENT); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.WritePermissions, (long)DLGPERM_W.DLGP_MOVEDOCUMENT, value); }
        }
        /// <summary>
        /// Gets a DLGPERM_D constant indicating what removable resources the delegatee has access to for the delegator.
        /// </summary>
        /// <remarks>
        /// Use the <see cref="DLGPERM_D"/> constants to decode this value.
        /// If a delegatee has permission to archive documents, this field will return the following value:
        /// 
        /// DLGPERM_D ApiDlgPermWho = DLGPERM_D.DLGP_DELETEDOCUMENTS
        /// </remarks>
        public DLGPERM_D DeletePermissions
        {
            // The delete mask also reads DBNull as zero.
            get
            {
                if (m_row[SqlColumn.DeletePermissions.ToString()] != System.DBNull.Value)
                    return (DLGPERM_D)System.Convert.ToUInt64(m_row[SqlColumn.DeletePermissions.ToString()]);
                else
                    return 0;
            }
            // Assigning this mask replaces all delete rights in one write.
            set
            {
                DemandModifyDelegates();
                m_row[SqlColumn.DeletePermissions.ToString()] = System.Convert.ToInt64(value);
            }
        }
        /// <summary>
        /// If true, deletegatee can archive documents owned by the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to delete documents.
        /// </remarks>
        public bool CanDeleteDocuments
        {
            get { return this.get_Flag(Column.Delegates.DeletePermissions, (long)DLGPERM_D.DLGP_DELETEDOCUMENTS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.DeletePermissions, (long)DLGPERM_D.DLGP_DELETEDOCUMENTS, value); }
        }
        /// <summary>
        /// If true, the delegatee can remove folders owned by the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to delete document folders in a book.
        /// </remarks>
        public bool CanDeleteFolders
        {
            get { return this.get_Flag(Column.Delegates.DeletePermissions, (long)DLGPERM_D.DLGP_DELETEFOLDERS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.DeletePermissions, (long)DLGPERM_D.DLGP_DELETEFOLDERS, value); }
        }
        /// <summary>
        /// If true, the delegatee can remove contacts from the delegator's list.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to delete contacts in the users' address books.
        /// </remarks>
        public bool CanDeleteContacts
        {
            get { return this.get_Flag(Column.Delegates.DeletePermissions, (long)DLGPERM_D.DLGP_DELETECONTACTS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.DeletePermissions, (long)DLGPERM_D.DLGP_DELETECONTACTS, value); }
        }
        /// <summary>
        /// Gets a DLGPERM_M constant indicating what miscellaneous resources the delegatee has access to for the delegator.
        /// </summary>
        /// <remarks>
        /// Use the <see cref="DLGPERM_M"/> constants to decode this value.
        /// If a delegatee has permission to modify user options, this field will return the following value:
        /// 
        /// DLGPERM_M ApiDlgPermWho = DLGPERM_M.DLGP_MODIFYUSEROPTS
        /// </remarks>
        public DLGPERM_M MiscPermissions
        {
            // The misc mask also reads DBNull as zero.
            get
            {
                if (m_row[SqlColumn.MiscPermissions.ToString()] != System.DBNull.Value)
                    return (DLGPERM_M)System.Convert.ToUInt64(m_row[SqlColumn.MiscPermissions.ToString()]);
                else
                    return 0;
            }
            // DLGP_MODIFYDELEGATES lives in this mask, and the check below demands that same
            // right. Replacing the mask can therefore take that right away from a grant.
            set
            {
                DemandModifyDelegates();
                m_row[SqlColumn.MiscPermissions.ToString()] = System.Convert.ToInt64(value);
            }
        }
        /// <summary>
        /// If true, the user can approve documents owned by the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to approve documents. This also enable a user sent to a book to approve a document if there is a pending approval in the workflow for him to approve.
        /// </remarks>
        public bool CanApproveDocuments
        {
            get { return this.get_Flag(Column.Delegates.MiscPermissions, (long)DLGPERM_M.DLGP_APPROVEDOCUMENTS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.MiscPermissions, (long)DLGPERM_M.DLGP_APPROVEDOCUMENTS, value); }
        }
        /// <summary>
        /// If true, the delegatee can change user options for the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to permit the delegatee to modify the delegator's user options using the <see cref="User"/> object.
        /// </remarks>
        public bool CanModifyUserOptions
        {
            get { return this.get_Flag(Column.Delegates.MiscPermissions, (long)DLGPERM_M.DLGP_MODIFYUSEROPTS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.MiscPermissions, (long)DLGPERM_M.DLGP_MODIFYUSEROPTS, value); }
        }
        /// <summary>
        /// If true, the delegatee can manage delegates for the delegator.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to permit the delegatee to modify the delegator's list of delegates using the <see cref="Delegate"/> object.
        /// </remarks>
        public bool CanModifyDelegates
        {
            // This is the bit that DemandModifyDelegates asks the server for. Every setter on this
            // class depends on the caller holding it.
            get { return this.get_Flag(Column.Delegates.MiscPermissions, (long)DLGPERM_M.DLGP_MODIFYDELEGATES); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.MiscPermissions, (long)DLGPERM_M.DLGP_MODIFYDELEGATES, value); }
        }
        /// <summary>
        /// If true, the delegatee can set some options dealing with document distribution for the delegator.
        /// The delegatee can enable/disable the Refuse Distributions option for the delegatee's documents.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether to allow the delegatee to toggle whether or not to refuse distributions for the delegator's messages.
        /// </remarks>
        public bool CanToggleRefuseDistributions
        {
            get { return this.get_Flag(Column.Delegates.MiscPermissions, (long)DLGPERM_M.DLGP_TOGGLEREFUSEDISTRIBUTIONS); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.MiscPermissions, (long)DLGPERM_M.DLGP_TOGGLEREFUSEDISTRIBUTIONS, value); }
        }
        /// <summary>
        /// If true, the delegatee can set whether or not the delegator will need approval for outgoing messages.
        /// The delegatee can enable/disable the Require Approval option for the delegator's outgoing messages.
        /// </summary>
        /// <remarks>
        /// Gets/Sets whether document approval is required.
        /// </remarks>
        public bool RequiresApproval
        {
            get { return this.get_Flag(Column.Delegates.MiscPermissions, (long)DLGPERM_M.DLGP_REQUIRESAPPROVAL); }
            set { DemandModifyDelegates(); this.set_Flag(Column.Delegates.MiscPermissions, (long)DLGPERM_M.DLGP_REQUIRESAPPROVAL, value); }
        }

        /// <summary>
        /// Determines whether this delegate has permission to modify delegates.
        /// If this method fails, the caller does not have necessary permissions to execute a method or process in an application.
        /// </summary>
        public void DemandModifyDelegates()
        {
            // The check runs against the server connection, meaning the current caller, not
            // against this grant's own flags. The server call is expected to throw when the right
            // is missing, so the callers do not look at a return value.
            m_server.DemandMiscPermission(DLGPERM_M.DLGP_MODIFYDELEGATES);
        }
        /// <summary>
        /// Determines whether this delegate has permission to modify options.
        /// If this method fails, the caller does not have necessary permissions to execute a method or process in an application.
        /// </summary>
        public void DemandModifyOptions()
        {
            // No code in this class calls this check. The user-option code outside it can call it.
            m_server.DemandMiscPermission(DLGPERM_M.DLGP_MODIFYUSEROPTS);
        }
        /// <summary>
        /// Determines whether this delegate has permission to toggle refuse distribution status.
        /// If this method fails, the caller does not have necessary permissions to execute a method or process in an application.
        /// </summary>
        public void DemandToggleRefuseFaxDistributions()
        {
            // This check is also not called by any property here.
            m_server.DemandMiscPermission(DLGPERM_M.DLGP_TOGGLEREFUSEDISTRIBUTIONS);
        }

    }
}
