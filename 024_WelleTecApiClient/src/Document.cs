using System;
using System.Text.RegularExpressions;
using System.Data;
using System.IO;
using System.Text;
using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;

namespace WelleTec.Api.Client
{
	/// <summary>
	///     Document brokers access to a single Document in WelleTec.
	/// </summary>
	public class Document : ApiBaseRow
	{
		private Attachments m_attachments;
		private DocFile m_docFile;
		private Note m_note;
		private User m_owner;
		private Recipients m_recipients;

        #region Constructors
		//Contructors
		///<summary>
		///	Used when creating a new document
		///	</summary>
		///	<param name="ServerConnection">Server Object </param>
		///	<param name="Parent">Parent Object </param>
		internal Document(Server ServerConnection, Object Parent) : base(ServerConnection, Parent)
		{
			m_attachments = new Attachments(ServerConnection, this);
		}		

		///<summary>
		///	Primary Contructor
		///	</summary>
		///	<param name="ServerConnection">Server Object </param>
		///	<param name="Parent">Parent Object </param>
		///	<param name="DocumentRow">Document DataRow </param>
		public Document(Server ServerConnection, Object Parent, DataRow DocumentRow) : 
			base(ServerConnection, Parent, DocumentRow)
		{
            m_attachments = new Attachments(m_server, this, handle);
            m_docFile = new DocFiles(m_server, this, Owner.handle, DocFileDBA)[0];
		}
        #endregion

        #region Properties

        public bool Viewed
        {
            get { return ((Flags & DocumentFlags.Viewed) != 0); }
        }

        public bool Received
        {
            get { return ((Flags & DocumentFlags.Received) != 0); }
            set
            {
                if (value)
                {                    
                    this.Flags |= DocumentFlags.Received;
                }
                else
                {                    
                    this.Flags &= ~DocumentFlags.Received;
                }
            }
        }

        public bool Sent
        {
            get { return !Received; }
            set { Received = !value; }
        }

        public bool HoldForPreview
        {
            get { return ((Flags & DocumentFlags.Held) != 0); }
            set
            {
                if (value)
                {
                    this.Flags |= DocumentFlags.Held;
                }
                else
                {
                    this.Flags &= ~DocumentFlags.Held;
                }
            }
        }

        public bool Certified
        {
            get { return ((Flags & DocumentFlags.Certified) != 0); }
            set
            {
                if (value)
                {
                    this.Flags |= DocumentFlags.Certified;
                }
                else
                {
                    this.Flags &= ~DocumentFlags.Certified;
                }
            }
        }

        public bool HideFromCertifiedDelivery
        {
            get { return ((Flags & DocumentFlags.HideFromSecureDocs) != 0); }
            set
            {
                if (value)
                {
                    this.Flags |= DocumentFlags.HideFromSecureDocs;
                }
                else
                {
                    this.Flags &= ~DocumentFlags.HideFromSecureDocs;
                }
            }
        }

        public bool NeedsCompletionEvent
        {
            get { return ((Flags & DocumentFlags.NeedsCompletionEvent) != 0); }
            set
            {
                if (value)
                {
                    this.Flags |= DocumentFlags.NeedsCompletionEvent;
                }
                else
                {
                    this.Flags &= ~DocumentFlags.NeedsCompletionEvent;
                }
            }
        }

        public bool IsIntegrationDocument
        {
            get { return ((Flags & DocumentFlags.IntegrationFax) != 0); }
            set
            {
                if (value)
                {
                    this.Flags |= DocumentFlags.IntegrationFax;
                }
                else
                {
                    this.Flags &= ~DocumentFlags.IntegrationFax;
                }
            }
        }

        public bool DelaySend
        {
            get { return ((Flags & DocumentFlags.DelaySend) != 0); }
            set
            {
                if (value)
                {
                    this.Flags |= DocumentFlags.DelaySend;
                }
                else
                {
                    this.Flags &= ~DocumentFlags.DelaySend;
                }
            }
        }

        public bool Deleted
        {
            get { return ((Flags & DocumentFlags.Deleted) != 0); }
            set
            {
                if (value)
                {
                    this.Flags |= DocumentFlags.Deleted;
                }
                else
                {
                    this.Flags &= ~DocumentFlags.Deleted;
                }
            }
        }
		/// <summary>
		/// Document Attachments
		/// </summary>
        public Attachments Attachments
        {
            get { return m_attachments; }
        }

		/// <summary>
		/// Corresponding DocFile object
		/// </summary>
        public DocFile DocFile
        {
            get
            {
                if(m_docFile == null && DocFileDBA != 0)
                {
                    m_docFile = new DocFiles(m_server, this, Owner.handle, DocFileDBA)[0];
                }
                else if (m_docFile == null)
                {
                    m_docFile = new DocFiles(m_server, this, Owner.handle).New();
				}
                return m_docFile;
            }
		}

		/// <summary>
		/// Get the document type
		/// </summary>
		public DocumentType DocType
		{
			get
			{
				if(( Flags & DocumentFlags.Certified) != 0) return DocumentType.Certified;
				if(( Flags & DocumentFlags.Email) != 0) return DocumentType.Email;
				if(( Flags & DocumentFlags.SMS) != 0) return DocumentType.SMS;
				return DocumentType.Fax;
		}
		}
		/// <summary>
		/// Remote file list
		/// </summary>
		public RemoteFiles Files
		{
			get
			{
				RemoteFiles files = new RemoteFiles(Server, this);
				DocFile dfile = DocFile;

				if(dfile.HasAttachment && dfile.BFTFilename != null && dfile.BFTFilename.Length > 0)
					files.AddFile(dfile.BFTFilename, LogicalDirectory.BFT, "BFT");

				for(int x = 0; x < DocFile.NumPages; x++)
					files.AddFile(dfile.GetBodyFileName(x), LogicalDirectory.Image, "Body Page:" + x); 

				if(HasPDF)
					files.AddFile(dfile.PDFBodyFileName, LogicalDirectory.Image, "PDF"); 

				if(DocType == DocumentType.SMS)
					files.AddFile(dfile.SMSBodyFileName, LogicalDirectory.Image, "Notes");

				if(HasCoverSheet)
					files.AddFile(FCSFilename, LogicalDirectory.Image, "FCS"); 

				if(CmdDataFilename != null && CmdDataFilename.Length > 0)
				{
					File f = files.AddFile(CmdDataFilename, LogicalDirectory.CmdData, "CmdData");

					string cmdFile = System.Text.Encoding.Default.GetString(m_server.RemoteServer.LoadFile(m_server.ConnectionInfo.CallerInfo, f.RemoteNameExtension, f.RemoteLogDir));

					//get native files
					System.Text.RegularExpressions.Regex nativeRx = new System.Text.RegularExpressions.Regex("native \"(.*)\" \"(.*)\" [0-9]+");
					MatchCollection strs = nativeRx.Matches(cmdFile);

					foreach(System.Text.RegularExpressions.Match native in strs)
					{
						if( native.Groups.Count > 2 )
						{
							String name = native.Groups[1].Value;
							String ext = native.Groups[2].Value;
							files.AddFile(name, f.RemoteLogDir, "Native:" + ext);
						}
					}
				}
				return files;
			}
		}
		
		
		/// <summary>
		/// Corresponding Note object
		/// </summary>
		public Note Note
		{
			get
			{
				if(m_note == null && NoteDBA != 0)
				{
					m_note = new Notes(m_server, this, NoteDBA)[0];				
				}
				else if (m_note == null)
				{
					m_note = new Notes(m_server, this).New();					
				}
				return m_note;
			}
		}

