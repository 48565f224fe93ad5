using System;
using System.Data;

using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;
using WelleTec.Tools;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// Class for creating/editing documents.
	/// </summary>
	/// <remarks>
	/// Documents in the WelleTec API are separated into two classes, NewDoc and Document. NewDoc is intended
	/// for documents being prepared for sending, resending or running through a workflow automation.
	/// </remarks>
	public class NewDoc : ApiBaseRow
	{
		/// <summary>
		/// The child lists and the owner are created or loaded lazily on first access, then cached.
		/// </summary>
		private Attachments m_attachments;
		private User m_owner;
		private Recipients m_recipients;

		#region Constructors

		/// <summary>
		/// Intialize this object for adding a new new document.
		/// </summary>
		/// <param name="ServerConnection"></param>
		/// <param name="Parent"></param>
		internal NewDoc(Server ServerConnection, object Parent) : base(ServerConnection, Parent) { }

		/// <summary>
		/// Initialize existing new document off of a passed DataRow.
		/// </summary>
		/// <param name="ServerConnection">The server connection to use.</param>
		/// <param name="Parent">The parent object for this object.</param>
		/// <param name="DocumentRow">The new doc row to initialize off of</param>
		internal NewDoc(Server ServerConnection, object Parent, DataRow DocumentRow) : base(ServerConnection, Parent, DocumentRow) { }

		#endregion

		#region Properties

		/// <summary>
		/// Flag indicating document is pending processing.
		/// </summary>
		/// <value><c>true</c> if ready; otherwise, <c>false</c>.</value>
		/// <remarks>Good indicator for checking if document is sent or cancelled</remarks>
		public bool Ready
		{
			get { return get_boolProp(Column.NewDocs.Ready); }
			set { set_Prop(Column.NewDocs.Ready, value); }
		}

		/// <summary>
		/// If document requires approval, specifies whether user has previewed it.
		/// </summary>
		/// <value><c>true</c> if hold for review; otherwise, <c>false</c>.</value>
		public bool HoldForPreview
		{
			get { return get_boolProp(Column.NewDocs.HoldForPreview); }
			set { set_Prop(Column.NewDocs.HoldForPreview, value); }
		}

		/// <summary>
		/// Flag indicating whether a plain text version of the notes should be created.
		/// </summary>
		/// <value><c>true</c> if notes TXT; otherwise, <c>false</c>.</value>
		/// <remarks>Unimplemented</remarks>
		public bool NotesTXT
		{
			get { return get_boolProp(Column.NewDocs.NotesTXT); }
			set { set_Prop(Column.NewDocs.NotesTXT, value); }
		}

		/// <summary>
		/// Flag indicating the entire document will be sent as an image.
		/// </summary>
		/// <value><c>true</c> if body cover PDF; otherwise, <c>false</c>.</value>
		/// <remarks>Unimplemented</remarks>
		public bool BodyCoverPDF
		{
			get { return get_boolProp(Column.NewDocs.BodyCoverPDF); }
			set { set_Prop(Column.NewDocs.BodyCoverPDF, value); }
		}

		/// <summary>
		/// Returns the child attachment list of this document.
		/// </summary>
		/// <value>The attachments.</value>
		public Attachments Attachments
		{
			get
			{
				if (m_attachments == null)
				{
					m_attachments = new Attachments(m_server, this);
				}
				return m_attachments;
			}
		}

		/// <summary>
		/// Text comment for this document.
		/// </summary>
		/// <value>The comment.</value>
		public string Comment
		{
			get { return get_strProp(Column.NewDocs.Comment); }
			set { set_Prop(Column.NewDocs.Comment, value); }
		}

		/// <summary>
		/// Returns the child recipient list of this document.
		/// </summary>
		/// <value>The recipients.</value>
		public Recipients Recipients
		{
			get
			{
				if (m_recipients == null)
				{
					m_recipients = new Recipients(m_server, this);
				}
				return m_recipients;
			}
		}

		/// <summary>
		/// Gets the document owner if it is different than the impersonation user.
		/// </summary>
		/// <value>The owner.</value>
		public User Owner
		{
			get
			{
				if (m_owner == null)
				{
					// An OwnerID of 0 means the document has no explicit owner, so the
					// impersonation user is treated as the owner.
					if (OwnerID != 0)
					{
						m_owner = m_server.LoadUser(OwnerID);
					}
					else
					{
						m_owner = m_server.LoadUser(m_server.ConnectionInfo.ImpersonationUserID);
					}
				}
				return m_owner;
			}
		}
		/// <summary>
		/// Id of the document owner if it is different than the impersonation user..
		/// </summary>
		/// <value>The ID of the owner.</value>
		public int OwnerID
		{
			get { return get_intProp(Column.NewDocs.UserHandle); }
			set
			{
				set_Prop(Column.NewDocs.UserHandle, value);
				// Clearing the cache makes the next Owner access load the user that matches the
				// new ID.
				m_owner = null;
			}
		}

		/// <summary>
		/// Notes for the document.
		/// </summary>
		/// <value>The notes.</value>
		/// <remarks>Client must have privilege to view the notes data.</remarks>
		public string Notes
		{
			get
			{
				// Reading Notes needs both privacy access to the owner and read permission. Either
				// demand can throw before the value is returned.
				this.Server.DemandPrivacy(Owner.UserID);
				this.Server.DemandReadPermission(DLGPERM_R.DLGP_VIEWDOCUMENT);
				return get_strProp(Column.NewDocs.Notes);
			}
			set
			{
				// Line feeds are stored as carriage returns. A value containing "\r\n" therefore
				// becomes "\r\r". A null value throws here.
				value = value.Replace("\n", "\r");
				set_Prop(Column.NewDocs.Notes, value);
			}
		}

		/// <summary>
		/// Document subject (TBD)
		/// </summary>
		/// <value>The subject.</value>
		/// <remarks>Will be used in Enterprise Toolset</remarks>
		public string Subject
		{
			get { return get_strProp(Column.NewDocs.Subject); }
			set { set_Prop(Column.NewDocs.Subject, value); }
		}

		/// <summary>
		/// Index of the folder to reside in.
		/// </summary>
		/// <value>The index of the folder.</value>
		/// <remarks>Folders are zero based. If folder not valid, defaults to Inbox. This value is not used at this time.</remarks>
		public int FolderIndex
		{
			get { return get_intProp(Column.NewDocs.FolderIndex); }
			set { set_Prop(Column.NewDocs.FolderIndex, value); }
		}

		/// <summary>
		/// Guid of server that routed the document.
		/// </summary>
		/// <remarks>API member sets to local server when Initialize() is called- but user can modify if desired.</remarks>
		public Guid ServerGuid
		{
			get { return get_guidProp(Column.NewDocs.ServerGUID); }
			set { set_Prop(Column.NewDocs.ServerGUID, value); }
		}

		/// <summary>
		/// Document creation date and time
		/// </summary>
		/// <value>The creation time.</value>
		public DateTime CreationTime
		{
			get { return get_datetimeProp(Column.NewDocs.CreationTime); }
			set { set_Prop(Column.NewDocs.CreationTime, value); }
		}

		/// <summary>
		/// Cover template of the document.
		/// </summary>
		/// <value>The cover template.</value>
		/// <remarks>This can be updated to change the template and regeneate the cover sheet.</remarks>
		public string CoverTemplate
		{
			get { return get_strProp(Column.NewDocs.CoverTemplate); }
			set { set_Prop(Column.NewDocs.CoverTemplate, value); }
		}

		/// <summary>
		/// Sender's General fax number.
		/// </summary>
		/// <value>The general fax number of the sender.</value>
		/// <remarks>May be displayed on the document.</remarks>
		public string FromGeneralFaxNum
		{
			get { return get_strProp(Column.NewDocs.FromGeneralFaxNum); }
			set { set_Prop(Column.NewDocs.FromGeneralFaxNum, value); }
		}

		/// <summary>
		/// The Operator fax number (return fax number)
		/// </summary>
		/// <value>The operator (return fax) number.</value>
		public string FromOperatorNum
		{
			get { return get_strProp(Column.NewDocs.FromOperatorNum); }
			set { set_Prop(Column.NewDocs.FromOperatorNum, value); }
		}

		/// <summary>
		/// Flag for setting "fine" resolution for the cover sheet.
		/// </summary>
		/// <value><c>true</c> if fine cover; otherwise, <c>false</c>.</value>
		public bool FineCover
		{
			get { return get_boolProp(Column.NewDocs.FineCover); }
			set { set_Prop(Column.NewDocs.FineCover, value); }
		}

		/// <summary>
		/// Flag for setting the attachments conversion to "fine" mode.
		/// </summary>
		/// <value><c>true</c> if fine body; otherwise, <c>false</c>.</value>
		public bool FineBody
		{
			get { return get_boolProp(Column.NewDocs.FineBody); }
			set { set_Prop(Column.NewDocs.FineBody, value); }
		}

		/// <summary>
		/// Flag for setting the "smart resume" option.
		/// </summary>
		/// <value><c>true</c> if smart resume; otherwise, <c>false</c>.</value>
		public bool SmartResume
		{
			get { return get_boolProp(Column.NewDocs.SmartResume); }
			set { set_Prop(Column.NewDocs.SmartResume, value); }
		}

		/// <summary>
		/// Flag for setting the document as a "forward".
		/// </summary>
		/// <value><c>true</c> if forward; otherwise, <c>false</c>.</value>
		/// <remarks>Unimplemented</remarks>
		public bool Forward
		{
			get { return get_boolProp(Column.NewDocs.Forward); }
			set { set_Prop(Column.NewDocs.Forward, value); }
		}

		/// <summary>
		/// Flag to set the document for approval.
		/// </summary>
		/// <value><c>true</c> if needs approval; otherwise, <c>false</c>.</value>
		public bool NeedsApproval
		{
			get { return get_boolProp(Column.NewDocs.NeedsApproval); }
			set { set_Prop(Column.NewDocs.NeedsApproval, value); }
		}

		/// <summary>
		/// Handle of reference document.
		/// </summary>
		/// <value>The handle to the reference document.</value>
		/// <remarks>i.e. Resent documents refer to the originally sent document.</remarks>
		public int ReferenceDocument
		{
			get { return get_intProp(Column.NewDocs.DocumentHandle); }
			set { set_Prop(Column.NewDocs.DocumentHandle, value); }
		}

		/// <summary>
		/// Name of form in use (TBD)
		/// </summary>
		/// <value>The form ID.</value>
		/// <remarks>Unimplemented</remarks>
		public string FormID
		{
			get { return get_strProp(Column.NewDocs.FormID); }
			set { set_Prop(Column.NewDocs.FormID, value); }
		}

		/// <summary>
		/// PDFAttachment type (TBD)
		/// </summary>
		/// <value>The attachment file extension -type.</value>
		/// <remarks>Unimplemented</remarks>
		public int PDFAttachType
		{
			get { return get_intProp(Column.NewDocs.PDFAttachType); }
			set { set_Prop(Column.NewDocs.PDFAttachType, value); }
		}

		/// <summary>
		/// The User ID (not impersonation) of someone sending on behalf of the document owner.
		/// </summary>
		/// <value>The UserID of the delegate.</value>
		public string DelegateID
		{
			get { return get_strProp(Column.NewDocs.DelegateID); }
			set { set_Prop(Column.NewDocs.DelegateID, value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Applies the recipient defaults to every recipient and saves them.
		/// </summary>
		/// <param name="recipientDefaults"></param>
		/// <returns>True if the updates succeeded, or False if there were no records to update</returns>
		protected bool UpdateRecipients(Recipient recipientDefaults)
		{
			foreach (Recipient recip in this.Recipients)
			{
				UpdateRecipient(recip, recipientDefaults);
			}

			// update the child to send the data to the server
			return this.Recipients.Update();
		}

		/// <summary>
		/// Links a recipient to this document and applies the recipient defaults.
		/// </summary>
		/// <param name="recip"></param>
		/// <param name="recipientDefaults"></param>
		protected void UpdateRecipient(Recipient recip, Recipient recipientDefaults)
		{
			// Sending by SMS, either as the destination or as the notification method, requires
			// the user option that allows SMS.
			if (recip.ToDestinationType == Contact.Type.SMS.ToString()
				|| recip.RecipientNotifyType == Recipient.NotificationMethod.SMS.ToString())
			{
				m_server.DemandOption(User.Options.ALLOWSENDSMS);
			}

			// Check to see if the recipient is certified and the recipient is not an Email.  If so throw an exception.
			// Sent certified SMS or fax is not available - even if the recip is a registered certified fax user.
			if (recip.Certified && recip.ToDestinationType != Contact.Type.Email.ToString())
			{
				throw new LorvidexException(GetGlobalizedString("NewDoc.InvalidCertifiedDeliveryRecipient", "Certified delivery documents must be sent as email. Please review and correct your recipient list to resolve this problem."));
			}

			// link to prent, set server defaults
			recip.NewDocHandle = handle;
			// This runs after the handle is set and before the caller defaults are applied, so
			// non-empty defaults override the reply address it picks.
			recip.SelectDefaultReplyDestinationAddress();

			//recipient defaults are set by user, for operations such as batch send, server send, and web site operations
			if (!recipientDefaults.FromName.Equals(string.Empty))
				recip.FromName = recipientDefaults.FromName;

			// A recipient with an email destination keeps its own from-destination even when a
			// default one is supplied.
			if (!recipientDefaults.FromDestination.Equals(string.Empty) && recip.ToDestinationType != "Email")
				recip.FromDestination = recipientDefaults.FromDestination;

			if (!recipientDefaults.FromPhoneNum.Equals(string.Empty))
				recip.FromPhoneNum = recipientDefaults.FromPhoneNum;
		}

		/// <summary>
		/// Links every attachment to this document and saves them.
		/// </summary>
		/// <param name="filesOutgoing"></param>
		/// <returns></returns>
		protected bool UpdateAttachments(LocalFiles filesOutgoing)
		{
			foreach (Attachment attachment in this.Attachments)
			{
				UpdateAttachment(attachment, filesOutgoing);
			}
			return this.Attachments.Update();
		}

		/// <summary>
		/// Links an attachment to this document and queues its file for upload.
		/// </summary>
		/// <param name="attach"></param>
		/// <param name="filesOutgoing"></param>
		protected void UpdateAttachment(Attachment attach, LocalFiles filesOutgoing)
		{
			// The handle must already come from the saved parent. Send calls UpdateParent before
			// this point.
			attach.NewDocHandle = handle;

			//add attachments to list to upload when the document is done
			if (attach.Upload)
			{
				// Only attachments marked for upload get a local file entry. The others keep their
				// FileName as it is.
				File tmp = new File(this.Server, filesOutgoing, attach.FileName, filesOutgoing.LogDir);
				tmp.GetUniqueRemoteName(System.IO.Path.GetExtension(attach.NativeFileName));
				// The attachment is repointed to the unique remote name. On a failed send, Send
				// restores FileName to the local path.
				attach.FileName = tmp.RemoteNameExtension;

				filesOutgoing.Add(tmp);
			}
		}

		/// <summary>
		/// Call this method after setting this object's initial properties to prepare for submission.
		/// </summary>
		public override void Initialize()
		{
			try
			{
				// Any failure below is logged and swallowed, so the document can stay partly
				// initialized without the caller being told.
				base.Initialize();

				// from api
				OwnerID = Owner.handle;
				ServerGuid = m_server.SharedGuid;

				// from user
				FineCover = Owner.FineCover;
				SmartResume = Owner.SmartResume;
				FromGeneralFaxNum = Owner.GeneralFaxNum;
				FromOperatorNum = Owner.GeneralVoiceNum;
				// An empty personal cover model falls back to the owner's group cover template.
				CoverTemplate = (Owner.CoverModelName.Length > 0 || Owner.Group == null) ? Owner.CoverModelName : Owner.Group.GroupFCS;

				// FineBody is only ever turned on here, never off, so a value already set to true
				// is kept.
				if (Owner.FineBody)
					FineBody = true;

				// always the same
				DelegateID = m_server.ConnectionInfo.CallerInfo.m_strLoginID;
			}
			catch (Exception ex)
			{
				Server.trace.Error("Initializing NewDoc", ex);
			}
		}

		/// <summary>
		/// Send this document.
		/// </summary>
		/// <param name="recipientDefaults">The recipient defaults.</param>
		/// <remarks>Throws LorvidexException if document cannot be sent</remarks>
		public void Send(Recipient recipientDefaults)
		{
			LocalFiles filesLocal = null;
			RemoteFiles filesRemote = null;

			try
			{
				// The permission checked depends on the document: a new one needs create, a resend
				// (has a reference) needs edit, and a forward needs forward permission.
				if (this.ReferenceDocument == 0)
				{
					this.DemandCreate();
				}
				else if (!this.Forward)
				{
					this.DemandEdit();
				}
				else
				{
					this.DemandRouteOrForward();
				}

				//without the no-approval privilege the document is sent for approval
				try
				{
					// Lacking the no-approval privilege does not stop the send. It marks the
					// document as needing approval instead.
					this.DemandNoApprovalRestriction();
				}
				catch (NoDelegateAuthorityException ex)
				{
					Server.trace.Info(ex.Message);
					this.NeedsApproval = true;
				}

				// Start with the document off
				this.Ready = false;

				// update document parent then children
                UpdateParent();
                // The child objects do not have their parent doc ID until this point.

                UpdateRecipients(recipientDefaults);
				// Attachments are saved after renaming to their unique remote names, then uploaded
				// into the outgoing logical directory.
				filesLocal = new LocalFiles(this.Server, this, LogicalDirectory.Outgoing);	// Original Attachments
				UpdateAttachments(filesLocal);
				filesRemote = filesLocal.Upload();

                // turn the document on
				this.Ready = true;

				// Ready is flipped to true and saved only after all children and files are in
				// place, so the server never sees a ready document with missing parts.
				if (UpdateParent())
				{
					// 101 is the generic history code recorded here for a forward, saved against
					// the referenced original document.
					if (Forward)
						SaveGenericHistory(101, Owner.UserID, ReferenceDocument);
				}

				// clean up
				filesLocal.DeleteSilent();
			}
			catch (UserOptionException ex)
			{
				Server.trace.Warning(ex.ToString());
				// Permission and option failures are logged as warnings and rethrown without the
				// rollback below, since no server state has been created at that stage.
				throw ex;
			}
			catch (NoDelegateAuthorityException ex)
			{
				Server.trace.Warning(ex.ToString());
				throw ex;
			}
			catch (Exception ex)
			{
				Server.trace.Error("NewDocs send", ex);

				//delete parent.  Child rows should cascade delete
				this.Delete();

				// delete the server files
				if (filesRemote != null)
					filesRemote.Delete();

				//undo hacks to satisfy invalid path constraints on server
				if (filesLocal != null)
				{
					foreach (WelleTec.Api.Client.File file in filesLocal)
					{
						// The attachment is matched on FileName against the remote name.
						// When nothing matches, its FileName stays changed.
						Attachment attach = (Attachment)this.Attachments.Find(Column.NewDocAttachments.FileName, file.RemoteNameExtension);
						if (attach != null)
							attach.FileName = file.FullPath;
					}
				}

				// Rethrowing with throw ex resets the stack trace to this line.
				throw ex;
			}
		}

		/// <summary>
		/// Delete this document from the server.
		/// </summary>
		public void Delete()
		{
			m_server.RemoteServer.DeleteNewDoc(m_server.ConnectionInfo.CallerInfo, this.handle);
		}

		/// <summary>
		/// Initializes the fields of this object with values copied from a an existing document. 
		/// </summary>
		/// <remarks>
		/// Useful for document actions on existing documents- such as resend.
		/// This methdod always overwrites any values already set on this object.
		/// </remarks>
		/// <param name="docSrc">Existing document to copy from.</param>
		public void FromDocument(Document docSrc)
		{
			//copy child lists
			Attachments.Table = docSrc.Attachments.Table.Copy();
			// Both child tables are copied, so edits here do not change the source document's
			// lists.
			Recipients.Table = docSrc.Recipients.Table.Copy();

			//copy properties
			BodyCoverPDF = docSrc.HasPDF || docSrc.DocFile.NeedsPDF;
			Comment	= docSrc.Comment;
			CoverTemplate	= docSrc.CoverTemplate;
			CreationTime	= docSrc.CreationTime;
			FineBody = (docSrc.DocFile.FineMode != 0);
			FineCover = docSrc.FineCover;
			FolderIndex	= docSrc.FolderIndex;
            WelleTec.Api.Client.Form form = docSrc.DocFile.Form;
            if(form != null) FormID = form.ID;
			FromGeneralFaxNum = docSrc.GeneralFaxNum;
			FromOperatorNum = docSrc.OperatorNum;
			// A document in redirect-message status is held for preview even when the source flag
			// is off.
			HoldForPreview = docSrc.HoldForPreview || (docSrc.Status == FAXSTAT.FAXSTAT_REDIRECT_MESSAGE);
            Note note = docSrc.Note;
            // Notes uses the setter, so line feeds in the source text become carriage returns.
            if(note != null) Notes = note.Text;
			NotesTXT = docSrc.DocFile.NeedsNotesFile;
			OwnerID = docSrc.OwnerID;
			// Setting the reference makes Send demand edit or forward permission rather than
			// create.
			ReferenceDocument = docSrc.handle;
			SmartResume = docSrc.SmartResume;
			DelegateID = docSrc.DelegateID;
		}

		/// <summary>
		/// Demands permission to create a new document.
		/// </summary>
		public void DemandCreate()
		{
			m_server.DemandWritePermission(DLGPERM_W.DLGP_CREATEDOCUMENTS);
		}
		/// <summary>
		/// Demands permission to edit a document.
		/// </summary>
		public void DemandEdit()
		{
			m_server.DemandWritePermission(DLGPERM_W.DLGP_EDITDOCUMENTS);
		}

		/// <summary>
		/// Demands permission to route or forward a document.
		/// </summary>
		public void DemandRouteOrForward()
		{
			m_server.DemandWritePermission(DLGPERM_W.DLGP_FWDORROUTEDOCUMENTS);
		}

		/// <summary>
		/// Demands permission to send without approval.
		/// </summary>
		public void DemandNoApprovalRestriction()
		{
			m_server.DemandMiscPermission(DLGPERM_M.DLGP_REQUIRESAPPROVAL);
		}

		/// <summary>
		/// Create a generic history event.
		/// </summary>
		/// <param name="histType">Type of generic history event.</param>
		/// <param name="userID">The user that performed the action.</param>
		/// <param name="hOwner">The handle of the document.</param>
		public void SaveGenericHistory(uint histType, string userID, int hOwner)
		{
			GENERICHISTORYELEMENT[] hist = new GENERICHISTORYELEMENT[1];
			hist[0] = new GENERICHISTORYELEMENT();
            // The time is stored as whole seconds since 1970-01-01 using local time, not UTC.
            // Convert.ToInt32 rounds and overflows in 2038.
            hist[0].dateTime = Convert.ToInt32((DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
			hist[0].HistoryType = (uint)HISTTYPE.HIST_GENERIC;
			hist[0].GenHistType = histType;
			hist[0].UserID = userID;
			hist[0].handle = (uint)hOwner;
			m_server.RemoteServer.SaveGenericHistory(m_server.ConnectionInfo.CallerInfo, hOwner, hist[0]);
		}

		#endregion
	}
}
