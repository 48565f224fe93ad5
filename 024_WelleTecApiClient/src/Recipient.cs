/*
 * Edits one recipient as a row of NewDocRecipients columns held by the base class. Almost every
 * property reads or writes one column directly, but the two password properties encrypt on write
 * and decrypt on read with RFApi32 and the key from GetEncryptionKey. Initialize fills defaults
 * from the server connection's impersonation user. FromDocument copies fields from a Document, and
 * FromRecipient copies them from another Recipient. Initialize and FromDocument both end by
 * letting SelectDefaultReplyDestinationAddress choose FromDestination from ToDestinationType, so
 * ToDestinationType must be set before that choice means anything.
 */
using System;
using System.Data;
using static WelleTec.Api.Common.RFApi32;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client 
{
	//=========================================================================
	/**
		Used for creating recipients pointed to by CoRecipients.
	 */
	public class Recipient : ApiBaseRow 
	{
		/// <summary>
		/// Both constructors only pass their arguments to ApiBaseRow. Defaults are applied only
		/// when Initialize is called.
		/// </summary>
		public Recipient( Server ServerConnection, object Parent ) :
			base( ServerConnection, Parent ) 
		{
		}

		//------------------------------------------------------------------------------------------

		public Recipient( Server ServerConnection, object Parent, DataRow row ) :
			base( ServerConnection, Parent, row ) 
		{
		}

		//------------------------------------------------------------------------------------------
		// Members of NewDocRecipients

		public string ToName
		{
			get { return get_strProp(Column.NewDocRecipients.ToName); }
			set { set_Prop(Column.NewDocRecipients.ToName, value); }
		}

		public string ToCompany
		{
			get { return get_strProp(Column.NewDocRecipients.ToCompany); }
			set { set_Prop(Column.NewDocRecipients.ToCompany, value); }
		}

		public string ToContactNum
		{
			get { return get_strProp(Column.NewDocRecipients.ToContactNum); }
			set { set_Prop(Column.NewDocRecipients.ToContactNum, value); }
		}

		/// <summary>
		/// Reads and writes the ToCityState column. The property name and the column name differ,
		/// but they refer to the same value.
		/// </summary>
		public string ToCity
		{
			get { return get_strProp(Column.NewDocRecipients.ToCityState); }
			set { set_Prop(Column.NewDocRecipients.ToCityState, value); }
		}

		public string ToAltDestination
		{
			get { return get_strProp(Column.NewDocRecipients.ToAltDestination); }
			set { set_Prop(Column.NewDocRecipients.ToAltDestination, value); }
		}

		public string ToDestination
		{
			get { return get_strProp(Column.NewDocRecipients.ToDestination); }
			set { set_Prop(Column.NewDocRecipients.ToDestination, value); }
		}

		/// <summary>
		/// Recipient destination type.
		/// </summary>
		public string ToDestinationType
		{
			get { return get_strProp(Column.NewDocRecipients.Type); }
			set { set_Prop(Column.NewDocRecipients.Type, value); }
		}

		public bool CC
		{
			get { return get_boolProp(Column.NewDocRecipients.CC); }
			set { set_Prop(Column.NewDocRecipients.CC, value); }
		}

		public PRIORITY Priority
		{
			// get_enumProp is given PRIORITY_NORMAL as its fallback, and its result is narrowed
			// through byte before the cast to PRIORITY.
			get { return (PRIORITY)(byte)get_enumProp(Column.NewDocRecipients.Priority, typeof(PRIORITY), PRIORITY.PRIORITY_NORMAL); }
			set { set_Prop(Column.NewDocRecipients.Priority, value); }
		}

		public string FromDestination
		{
			get { return get_strProp(Column.NewDocRecipients.FromDestination); }
			set { set_Prop(Column.NewDocRecipients.FromDestination, value); }
		}

		public string FromName
		{
			get { return get_strProp(Column.NewDocRecipients.FromName); }
			set { set_Prop(Column.NewDocRecipients.FromName, value); }
		}

		public string FromPhoneNum
		{
			get { return get_strProp(Column.NewDocRecipients.FromPhoneNum); }
			set { set_Prop(Column.NewDocRecipients.FromPhoneNum, value); }
		}

		public string BillInfo1
		{
			get { return get_strProp(Column.NewDocRecipients.BillInfo1); }
			set { set_Prop(Column.NewDocRecipients.BillInfo1, value); }
		}

		public string BillInfo2
		{
			get { return get_strProp(Column.NewDocRecipients.BillInfo2); }
			set { set_Prop(Column.NewDocRecipients.BillInfo2, value); }
		}

		public int NewDocHandle
		{
			get { return get_intProp(Column.NewDocRecipients.NewDocHandle); }
			set { set_Prop(Column.NewDocRecipients.NewDocHandle, value); }
		}

		public bool Certified
		{
			get { return get_boolProp(Column.NewDocRecipients.Certified); }
			set { set_Prop(Column.NewDocRecipients.Certified, value); }
		}

		public DateTime DelaySendUntil
		{
			get { return get_datetimeProp(Column.NewDocRecipients.DelaySendUntil); }
			set { set_Prop(Column.NewDocRecipients.DelaySendUntil, value); }
		}

		public bool AutoDeleteSuccess
		{
			get { return get_boolProp(Column.NewDocRecipients.AutoDeleteSuccess); }
			set { set_Prop(Column.NewDocRecipients.AutoDeleteSuccess, value); }
		}

		public bool AutoDeleteFailure
		{
			get { return get_boolProp(Column.NewDocRecipients.AutoDeleteFailure); }
			set { set_Prop(Column.NewDocRecipients.AutoDeleteFailure, value); }
		}

		public bool CompletionEvent
		{
			get { return get_boolProp(Column.NewDocRecipients.CompletionEvent); }
			set { set_Prop(Column.NewDocRecipients.CompletionEvent, value); }
		}

		public bool CoverSheet
		{
			get { return get_boolProp(Column.NewDocRecipients.CoverSheet); }
			set { set_Prop(Column.NewDocRecipients.CoverSheet, value); }
		}

		public string SecureCSID
		{
			get { return get_strProp(Column.NewDocRecipients.SecureCSID); }
			set { set_Prop(Column.NewDocRecipients.SecureCSID, value); }
		}

		// Values of Recipient.NotificationMethod: None, SMS.
		public string RecipientNotifyType
		{
			get { return get_strProp(Column.NewDocRecipients.RecipientNotifyType); }
			set { set_Prop(Column.NewDocRecipients.RecipientNotifyType, value); }
		}

		public string RecipientNotifyDestination
		{
			get { return get_strProp(Column.NewDocRecipients.RecipientNotifyDestination); }
			set { set_Prop(Column.NewDocRecipients.RecipientNotifyDestination, value); }
		}

		public string OwnerPassword
		{
			// The stored column holds ciphertext. The setter encrypts to a fixed length of 256
			// with the key from GetEncryptionKey, and the getter decrypts with the same key. Code
			// that reads the raw column directly sees the encrypted form.
			get { return WelleTec.Api.Common.RFApi32.strDecrypt(get_strProp(Column.NewDocRecipients.OwnerPassword), WelleTec.Api.Common.RFApi32.GetEncryptionKey()); }
			set { set_Prop(Column.NewDocRecipients.OwnerPassword, WelleTec.Api.Common.RFApi32.strEncryptFixedLen(value, WelleTec.Api.Common.RFApi32.GetEncryptionKey(), 256)); }
		}

		public string UserPassword
		{
			get { return WelleTec.Api.Common.RFApi32.strDecrypt(get_strProp(Column.NewDocRecipients.UserPassword), WelleTec.Api.Common.RFApi32.GetEncryptionKey()); }
			set { set_Prop(Column.NewDocRecipients.UserPassword, WelleTec.Api.Common.RFApi32.strEncryptFixedLen(value, WelleTec.Api.Common.RFApi32.GetEncryptionKey(), 256)); }
		}

		public bool PermAllowPrinting
		{
			get { return get_boolProp(Column.NewDocRecipients.PermAllowPrinting); }
			set { set_Prop(Column.NewDocRecipients.PermAllowPrinting, value); }
		}

		public bool PermAllowModification
		{
			get { return get_boolProp(Column.NewDocRecipients.PermAllowModification); }
			set { set_Prop(Column.NewDocRecipients.PermAllowModification, value); }
		}

		public bool PermAllowExtraction
		{
			get { return get_boolProp(Column.NewDocRecipients.PermAllowExtraction); }
			set { set_Prop(Column.NewDocRecipients.PermAllowExtraction, value); }
		}

		public bool PermAllowAnnotation
		{
			get { return get_boolProp(Column.NewDocRecipients.PermAllowAnnotation); }
			set { set_Prop(Column.NewDocRecipients.PermAllowAnnotation, value); }
		}

		public bool PermAllowSaveAs
		{
			get { return get_boolProp(Column.NewDocRecipients.PermAllowSaveAs); }
			set { set_Prop(Column.NewDocRecipients.PermAllowSaveAs, value); }
		}

		public string PreferredContentType
		{
			get { return get_strProp(Column.NewDocRecipients.PreferredContentType); }
			set { set_Prop(Column.NewDocRecipients.PreferredContentType, value); }
		}

		public string JobID
		{
			get { return get_strProp(Column.NewDocRecipients.JobID); }
			set { set_Prop(Column.NewDocRecipients.JobID, value); }
		}

		/**
			Type of destination for the recipient.
		 */
		public enum Type
		{
			/// <summary>
			/// Specify this if the "ToDestination" property will contain a fax recipient.
			/// </summary>
			PrimaryFax = 0,

			/// <summary>
			/// Specify this if the "ToDestination" property will contain an email address.
			/// </summary>
			EmailAddress = 1,

			/// <summary>
			/// Specify this if the "ToDestination" property will contain a mobile phone number.
			/// </summary>
			MobilePhone = 2,

			/// <summary>
			/// Specify this if the "ToDestination" property will contain the name of a WelleTec distribution list.
			/// </summary>
			DistributionList = 3,

			/// <summary>
			/// Declared here, but no shown code in this class sets or reads this value.
			/// </summary>
			OneOff = 4
		}

		/// <summary>
		/// Used for specifying a notification method for a recipient when the RDocument is delivered.
		/// </summary>
		public enum NotificationMethod
		{
			/// <summary>
			/// Indicates no notification method is desired.
			/// </summary>
			None = 0,

			/// <summary>
			/// Indicates an SMS text message should be sent to the contact when the document is delivered.
			/// </summary>
			SMS = 1
		}

		/// <summary>
		/// Defaults come from the impersonation user, not from any document. Any exception is
		/// logged and swallowed, so a failure partway through leaves only the earlier fields set
		/// and gives the caller no error.
		/// </summary>
		public override void Initialize ()
		{
			try
			{
				// Runs before any property is set here, since every property writes through the
				// base row.
				base.Initialize ();

				User userSelf = this.Server.ConnectionInfo.ImpersonationUser;
				// Runs before this method sets any To fields, so it uses whatever
				// ToDestinationType the row already holds.
				SelectDefaultReplyDestinationAddress ();

				// AUTODELETE_SUCCESS sets only AutoDeleteSuccess, and AUTODELETE_ALL sets both
				// flags. AUTODELETE_NONE and any other value leave both flags as the row already
				// has them; they are not reset to false.
				switch (userSelf.AutoDelete)
				{
					case AUTODELETE.AUTODELETE_SUCCESS:
						this.AutoDeleteSuccess = true;
						break;
					case AUTODELETE.AUTODELETE_ALL:
						this.AutoDeleteSuccess = true;
						this.AutoDeleteFailure = true;
						break;
					case AUTODELETE.AUTODELETE_NONE:
					default:
						break;
				} //end switch

				// Set who transmissions are sent from
				this.FromName = userSelf.UserName;

				// The user's FromName replaces UserName only when it is non-empty. For example, a
				// user named "jdoe" with an empty FromName sends as "jdoe".
				if (userSelf.FromName != null && userSelf.FromName.Length > 0)
					this.FromName = userSelf.FromName;

				// The phone number is filled only when none is stored yet, so an existing value on
				// the row is kept.
				if ( FromPhoneNum == null || FromPhoneNum.Length == 0 )
					this.FromPhoneNum = userSelf.PersonalVoiceNum;

				this.BillInfo1 = userSelf.DefaultBillingInfo1;
				this.BillInfo2 = userSelf.DefaultBillingInfo2;
				this.Priority = userSelf.DefaultPriority;
				this.CoverSheet = userSelf.Cover;
				// All five document permissions start as allowed. The caller must clear them
				// afterwards to restrict them.
				this.PermAllowPrinting = this.PermAllowModification = this.PermAllowExtraction = this.PermAllowAnnotation = this.PermAllowSaveAs = true;
			} // end try
			catch (Exception x)
			{
				// The log call is the only trace of a failure; the exception is not rethrown.
				Server.trace.Error("Initializing recipient", x);
			}
		}

		/// <summary>
		/// Based on the destination type of the recipient, sets "FromDestination" to the user's
		/// email address or mobile address. For fax and any other type, the user's personal fax
		/// number is used only if no reply destination has been set yet.
		/// </summary>
		public void SelectDefaultReplyDestinationAddress ()
		{
			User userSelf = this.Server.ConnectionInfo.ImpersonationUser;
			Contact.Type type = Contact.ParseType(this.ToDestinationType);
			// The type comes from parsing the ToDestinationType string with Contact.ParseType.
			// Email and SMS overwrite FromDestination every time, while fax and every other type
			// only fill it when it is empty.
			switch (type)
			{
				case Contact.Type.Email:
					this.FromDestination = userSelf.EmailAddress;
					break;
				case Contact.Type.SMS:
					this.FromDestination = userSelf.MobileAddress;
					break;
				case Contact.Type.Fax:
				default:
					// A case-insensitive compare against "" is an emptiness test here, so any
					// non-empty FromDestination, including one copied from a document's FaxDIDNum,
					// is kept.
					if (this.FromDestination == null || string.Compare(this.FromDestination, "", true) == 0)
						this.FromDestination = userSelf.PersonalFaxNum;
					break;
			}
		} // end function

		/// <summary>
		/// Copies fields from the document, then lets SelectDefaultReplyDestinationAddress
		/// recompute FromDestination from the type just set. That step must stay last, because it
		/// reads ToDestinationType and the FromDestination assigned earlier.
		/// </summary>
		public void FromDocument(Document docSrc)
		{
			this.BillInfo1 = docSrc.BillInfo1;
			this.BillInfo2 = docSrc.BillInfo2;
			this.Certified = docSrc.Certified;
			this.CompletionEvent = docSrc.NeedsCompletionEvent;
			// DelaySendUntil is copied only when the document asks for a delayed send. Otherwise
			// the recipient keeps its current value.
			if (docSrc.DelaySend)
				this.DelaySendUntil = docSrc.DelaySendUntilTime;
			this.FromName = docSrc.FromName;
			this.FromPhoneNum = docSrc.FromPhoneNum;
			// This value survives only if the destination type parses as fax or an unknown type
			// and the value is non-empty. For Email or SMS, the final call replaces it with the
			// user's address.
			this.FromDestination = docSrc.FaxDIDNum;
			this.Priority = docSrc.Priority;
			this.RecipientNotifyDestination = docSrc.RecipientNotifyDestination;
			this.RecipientNotifyType = docSrc.RecipientNotifyType.ToString();
			this.SecureCSID = docSrc.SecureCSID;
			this.ToAltDestination = docSrc.ToAltDestination;
			this.ToCity = docSrc.ToCity;
			this.ToCompany = docSrc.ToCompany;
			this.ToContactNum = docSrc.ToContactNum;
			this.ToDestination = docSrc.ToDestination;
			string strDocType = docSrc.DocType.ToString();
			// This replaces the Certified value copied from docSrc.Certified above, so the final
			// flag depends only on DocType. A Certified document is also stored with the Email
			// destination type.
			this.Certified = (strDocType == Document.DocumentType.Certified.ToString());
			if (this.Certified)
				strDocType = Document.DocumentType.Email.ToString();
			this.ToDestinationType = strDocType;
			this.ToName = docSrc.ToName;

			// After document copy, these fields included in the Recipient definition must be updated.
			this.SelectDefaultReplyDestinationAddress();
		}

		/// <summary>
		/// Populate this recipient using another recipient already in the database.
		/// Useful for replicating addresses such as "ReplyTo" values, since we
		/// usually store as "one-off" recipients and they don't really have an
		/// existence.
		/// </summary>
		public void FromRecipient(Recipient srcRecipient)
		{
			// Copies column values, not the row itself, so this recipient keeps its own row and
			// takes over the source's NewDocHandle. Unlike FromDocument, it does not call
			// SelectDefaultReplyDestinationAddress, so FromDestination stays exactly as the source
			// has it.
			this.NewDocHandle = srcRecipient.NewDocHandle;
			this.ToDestinationType = srcRecipient.ToDestinationType;
			this.BillInfo1 = srcRecipient.BillInfo1;
			this.BillInfo2 = srcRecipient.BillInfo2;
			this.DelaySendUntil = srcRecipient.DelaySendUntil;
			this.FromName = srcRecipient.FromName;
			this.FromDestination = srcRecipient.FromDestination;
			this.FromPhoneNum = srcRecipient.FromPhoneNum;
			this.ToDestination = srcRecipient.ToDestination;
			this.ToAltDestination = srcRecipient.ToAltDestination;
			this.ToCity = srcRecipient.ToCity;
			this.ToCompany = srcRecipient.ToCompany;
			this.ToContactNum = srcRecipient.ToContactNum;
			this.ToName = srcRecipient.ToName;
			this.SecureCSID = srcRecipient.SecureCSID;
			this.Priority = srcRecipient.Priority;
			this.JobID = srcRecipient.JobID;
			this.CompletionEvent = srcRecipient.CompletionEvent;
			this.CoverSheet = srcRecipient.CoverSheet;
			this.AutoDeleteSuccess = srcRecipient.AutoDeleteSuccess;
			this.AutoDeleteFailure = srcRecipient.AutoDeleteFailure;
			this.RecipientNotifyType = srcRecipient.RecipientNotifyType;
			this.RecipientNotifyDestination = srcRecipient.RecipientNotifyDestination;
			this.PreferredContentType = srcRecipient.PreferredContentType;
			// The password is decrypted by the source's getter and re-encrypted by this setter, so
			// both rows rely on GetEncryptionKey returning the same key.
			this.OwnerPassword = srcRecipient.OwnerPassword;
			this.UserPassword = srcRecipient.UserPassword;
			this.PermAllowPrinting = srcRecipient.PermAllowPrinting;
			this.PermAllowModification = srcRecipient.PermAllowModification;
			this.PermAllowExtraction = srcRecipient.PermAllowExtraction;
			this.PermAllowAnnotation = srcRecipient.PermAllowAnnotation;
			this.PermAllowSaveAs = srcRecipient.PermAllowSaveAs;
			this.CC = srcRecipient.CC;
			this.Certified = srcRecipient.Certified;
		}
	}
}