		/// <summary>
		/// Implicit Notification Send Destination
		/// </summary>
		public ushort NotifyChannel
		{
			get
			{
                return (ushort)this.get_intProp(Column.Documents.NotifyChannel);
			}
		}

		/// <summary>
		/// Document Comment
		/// </summary>
		public string Comment
		{
			get { return this.get_strProp(Column.Documents.Comment); }
            set { this.set_Prop(Column.Documents.Comment, value); }
		}
		
		/// <summary>
		/// Recipients
		/// </summary>
		public Recipients Recipients
		{
			get
			{
				if(m_recipients == null)
					m_recipients = new Recipients(m_server, this);
				return m_recipients;
			}
		}

		/// <summary>
		/// The owner
		/// </summary>
		public User Owner
		{
			get { 
                if(m_owner == null)
                {
					if(OwnerID != 0)
						m_owner = m_server.LoadUser(OwnerID);
					else
						m_owner = m_server.LoadUser(m_server.ConnectionInfo.ImpersonationUserID);
                }
                return m_owner;
			}
		}

        /// <summary>
        /// The ID of the corresponding owner
		/// </summary>
		public int OwnerID 
		{
			get { return this.get_intProp(WelleTec.Api.Common.Column.Documents.OwnerID); }
			set {
                this.set_Prop(WelleTec.Api.Common.Column.Documents.OwnerID, value);
				m_owner = null;
				}
		}

		/// <summary>
		/// The corresponding DocFile.DBA
		/// </summary>
		public int DocFileDBA
		{
			get { return this.get_intProp(WelleTec.Api.Common.Column.Documents.DocFileDBA); }
            set { this.set_Prop(WelleTec.Api.Common.Column.Documents.DocFileDBA, value); }
		}

		/// <summary>
		/// The corresponding Note.DBA
		/// </summary>
		public int NoteDBA
		{
			get 
			{
				return this.get_intProp(WelleTec.Api.Common.Column.Documents.NoteDBA);
			}
            set { this.set_Prop(WelleTec.Api.Common.Column.Documents.NoteDBA, value); }
		}

		/// <summary>
		/// Document Flags
		/// </summary>
		public DocumentFlags Flags
		{
			get
			{
				ulong lowOrd = this.get_ulongProp(WelleTec.Api.Common.Column.Documents.Flags);
				ulong highOrd = this.get_ulongProp(WelleTec.Api.Common.Column.Documents.FRFlags2);

				return (DocumentFlags)(lowOrd  | (highOrd << 32));			
			}
			set
			{
				Int64 lowOrd = unchecked((Int64)(ulong)value & 0xFFFFFFFF);
				Int64 highOrd = unchecked((Int64)(ulong)value >> 32);

                this.set_Prop(WelleTec.Api.Common.Column.Documents.Flags, lowOrd);
                this.set_Prop(WelleTec.Api.Common.Column.Documents.FRFlags2, highOrd);
			}
		}

		/// <summary>
		/// Whether an SMS message is stored as a PDF in BODY
		/// </summary>
		public bool HasPDF
		{
			get { return(( Flags & DocumentFlags.HasPDF) != 0); }
			set 
			{
				if(value)
					this.Flags |= DocumentFlags.HasPDF;
				else
					this.Flags &= ~DocumentFlags.HasPDF;
			}
		}

		/// <summary>
		/// The corresponding FCS file name
		/// </summary>
		public string FCSFilename 
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.FCSFile) + ".301"; }
            set { this.set_Prop(WelleTec.Api.Common.Column.Documents.FCSFile, Path.GetFileNameWithoutExtension(value)); }
		}

		///<summary>
		/// Command to the E-Mail gateway
		///</summary>
		public string CmdDataFilename
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.CmdData); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.CmdData, value); }
		}

		/// <summary>
		/// The folder containing the document
		/// </summary>
		public int FolderIndex {
			get { return this.get_intProp(WelleTec.Api.Common.Column.Documents.FolderIndex); }
			set {
				if(value != 65534)
					DemandMove();
				else
					DemandDelete();

                this.set_Prop(WelleTec.Api.Common.Column.Documents.FolderIndex, value);
			}
		}

		/// <summary>
		/// Corresponding DID used when faxing out.
		/// </summary>
		public string FaxDIDNum
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.FaxDIDNum); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.FaxDIDNum, value); }
		}

		/// <summary>
		/// The main fax number of the corresponding user
		/// </summary>
		public string GeneralFaxNum
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.GeneralFaxNum); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.GeneralFaxNum, value); }
		}

		/// <summary>
		/// The main voice number of the corresponding user
		/// </summary>
		public string OperatorNum
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.OperatorNum); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.OperatorNum, value); }
		}

		/// <summary>
		/// The sender name
		/// </summary>
		public string FromName
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.FromName); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.FromName, value); }
		}

		/// <summary>
		/// The sender phone number
		/// </summary>
		public string FromPhoneNum
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.FromPhoneNum); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.FromPhoneNum, value); }
		}

		/// <summary>
		/// The primary to :
		/// </summary>
		public string ToName
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.ToName); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.ToName, value); }
		}

		/// <summary>
		/// The robustified To or From name 
		/// </summary>
		public string ToOrFromName
		{
			get
			{
				if(Received)
					return FromName;
				else
					return ToName;					
			}
		}

		/// <summary>
		/// The primary recipient company name
		/// </summary>
		public string ToCompany
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.ToCompany); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.ToCompany, value); }
		}

		/// <summary>
		/// The contact number of a global contact for addressing
		/// </summary>
		public string ToContactNum
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.ToContactNum); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.ToContactNum, value); }
		}

		/// <summary>
		/// The primary recipient city
		/// </summary>
		public string ToCity
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.ToCityState); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.ToCityState, value); }
		}

		/// <summary>
		/// Secondary Destination
		/// </summary>
		public string ToAltDestination
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.AltDestination); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.AltDestination, value); }
		}

		/// <summary>
		/// Primary Addressing Destination
		/// </summary>
		public string ToDestination
		{
			get 
			{
				if (( Flags & DocumentFlags.Email) != 0)
				{
					return this.get_strProp(WelleTec.Api.Common.Column.Documents.Destination) + this.ToAltDestination;
				}
				else
					return this.get_strProp(WelleTec.Api.Common.Column.Documents.Destination);						
			}
            set { this.set_Prop(WelleTec.Api.Common.Column.Documents.Destination, value); }
		}
		
		/// <summary>
		/// Unique message ID 
		/// </summary>
		public string RemoteID
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.RemoteID); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.RemoteID, value); }
		}

		/// <summary>
		/// The remote ID when received, otherwise the destination
		/// </summary>
		public string DestinationOrRemoteID
		{
			get
			{
				if(Received)
					return this.get_strProp(WelleTec.Api.Common.Column.Documents.RemoteID);
				else
					return ToDestination;
			}
		} 
		
		/// <summary>
		/// Secure CS Id
		/// </summary>
		public string SecureCSID
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.SecureCSID); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.SecureCSID, value); }
		}

		/// <summary> 
		/// Billing Info 1 
		/// </summary>
		public string BillInfo1
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.BillInfo1); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.BillInfo1, value); }
		}

		/// <summary>
		/// Billing Info 2
		/// </summary>
		public string BillInfo2
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.BillInfo2); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.BillInfo2, value); }
		}

		/// <summary>
		/// Unique identifier
		/// </summary>
		public string UniqueID
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.UniqueID); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.UniqueID, value); }
		}

		/// <summary>
		/// The corresponding server's guid. The document gets stored in this guid's database.
		/// </summary>
		public Guid ServerGuid
		{
			get { return this.get_guidProp(WelleTec.Api.Common.Column.Documents.ServerGUID); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.ServerGUID, value); }
		}

		/// <summary>
		/// The corresponding document's guid. 
		/// </summary>
		public Guid FaxGuid
		{
			get { return this.get_guidProp(WelleTec.Api.Common.Column.Documents.FaxGUID); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.FaxGUID, value); }
		}

        #region Flag Based Properties

		/// <summary>
		/// Initialized
		/// </summary>
		public bool Initialized 
		{
			get { return (( Flags & DocumentFlags.Initialized) != 0); }
			set 
			{
				if(value)
					this.Flags |= DocumentFlags.Initialized; 
				else
					this.Flags &= ~DocumentFlags.Initialized;
}
		}
		
		/// <summary>
		/// No Cover page
		/// </summary>
		public bool NoCover
		{
			get { return (( Flags & DocumentFlags.NoCover) != 0); }
			set
			{
				if (value)
					this.Flags |= DocumentFlags.NoCover; 
				else
					this.Flags &= ~DocumentFlags.NoCover;
}
		}

		/// <summary>
		/// Approval needed
		/// </summary>
		public bool NeedsApproval
		{
			get { return (( Flags & DocumentFlags.NeedsApproval) != 0); }
			set
			{
				if (value)
					this.Flags |= DocumentFlags.NeedsApproval; 
				else
					this.Flags &= ~DocumentFlags.NeedsApproval; 
}
		}

		/// <summary>
		/// Needs FCS conversion
		/// </summary>
		public bool NeedsFCSConvert
		{
			get{ return (( Flags & DocumentFlags.NeedsFCSConvert) != 0); }
			set{ if (value)
                    this.Flags |= DocumentFlags.NeedsFCSConvert; 
                else
                    this.Flags &= ~DocumentFlags.NeedsFCSConvert; 
}
		}

		/// <summary>
		/// Needs phone verification
		/// </summary>
		public bool NeedsPhoneCheck
		{
			get{ return (( Flags & DocumentFlags.NeedsPhoneCheck) != 0); }
			set { 
				if (value)
                    this.Flags |= DocumentFlags.NeedsPhoneCheck;
				else
                    this.Flags &= ~DocumentFlags.NeedsPhoneCheck; 
}
		}

		/// <summary>
		///  Auto delete OK.
		/// </summary>
		public bool AutoDelete
		{
			get{ return (( Flags & DocumentFlags.AutoDelete) != 0); }
			set{ if (value)
                    this.Flags |= DocumentFlags.AutoDelete;
                else
                    this.Flags &= ~DocumentFlags.AutoDelete; 
}
		}

		/// <summary>
		///  Auto delete if ALL OK.
		/// </summary>
		public bool AutoDeleteAll
		{
			get{ return (((Flags & DocumentFlags.AutoDeleteAll) != 0)); }
			set
				{ 
					if (value)
                        this.Flags |= DocumentFlags.AutoDeleteAll; 
					else
                        this.Flags &= ~DocumentFlags.AutoDeleteAll; 
                }
		}

		/// <summary>
		/// Fine Cover page
		/// </summary>
		public bool FineCover
		{
			get { return (( Flags & DocumentFlags.FineCover) != 0); }
			set
			{
				if (value)
                    this.Flags |= DocumentFlags.FineCover; 
				else
                    this.Flags &= ~DocumentFlags.FineCover; 
			}
		}

		/// <summary>
		/// Smart Resume OK
		/// </summary>
		public bool SmartResume
		{
			get { return (( Flags & DocumentFlags.SmartResume) != 0); }
			set
			{
				if (value)
                    this.Flags |= DocumentFlags.SmartResume; 
				else
                    this.Flags &= ~DocumentFlags.SmartResume;
			}
		}

		/// <summary>
		///	Is a doc billcode check disabled
		/// </summary>
		public bool MultiCodes
		{
			get { return (( Flags & DocumentFlags.MultiCodes) != 0); }
			set
			{
				if (value)
                    this.Flags |= DocumentFlags.MultiCodes; 
				else
                    this.Flags &= ~DocumentFlags.MultiCodes; 
			}
		}

		/// <summary>
		/// Complete FCS exists
		/// </summary>
		public bool CompleteFCS
		{
			get { return ((Flags & DocumentFlags.CompleteFCS) != 0); }
		}

		/// <summary>
		/// Status is really the primary sending or receiving stage in WelleTec
		/// </summary>
		public FAXSTAT Status
		{
			get{
                if (m_row[Column.Documents.Status.ToString()] != DBNull.Value)
                    return (FAXSTAT)Convert.ToUInt16(
                        m_row[Column.Documents.Status.ToString()]);
				else
					return 0;

			}
			set{
                m_row[Column.Documents.Status.ToString()] = Convert.ToInt32(value);
			}
		}
		public string GetStatusString()
		{
			FAXFLAG flag = (FAXFLAG)Convert.ToInt64(m_row[Column.Documents.Flags.ToString()]);
			uint dtime = 0;
			if((flag & FAXFLAG.FAXFLAG_EVENT_DELAY) != 0)
				dtime = (uint)Server.LocalTimeToCTime((DateTime)m_row[Column.Documents.DelaySendUntilTime.ToString()]);
	
			STATUS_TYPE st = STATUS_TYPE.STATUS_TYPE_DOC_FINAL;

			string str = Server.GetStatus( Convert.ToUInt16(m_row[Column.Documents.Status.ToString()]),
				Convert.ToUInt16(m_row[Column.Documents.ErrorCode.ToString()]),
				(uint)flag,
				dtime,
				Convert.ToUInt16(m_row[Column.Documents.PagesInFront.ToString()]),
				Convert.ToUInt32(m_row[Column.Documents.FRFlags2.ToString()]),
				m_row[Column.Documents.ToName.ToString()] != DBNull.Value ? (string)m_row[Column.Documents.ToName.ToString()] : "",
				ref st);

			return str;
		}

		/// <summary>
		/// Optional processing priority
		/// </summary>
		public PRIORITY Priority 
		{
			get { 
				if( m_row[Column.Documents.Priority.ToString()] != DBNull.Value )
					return (PRIORITY)Convert.ToByte(
						m_row[Column.Documents.Priority.ToString()]);
				else
					return 0;
			}
			set	{ 
				m_row[Column.Documents.Priority.ToString()] = Convert.ToByte(value);
			}

		}
		/// <summary>
		/// Send notify method
		/// </summary>
		public NOTIFY_SND SendNotify
		{
			get { 
				if( m_row[Column.Documents.SendNotify.ToString()] != DBNull.Value )
					return (NOTIFY_SND)Convert.ToUInt16(
						m_row[Column.Documents.SendNotify.ToString()]);
				else
					return 0;

			}
			set
			{ 
				m_row[Column.Documents.SendNotify.ToString()] = Convert.ToInt32(value);
			}
		}

		/// <summary>
		/// Callback
		/// </summary>
		public bool CallBack
		{
			get{ 
				if (this.get_shortProp(WelleTec.Api.Common.Column.Documents.CallBack) != 0)
					return true;
				else
					return false;
			}
			set{ this.set_Prop(WelleTec.Api.Common.Column.Documents.CallBack, value ? 1 : 0); }
		}

		/// <summary>
		/// Creation Time
		/// </summary>
		public DateTime CreationTime
		{
			get { return get_datetimeProp(WelleTec.Api.Common.Column.Documents.CreationTime);}
			set{ this.set_Prop(WelleTec.Api.Common.Column.Documents.CreationTime, value); }
		}

		/// <summary>
		/// Time Delayed until
		/// </summary>
		public DateTime DelaySendUntilTime
		{
			get{return get_datetimeProp(WelleTec.Api.Common.Column.Documents.DelaySendUntilTime);}
			set{ this.set_Prop(WelleTec.Api.Common.Column.Documents.DelaySendUntilTime, value); }
			
		}

		/// <summary>
		/// Document Error Code
		/// </summary>
		public ushort ErrorCode
		{
			get { 
				if( m_row[Column.Documents.ErrorCode.ToString()] != DBNull.Value )
					return Convert.ToUInt16(
						m_row[Column.Documents.ErrorCode.ToString()]);
				else
					return 0;
			}
			set { 
				m_row[Column.Documents.ErrorCode.ToString()] = Convert.ToUInt16(value);
			}

		}

		/// <summary>
		/// Pages in FCS during fax processing
		/// </summary>
		public ushort PagesInFront
		{
			get { 
				if( m_row[Column.Documents.PagesInFront.ToString()] != DBNull.Value )
					return Convert.ToUInt16(
						m_row[Column.Documents.PagesInFront.ToString()]);
				else
					return 0;
			}
			set { 
				m_row[Column.Documents.PagesInFront.ToString()] = Convert.ToUInt16(value);
			}
		}

		/// <summary>
		/// Cover Sheet Template
		/// </summary>
		public string CoverTemplate
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.fcstype); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.fcstype, value); }
		}

		/// <summary>
		/// The media we will use to notify the recipient
		/// </summary>
		public Recipient.NotificationMethod RecipientNotifyType
		{
			get { return (Recipient.NotificationMethod)this.get_enumProp(WelleTec.Api.Common.Column.Documents.RecNotType, typeof(Recipient.NotificationMethod), Recipient.NotificationMethod.None); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.RecNotType, (int)value); }	
		}

		/// <summary>
		/// The destination we should use to notify the recipient
		/// </summary>
		public string RecipientNotifyDestination
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.RecNotAddr); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.RecNotAddr, value); }
		}

#endregion

        #region Transposed Properties
        /// <summary>
		/// Has Cover Sheet (Transposed from NoCover)
		/// </summary>
		public bool HasCoverSheet
		{
			get{ return !NoCover; }
			set{NoCover = !value; }
		}

		/// <summary>
		/// Total pages including any cover sheet pages
		/// </summary>
		public int TotalPages 
		{
			get
			{
				if (HasCoverSheet)
					return DocFile.NumPages + 1;
				else
					return DocFile.NumPages;
			}
        }

		/// <summary>
		/// Just Body Pages (Transposed from DocFile)
		/// </summary>
		public int BodyPages
		{
			get{ return DocFile.NumPages; }
		}

		/// <summary>
		/// Transposed from DocFile
		/// </summary>
		public DocFile.FileFlags FileFlags 
		{
			get { return this.DocFile.Flags; }
		}
		#endregion

		/// <summary>
		/// Delegate ID(Transposed from ACT_DelegateID)
		/// </summary>
		public string DelegateID
		{
			get { return this.get_strProp(WelleTec.Api.Common.Column.Documents.DelegateID); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.DelegateID, value); }
		}
		/// <summary>
		/// The USN Created
		/// </summary>
		public Int64 UsnCreated
		{
			get { return get_longProp(m_row,WelleTec.Api.Common.Column.Documents.UsnCreated); }
			set { this.set_Prop(WelleTec.Api.Common.Column.Documents.UsnCreated, value); }
		}

		#endregion Properties

		/// <summary>
		///	 Intialize a document so a new fax can be created from it
		/// </summary>
        public override void Initialize()
		{
            try
            {
                base.Initialize();
                this.OwnerID = this.Owner.handle;
                this.ServerGuid = m_server.SharedGuid;
                this.FaxDIDNum = this.Owner.PersonalFaxNum;
                this.GeneralFaxNum = this.Owner.GeneralFaxNum;
                this.OperatorNum = this.Owner.GeneralVoiceNum;
                this.Initialized = true;
                if (!this.Owner.Cover)
                    this.NoCover = true;
                else
                    this.NeedsFCSConvert = true;
                this.Status = FAXSTAT.FAXSTAT_INITIALIZING;
                this.FromName = this.Owner.FromName;
                this.FromPhoneNum = this.Owner.PersonalVoiceNum;
                this.Priority = this.Owner.DefaultPriority;
                this.CallBack = this.Owner.CallbackRequested;
                if (this.Owner.AutoDelete == AUTODELETE.AUTODELETE_ON_OK)
                    this.AutoDelete = true;
                else if (this.Owner.AutoDelete == AUTODELETE.AUTODELETE_ON_ALL_OK)
                    this.AutoDelete = true;
                this.FineCover = this.Owner.FineCover;
                this.SmartResume = this.Owner.SmartResume;
                this.SendNotify = this.Owner.NotifySendFlags;
                this.BillInfo1 = this.Owner.DefaultBillingInfo1;
                this.BillInfo2 = this.Owner.DefaultBillingInfo2;
                this.CoverTemplate = this.Owner.CoverModelName;
				this.DocFile.Links = 1;
				this.DocFile.NeedsPrescan = true;
				if(this.Owner.FineBody)
					this.DocFile.FineMode = 1;
			}
			catch(Exception ex)
			{
				Server.trace.Error("Initializing document", ex);
			}
        }

		/// <summary>
		///	Send this document
		/// </summary>
		public void Send()
		{
			
        }

		/// <summary>
		///	Gives you the right to delete documents, throws exception
		/// if you don't have permission
		/// </summary>
		public void DemandDelete()
		{
			m_server.DemandDeletePermission(DLGPERM_D.DLGP_DELETEDOCUMENTS);
			m_server.DemandOption(User.Options.ALLOWDELETE);
		}

		/// <summary>
		///	 Delete the document
		/// </summary>
		public void Delete()
		{
			DemandDelete();

			try
			{
				this.FolderIndex = 0;
				this.UpdateParent();

				m_server.RemoteServer.DeleteDocument(
					m_server.ConnectionInfo.CallerInfo,
					handle);
			}
			catch (Exception ex)
			{
				string message = 
					string.Format("Document.Delete caused an exception: {0}", ex);
				Server.trace.Error(message);
				throw new LorvidexException(message, ex);
			}
		}

		/// <summary>
		/// Forward the document to another user
		/// </summary>
		/// <param name="usersToForwardTo">Users to forward to</param>
		/// <param name="notes">The notes to add to the document</param>
		public void Forward(Users usersToForwardTo, string notes)
		{
			DemandForwardOrRoute();

			StringBuilder sb = new StringBuilder();

			for(int i = 0; i < usersToForwardTo.Table.Rows.Count; i++)
			{
				if(sb.Length != 0) sb.Append(",");
				sb.Append(usersToForwardTo[i].UserID);
			}

			try
			{
				DemandNoApprovalRestriction();				
			}
			catch(NoDelegateAuthorityException ex)
			{
				Server.trace.Warning(ex.Message);
				NeedsApproval = true;				
			}

			m_server.RemoteServer.ForwardDocument(
				m_server.ConnectionInfo.CallerInfo,
				this.handle,
				false, 
				sb.ToString(),
				notes,
				Owner.UserID);

		}

		/// <summary>
		/// Forward the document to another user
		/// </summary>
		/// <param name="usersToForwardTo">Users to forward to</param>
		/// <param name="notes">The notes to add to the document</param>
		public void Forward(string usersToForwardTo, string notes)
		{
			DemandForwardOrRoute();

			try
			{
				DemandNoApprovalRestriction();
			}
			catch(NoDelegateAuthorityException ex)
			{
				Server.trace.Warning(ex.Message);
				NeedsApproval = true;				
			}

			m_server.RemoteServer.ForwardDocument(
				m_server.ConnectionInfo.CallerInfo,
				this.handle,
				false, 
				usersToForwardTo,
				notes,
				Owner.UserID);
		}

		/// <summary>
		/// Route the document to another user (remove from others inboxes)
		/// </summary>
		/// <param name="usersToRouteTo">Users to Route to</param>
		/// <param name="notes">The notes to add to the document</param>
		public void Route(Users usersToRouteTo, string notes)
		{
			DemandForwardOrRoute();

			StringBuilder sb = new StringBuilder();
			StringBuilder firstSb = new StringBuilder();

			for(int i = 0; i < usersToRouteTo.Table.Rows.Count; i++)
			{
				if(firstSb.Length == 0)
					firstSb.Append(usersToRouteTo[i].UserID);
				else
				{
					if(sb.Length != 0) sb.Append(",");
					sb.Append(usersToRouteTo[i].UserID);
				}
			}

			try
			{
				DemandNoApprovalRestriction();
			}
			catch(NoDelegateAuthorityException ex)
			{
				Server.trace.Warning(ex.Message);
				NeedsApproval = true;				
			}

			if(firstSb.Length != 0)
				m_server.RemoteServer.ForwardDocument(
					m_server.ConnectionInfo.CallerInfo,
					this.handle,
					true, 
					firstSb.ToString(),
					notes,
					Owner.UserID);

			if(sb.Length != 0)
				m_server.RemoteServer.ForwardDocument(
					m_server.ConnectionInfo.CallerInfo,
					this.handle,
					false, 
					sb.ToString(),
					notes,
					Owner.UserID);
		}
		/// <summary>
		/// Re-system processes the document waking up a dormant fax
		/// </summary>
		public void Kick()
		{
			DemandUpdateStatus();

			m_server.RemoteServer.KickDocument(
				m_server.ConnectionInfo.CallerInfo,
				this.handle);
		}

		/// <summary>
		/// Sets or unsets the service quality mark
		/// </summary>
		/// <param name="mark">The mark to apply to the document</param>
		public void Mark(MARKFAX mark)
		{
			m_server.RemoteServer.MarkDocument(
				m_server.ConnectionInfo.CallerInfo,
				this.handle,
				mark);
		}
		/// <summary>
		///	Updates the print history count table
		/// </summary>
		public void UpdatePrintHistory()
		{
			PRINTHISTORYELEMENT phElem = new PRINTHISTORYELEMENT();
			phElem.HistoryType = 2; //Printer History
			phElem.handle = (uint)handle;
			phElem.ulFlags = 0;
			phElem.ulError1 = 0;
			phElem.ulError2 = 0;
			phElem.ulTimeToPrint = 0;
			phElem.usPagesPrinted = (short)this.DocFile.NumPages;
			phElem.usCopiesPrinted = 1;
			phElem.dateTime = Convert.ToInt32( (DateTime.Now - new DateTime(1970,1,1)).TotalSeconds);
			phElem.NetPrintID = "WebClient";
			phElem.DetailMessage = string.Format("Successfully downloaded for print by user {0} ", m_server.ConnectionInfo.LoginUserID);

			m_server.RemoteServer.SavePrintHistory(m_server.ConnectionInfo.CallerInfo,handle,phElem);
		}

		/// <summary>
		///		Approves a document , throws exception
		/// if you don't have permission
		/// </summary>
		///	<param name="strNotes">Notes to be sent back to the user</param>
		public void Approve(string strNotes)
		{
			DemandApprove();

			m_server.RemoteServer.ApproveDocument(
				m_server.ConnectionInfo.CallerInfo,
				handle,
				m_server.ConnectionInfo.LoginUserID,
				strNotes,
				false);
		}

		/// <summary>
		///		OCRs a document,  throws exception
		/// if you don't have permission
		/// </summary>
		///	<param name="StartPage">Start OCR at this page</param>
		///	<param name="EndPage">End OCR at this page</param>
		///	<param name="Layout">Use this page layout option for the OCR</param>
		///	<param name="Format">Save the OCR as this file type</param>
		///	<param name="OutputFile">Save output to this file</param>
		public void OCR(Int32 StartPage, Int32 EndPage, OCRLayout Layout, OCRFormat Format, string OutputFile)
		{
			DemandOCR();

			m_server.RemoteServer.OCRDocument(
				m_server.ConnectionInfo.CallerInfo,
				handle,
				StartPage,
				EndPage,
				(OCRLAYOUT)Layout,
				(OCRFORMAT)Format,
				OutputFile,
				this.Server.ConnectionInfo.ImpersonationUserID);
				
		}

		/// <summary>
		///		Disapproves a document,  throws exception
		/// if you don't have permission
		/// </summary>
		///	<param name="strNotes">Notes to be sent back to the user</param>
		public void Disapprove(string strNotes)
		{
			DemandApprove();

			m_server.RemoteServer.ApproveDocument(
				m_server.ConnectionInfo.CallerInfo,
				handle,
				m_server.ConnectionInfo.LoginUserID,
				strNotes,
				true);
		}

		/// <summary>
		/// Store library Document (overwrite existing)
		/// </summary>
		/// <param name="Code">Code library Document will be stored with</param>
		/// <param name="Desc">Description library Document will be stored with</param>
		/// <param name="libDocHandle">the library document to overwrite</param>
		public void StoreAsLibDoc(string Code, string Desc, Int32 LibDocHandle)
		{
			m_server.RemoteServer.LibDocFromDocument(
				m_server.ConnectionInfo.CallerInfo,
				handle,
				Code,
				Desc,
				LibDocHandle);
		}

		/// <summary>
		/// Store library Document (overwrite existing)
		/// </summary>
		/// <param name="Code">Code library Document will be stored with</param>
		/// <param name="Desc">Description library Document will be stored with</param>
		public void StoreAsLibDoc(string Code, string Desc, Boolean autoUpdate)
		{
			LibraryDocument libDoc = null;
			try{	
				libDoc = m_server.LoadLibraryDocument(Code);
			}
			catch(Exception){}
			if(libDoc == null)
				StoreAsLibDoc(Code,Desc,0);
			else if(autoUpdate)
				StoreAsLibDoc(Code,Desc,libDoc.handle);
			else
				throw new LorvidexException
					(String.Format("Cannot store document in library. The Code: {0} already exists "+
					"for Library Document handle: {1}",Code, libDoc.handle));
		}

		/// <summary>
		/// Store library Document (overwrite existing looked for via code)
		/// </summary>
		/// <param name="Code">Code library Document will be stored with</param>
		/// <param name="Desc">Description library Document will be stored with</param>
		public void StoreAsLibDoc(string Code, string Desc)
		{
			this.StoreAsLibDoc(Code, Desc, true);
		}

		/// <summary>
		/// Store as Form
		/// </summary>
		/// <param name="RemoveLine">Remove last line of the document</param>
		/// <param name="Size">Size to store document as</param>
		/// <param name="Code"> Code</param>
		/// <param name="FormHandle">The form to overwrite</param>
		public void StoreAsForm(Int32 RemoveLine, Int32 Size, string Code, Int32 FormHandle)
		{
			m_server.RemoteServer.FormFromDocument(
				m_server.ConnectionInfo.CallerInfo,
				handle,
				RemoveLine,
				Size,
				m_server.ConnectionInfo.ImpersonationUserID,
				Code,
				FormHandle);
		}

		/// <summary>
		/// Store as Form (overwrite existing looked for via code)
		/// </summary>
		/// <param name="RemoveLine">Remove last line of the document</param>
		/// <param name="Size">Size to store document as</param>
		/// <param name="Code"> Code</param>
		public void StoreAsForm(Int32 RemoveLine, Int32 Size, string Code)
		{
			Form ex = null;
			try{	
				ex = m_server.LoadForm(Code);
			}
			catch(Exception){}
			if(ex == null)
				StoreAsForm(RemoveLine, Size, Code, 0);
			else
				StoreAsForm(RemoveLine, Size, Code, ex.handle);
		}
		 
		/// <summary>
		/// Document autoprint request
		/// </summary>
		/// <param name="pr">Information about printing the document</param>
		public void Print(Printer.PrintRequest pr)
		{
			DemandPrint();

			WelleTec.Api.Common.RFApi32.AUTOPRINTREQ apr = new AUTOPRINTREQ();
			apr.startpage =  (short)pr.StartPage;
			apr.endpage = (short)pr.EndPage;
			apr.printerid = pr.Printer.PrinterID;
			apr.res = (byte)pr.Quality;
			apr.size = (byte)pr.Size;
			apr.source = (byte)pr.SourceTray;
			if(pr.OutputTray == Printer.PrintRequest.EOutputTray.MailBox)
				apr.ucOutputBin = (byte)(4 + (pr.MailBoxNumber-1));			
			else
				apr.ucOutputBin = (byte)pr.OutputTray;

			apr.flags |= (byte) (pr.Collate ? 4 : 0);
			apr.flags |= (byte) (pr.Staple ? 2 : 0);
			apr.flags |= (byte) (pr.NoAutoScale ? 128 : 0);		
			apr.printcover = (byte) (pr.SentCoverSheet ? 1 : 0);

			apr.szUserID = m_server.ConnectionInfo.ImpersonationUserID;
			apr.ucJobType = 0; // no job type
			apr.ucPriority = (byte) pr.Priority;
			apr.usSecurityCode = (ushort) pr.SecurityPin;

			apr.ucDuplex	= (byte) pr.Duplexing;
			apr.ucCopies	= (byte) pr.Copies;
			
			apr.aucAcctCode = Printer.ConvertAccountCodeToBytes(pr.AccountCode);
			
			m_server.RemoteServer.PrintDocument(
				m_server.ConnectionInfo.CallerInfo,
				this.handle,
				apr);
		}

		/// <summary>
		/// Gets the cover sheet
		/// </summary>
		/// <param name="type">Type of file</param>
		/// <returns>Byte[]</returns>
		public byte[] GetCoverSheet(AttachmentType type)
		{
			byte[] buf = null;

			if(HasCoverSheet)
			{
				buf = m_server.RemoteServer.GetDocumentCover(
					m_server.ConnectionInfo.CallerInfo,
					this.handle,
					type);
			} 
			return buf;
		}

		/// <summary>
		/// Gets the body
		/// </summary>
		/// <param name="type">Type of file</param>
		/// <returns>Byte[]</returns>
		public byte[] GetBody(AttachmentType type)
		{
			return m_server.RemoteServer.GetDocumentBody(
				m_server.ConnectionInfo.CallerInfo,
				handle,
				type,
				null);
		}

		/// <summary>
		/// Gets the body
		/// </summary>
		/// <param name="type">Type of file</param>
		/// <param name="whichPage">Page number</param>
		/// <returns>Byte[]</returns>
		public byte[] GetBody(AttachmentType type, int whichPage)
		{
			return m_server.RemoteServer.GetDocumentBody(
				m_server.ConnectionInfo.CallerInfo,
				handle,
				type,
				whichPage);
		}

		/// <summary>
		///	Gets the CmdData file which contains email info
		/// </summary>
		/// <returns>Byte[]</returns>
		public byte[] GetCMDFile()
		{
			return m_server.RemoteServer.GetCmdFile(
				m_server.ConnectionInfo.CallerInfo,
				handle);
		}

		/// <summary>
		///	Publish an email read event
		/// </summary>
		public void CertifiedRead(string sender, string remoteIP, string userAgent, string status, string smtpHost)
		{
			this.CertifiedHistory(sender, remoteIP, userAgent, status, smtpHost, 0);
			this.CertifiedNotification();
			
			// Update
			FAXSTAT faxStat = FAXSTAT.FAXSTAT_DOC_RECEIPT_READ;
			ushort error = 0;
			
			m_server.RemoteServer.UpdateDocumentStatus(
				m_server.ConnectionInfo.CallerInfo,
				this.handle,
				faxStat,
				error,
				0,
				true);
		}

		/// <summary>
		///	Publish an email delete event
		/// </summary>
		public void CertifiedDelete(bool notRead, string userName, string remoteIP, string userAgent, string message, string smtpHost)
		{
			CertifiedNotification();

			ushort termStat = (ushort)((Status == FAXSTAT.FAXSTAT_DOC_RECEIPT_READ) ? 0 : 21);
			CMDFileInfo cmdInfo = this.GetCMDInfo();
			this.CertifiedHistory(cmdInfo.EmailSender, remoteIP, userAgent, message, smtpHost, termStat);
			
			FAXSTAT faxStat = FAXSTAT.FAXSTAT_DOC_RECEIPT_READ;
			ushort error = 0;
			if(notRead)
			{
				faxStat = FAXSTAT.FAXSTAT_DOC_RECEIPT_UNREAD;
				error = 30;
			}
			uint flags = (uint)FAXFLAG.F_FF_DELETE;

			m_server.RemoteServer.UpdateDocumentStatus(m_server.ConnectionInfo.CallerInfo, handle, faxStat, error, flags, false);
		}

		private void CertifiedNotification()
		{
			if(NeedsCompletionEvent && IsIntegrationDocument)
			{
				WORKREQUESTPRODNOTIFY wpn = new WORKREQUESTPRODNOTIFY();
				wpn.ulRequestType = (uint)WORKREQUESTTYPE.WORKREQUESTTYPE_PRODDELETE; 
				wpn.handle = (uint)handle;
				wpn.szUserID = this.Owner.UserID;
				wpn.usNotifyChannel = this.NotifyChannel;
				wpn.fProdFax = 1;

				m_server.RemoteServer.SaveEvent(m_server.ConnectionInfo.CallerInfo,wpn);
			}		
		}

		public void CertifiedHistory(string sender, string remoteIP, string userAgent, string status, string smtpHost, ushort termStat)
		{
			SECUREDOCSHISTORYELEMENT shElem = new SECUREDOCSHISTORYELEMENT();
			shElem.dateTime = Convert.ToInt32( (DateTime.Now - new DateTime(1970,1,1)).TotalSeconds);

			shElem.HistoryType = (uint)HISTORY.HISTORY_SECUREDOCS;
			shElem.SMTPSender = sender;
			shElem.RemoteIP = remoteIP;
			shElem.UserAgent = userAgent;
			shElem.CurrentStatus = status;
			shElem.SMTPHost = smtpHost;
			shElem.TermStat = termStat;
			
			m_server.RemoteServer.SaveSecureDocsHistory(m_server.ConnectionInfo.CallerInfo,handle,shElem);
		}

		public CMDFileInfo GetCMDInfo()
		{
			return ProcessCmdFile(GetCMDFile());
		}

		private static CMDFileInfo ProcessCmdFile(byte[] cmdBytes)
		{
			CMDFileInfo cmdInfo = new CMDFileInfo();
			cmdInfo.NativeDocs = new System.Collections.Generic.List<NativeFileInfo>();
			string cmdString = Encoding.ASCII.GetString(cmdBytes);
			if (!string.IsNullOrEmpty(cmdString))
			{
				string[] cmdDataLines = cmdString.Split(new [] {'\n', '\r'});
				foreach (string cmdDataLine in cmdDataLines)
				{
					if (cmdDataLine.StartsWith("emailfrom "))
					{
						cmdInfo.EmailSender = cmdDataLine.Replace("emailfrom ", "");
					}
					else if (cmdDataLine.StartsWith("emailsubject "))
					{
						cmdInfo.EmailSubject = cmdDataLine.Replace("emailsubject ", "");
					}
					else if (cmdDataLine.StartsWith("native "))
					{
						cmdInfo.NativeDocs.Add(new NativeFileInfo(cmdDataLine.Replace("native ", "")));
					}
				}
			}
			return cmdInfo;
		}

		/// <summary>
		///	Gives you the right to print if you have it , throws exception
		/// if you don't.
		/// </summary>
		public void DemandPrint()
		{
			m_server.DemandReadPermission(DLGPERM_R.DLGP_VIEWDOCUMENT);
			m_server.DemandReadPermission(DLGPERM_R.DLGP_PRINTDOCUMENTS);
		}

		/// <summary>
		///	Gives you the right to export , throws exception
		/// if you don't.
		/// </summary>
		public void DemandExport()
		{
			m_server.DemandReadPermission(DLGPERM_R.DLGP_VIEWDOCUMENT);
			m_server.DemandReadPermission(DLGPERM_R.DLGP_EXPORTIMAGES);
		}

		/// <summary>
		///	Gives you the right to edit , throws exception
		/// if you don't.
		/// </summary>
		public void DemandEdit()
		{
			m_server.DemandWritePermission(DLGPERM_W.DLGP_EDITDOCUMENTS);
		}

		/// <summary>
		///	Gives you the right to update the document's status , throws exception
		/// if you don't.
		/// </summary>
		public void DemandUpdateStatus()
		{
			m_server.DemandWritePermission(DLGPERM_W.DLGP_UPDATEDOCUMENTSTATUS);
		}

		/// <summary>
		///	Gives you the right to forward or route documents , throws exception
		/// if you don't.
		/// </summary>
		public void DemandForwardOrRoute()
		{
			m_server.DemandWritePermission(DLGPERM_W.DLGP_FWDORROUTEDOCUMENTS);
		}

		/// <summary>
		///	Gives you the right to OCR documents , throws exception
		/// if you don't.
		/// </summary>
		public void DemandOCR()
		{
			m_server.DemandWritePermission(DLGPERM_W.DLGP_OCRDOCUMENTS);
		}

		/// <summary>
		///	Gives you the right to approve fax documents , throws exception
		/// if you don't.
		/// </summary>
		public void DemandApprove()
		{
			m_server.DemandMiscPermission(DLGPERM_M.DLGP_APPROVEDOCUMENTS);
		}

		public void DemandNoApprovalRestriction()
		{
			m_server.DemandMiscPermission(DLGPERM_M.DLGPERM_M_NO_APPROVAL_RESTRICTION);
		}

		/// <summary>
		///	Returns images files for given document. They are downloaded to the directory
		/// strDir and images are transformed into tiff images ("infinitely large")
		/// </summary>
		/// <param name="strDir">Directory to store files</param>
		/// <returns>A list of downloaded files</returns>
		public LocalFiles GetImageFiles(string strDir)
		{
			User myOwner = m_server.LoadUser(Owner.handle);
			m_server.DemandPrivacy(myOwner.UserID);

			bool bSubordinateCheck = false;
			try
			{
				m_server.DemandReadPermission(DLGPERM_R.DLGP_VIEWDOCUMENT);
			}
			catch(NoDelegateAuthorityException)
			{
				m_server.DemandReadPermission(DLGPERM_R.DLGP_BROWSEALLFOLDERS);
				bSubordinateCheck = true;
			}

			RemoteFiles rf = new RemoteFiles(Server, this, LogicalDirectory.Outgoing);
			rf.AddFiles(
				Server.RemoteServer.GetDocumentImages(
					m_server.ConnectionInfo.CallerInfo,
					this.handle,
					bSubordinateCheck));
		
			LocalFiles lf = rf.Download(strDir);
		    rf.Delete();

			return lf;			
		}

		/// <summary>
		///	Gives you the right to see document, throws exception
		/// if you don't have permission
		/// </summary>
		public void DemandPrivacy()
		{
			m_server.DemandPrivacy(Owner.UserID);
			m_server.DemandReadPermission(DLGPERM_R.DLGP_VIEWDOCUMENT);
		}

		/// <summary>
		///	Gives you the right to annotate, throws exception
		/// if you don't have permission
		/// </summary>
		public void DemandAnnotate()
		{
			m_server.DemandWritePermission(DLGPERM_W.DLGP_ANNOTATEDOCUMENTS);

			if(!m_server.ConnectionInfo.UseImpersonation && this.Owner.AllowAnnotation == false)
				throw new LorvidexException("User does not have annotation permission.");
		}

		/// <summary>
		///	Gives you the right to move, throws exception
		/// if you don't have permission
		/// </summary>
		public void DemandMove()
		{
			m_server.DemandWritePermission(DLGPERM_W.DLGP_MOVEDOCUMENT);
		}

		#region Data
        [System.Runtime.InteropServices.ComVisible(false)]
        [Flags]
		public enum DocumentFlags : ulong
		{
	        AutoForwarded             = 0x00000001,
	        Held                      = 0x00000002,
	        Viewed                    = 0x00000004,
	        Deleted                   = 0x00000008,
	        Received                  = 0x00000010,
	        DontAudit                 = 0x00000020,
	        Initialized               = 0x00000040,
	        Reserved1                 = 0x00000080,
	
	        CompleteFCS               = 0x00000100,
	        WasForwarded              = 0x00000200,
	        DelaySend                 = 0x00000400,
	        NoCover                   = 0x00000800,
	        AutoDelete                = 0x00001000,
	        Printed                   = 0x00002000,
	        NeedsFCSConvert           = 0x00004000,
	        Reserved2                 = 0x00008000,
	
	        AutoDeleteAll             = 0x00010000,
	        BillCodesVerified         = 0x00020000,
	        FineCover                 = 0x00040000,
	        GatewayFax                = 0x00080000, 
	        MultiCodes                = 0x00100000,
	        NeedsPhoneCheck           = 0x00200000,
	        SmartResume               = 0x00400000,
	        HaxTRXNotes               = 0x00800000,
	
	        WasApproved               = 0x01000000,
	        NeedsApproval             = 0x02000000, // set on forward
	        Generic1                  = 0x04000000,
	        Generic2                  = 0x08000000,
	
	        NeedsCompletionEvent      = 0x10000000,
	        Broadcast                 = 0x20000000,
	        Reserved3                 = 0x40000000,
	        LCRTimeDelayed            = 1UL<<34,
	
	        SlowCheck                 = 1UL<<35,
            IntegrationFax            = 1UL << 36,
	        Email                     = 1UL<<37,
	        PrintOnly                 = 1UL<<38,
	        HasPDF                    = 1UL<<39,
	        Certified                 = 1UL<<40,
	        HideFromSecureDocs        = 1UL<<41,
	        UserForwardSource         = 1UL<<42,
	        UnicodeFCSNotes           = 1UL<<43,
	
	        SentViaGateway            = 1UL<<44,
	        AutoForwardedViaSFC       = 1UL<<45,
	        SMS                       = 1UL<<46,
	        NotifyRecipient           = 1UL<<47,

	        DelegateID                = 1UL<<48
		}

		public enum DocumentType { Fax, Email, Certified, SMS }

		public enum OCRFormat { SmartASCII, ASCII, RTF }

		public enum OCRLayout { WYSIWYG, LeftJustified }

		#endregion Data

	}

	
	
}
