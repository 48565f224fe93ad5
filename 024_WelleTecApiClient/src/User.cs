/*
 * Wraps one user's database row and exposes its columns as typed properties that read and write
 * through the ApiBaseRow get_ and set_ helpers. Most boolean settings are single bits inside the
 * UserFlags, UserFlags2, AutoPrintFlags, RPOFlags or SendNotify words, and several of them are
 * stored inverted so that a set bit means false. The Group is loaded on first use and cached until
 * GroupID changes, while Delegators and CoverModelLongName query the server on every read. Static
 * helpers check a user ID and rewrite it into an accepted form. Saving goes through UpdateParent,
 * which first re-encrypts the four phonebook passwords that DecryptOtherPhonebookPasswords may
 * have left as plain text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Security;
using System.Text;
using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;
using WelleTec.Tools;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// This class handles general information about the user
	/// </summary>
	[DebuggerDisplay("User ID:{UserID} handle:{handle}")]
	public class User : ApiBaseRow
	{
		#region Enums
		/// <summary>
		/// Stored in the AutoForwardType column, and the AutoForwardType property reads it with
		/// Phone as the default.
		/// </summary>
		public enum AutoForwardTypes
		{
			Phone = 0,
			User = 1
		};

		public enum EmailRouteFormType
		{
			Default = 0,
			None = 1,
			Advanced = 2
		};

		public enum NotifyMode
		{
			Never = 0,
			Once = 1,
			Periodically = 2,
		};

		/// <summary>
		/// These are ordinal codes that CheckOption turns into a flag property by a switch. They
		/// are not the bit masks stored in UserFlags or UserFlags2.
		/// </summary>
		public enum Options : ulong
		{
			ISADMIN = 0,
			ALLOWLIBMODIFY = 1,
			ALLOWFORMMODIFY = 2,
			ALLOWHIGHPRIORITY = 3,
			MARKED = 4,
			PROTECTMAILBOX = 5,
			VERIFYBILLING = 6,
			DEFAULTFINE = 7,
			ALLOWVIEWALLPAGES = 8,
			AUTOPRINT = 9,
			COVERPAGE = 10,
			AUTOFORWARD = 11,
			AUTOUPDATE = 12,
			ALTNOTIFY = 13,
			FINECOVER = 14,
			MUSTHAVEPASS = 15,
			ARCHIVEON = 16,
			ALLOWCHANGECOVERS = 17,
			AUTOOCR = 18,
			ALLOWOCR = 19,
			ALLOWDELETE = 20,
			SMARTRESUME = 21,
			ALLOWBILLSEARCH = 22,
			SYNCCREATED = 23,
			USETRASH = 24,
			EMPTYTRASH = 25,
			WEBSENDTIFF = 26,
			WEBSENDRFX = 27,
			RESERVED1 = 28,
			SFDENABLED = 29,  // Smart Fax Distribution Enabled Flag
			NEEDSAPPROVAL = 30, // Needs approval to send.
			EXCLUDEFROMGROUPAGE = 31, // Lets users docs not count
			ALLOWRUNREPORTS = 32, // Lets users run reports
			ALLOWANNOTATION = 33, // Allow/dissallow annotation
			ALLOWBILLEDIT = 34,
			USEDEFAULTBILLINGCODES = 35,
			REQNTAUTHEN = 36,
			STAMPRECVPAGES = 37,
			EDCRECEIVES = 38,
			EDCSENDS = 39,
			ALLOWSENDSMS = 40,
			BYPASSPRIVACY = 41
		};
		#endregion

		/// <summary>
		/// IsValidUserID accepts IDs of 1 to 21 characters, and ConformUserID stops adding
		/// characters once it has 21.
		/// </summary>
		private const int MaxUserIDLength = 21;
		private const int MinUserIDLength = 1;
		/// <summary>
		/// These characters are rejected by IsValidUserID at any position after the first, and
		/// ConformUserID replaces each of them with '_'. The set includes the space character.
		/// </summary>
		private const string InvalidUserIDChars = "\"',; `<>[]{}";
		/// <summary>
		/// Only ConformUserID uses this set, to decide where a conformed ID may start.
		/// IsValidUserID still requires an uppercase letter or a digit as the first character.
		/// </summary>
		private const string ValidUserIDStartChars = "!@#$%^&*()+=-_|~";

		/// <summary>
		/// Caches the Group loaded for GroupID. It stays null while GroupID is 0 or while loading
		/// returns nothing, and the GroupID setter resets it.
		/// </summary>
		private Group m_group = null;

		internal User(Server ServerConnection, object Parent) : base(ServerConnection, Parent)
		{ }

		/// <summary>
		/// Wraps a DataRow that the caller already holds; the other constructor takes no row.
		/// </summary>
		public User(Server ServerConnection, object Parent, DataRow UserRow) : base(ServerConnection, Parent, UserRow)
		{ }

		public string UserID
		{
			get { return get_strProp(SqlColumn.UserID); }

			set { set_Prop(SqlColumn.UserID, value); }
		}

		/// <summary>
		/// Decodes HTML entities from the stored UserID for display or comparison and leaves the
		/// row value as it is. DecodeUser, by contrast, writes the decoded value back.
		/// </summary>
		public string InternalUserID
		{
			get { return System.Web.HttpUtility.HtmlDecode(get_strProp(SqlColumn.UserID)); }
		}

		public string UserName
		{
			get { return get_strProp(SqlColumn.UserName); }

			set { set_Prop(SqlColumn.UserName, value); }
		}

		public string Password
		{
			get { return get_strProp(SqlColumn.Password); }

			set { set_Prop(SqlColumn.Password, value); }
		}

		public string PersonalFaxNum
		{
			get { return get_strProp(SqlColumn.STDIDNum); }

			set { set_Prop(SqlColumn.STDIDNum, value); }
		}

		public string GeneralFaxNum
		{
			get { return get_strProp(SqlColumn.GeneralFaxNum); }

			set { set_Prop(SqlColumn.GeneralFaxNum, value); }
		}

		public string GeneralVoiceNum
		{
			get { return get_strProp(SqlColumn.STOperNum); }

			set { set_Prop(SqlColumn.STOperNum, value); }
		}

		public string FromName
		{
			get { return get_strProp(SqlColumn.FromName); }

			set { set_Prop(SqlColumn.FromName, value); }
		}

		public string PersonalVoiceNum
		{
			get { return get_strProp(SqlColumn.STFromPhone); }

			set { set_Prop(SqlColumn.STFromPhone, value); }
		}

		public string ToCompany
		{
			get { return get_strProp(SqlColumn.STToCompany); }

			set { set_Prop(SqlColumn.STToCompany, value); }
		}

		public string ToCityState
		{
			get { return get_strProp(SqlColumn.STToCityState); }

			set { set_Prop(SqlColumn.STToCityState, value); }
		}

		/// <summary>
		/// Runs a query on every read and builds a fresh array each time. It returns null, not an
		/// empty array, when this user is nobody's delegatee.
		/// </summary>
		public string[] Delegators
		{
			get
			{
				// Finds the users whose handles appear as Delegator in delegates rows where this
				// user's handle is the Delegatee. Single quotes in the handle text are doubled
				// before it is placed inside the quoted SQL literal.
				string sqlStatement = string.Format("select UserID from users, delegates where delegates.Delegatee = '{0}' and users.handle = delegates.Delegator", Convert.ToString(handle).Replace("'", "''"));

				DataTable delegators = m_server.RemoteServer.SqlFill(
					m_server.ConnectionInfo.CallerInfo,
					sqlStatement, "users");

				// retVal stays null when the query returns no rows, so callers must test for null
				// before using Length.
				string[] retVal = null;
				if (delegators.Rows.Count > 0)
				{
					retVal = new string[delegators.Rows.Count];

					for (int i = 0; i < delegators.Rows.Count; i++)
					{
						// Only the first column of each row is read, and that column is UserID.
						retVal[i] = Convert.ToString(delegators.Rows[i].ItemArray[0]);
					}
				}

				return retVal;
			}
		}

		/// <summary>
		/// Resolves the user's cover sheet to its long display name. An empty FCSModelName falls
		/// back to the group's GroupFCS. The list of cover sheets is then searched for an entry
		/// whose RemoteShortNameExtension matches, and that entry's NameExtension is returned. When
		/// nothing matches, the short name is returned unchanged. The setter writes the same column
		/// as CoverModelName.
		/// </summary>
		public string CoverModelLongName
		{
			get
			{
				string cover = get_strProp(SqlColumn.FCSModelName);
				// A user without a group (GroupID 0) keeps the empty name.
				if (((cover == null) || (cover.Length == 0)) && (Group != null))
					cover = Group.GroupFCS;

				// A new CoverSheets collection is built on every read, so each lookup walks the
				// current server list.
				foreach (File cs in new CoverSheets(m_server, m_parent))
				{
					if (cs.RemoteShortNameExtension == cover)
						return cs.NameExtension;
				}
				return cover;
			}

			set { set_Prop(SqlColumn.FCSModelName, value); }
		}

		/// <summary>
		/// Returns the same short name that CoverModelLongName starts from, without looking it up
		/// in the cover sheet list.
		/// </summary>
		public string CoverModelName
		{
			get
			{
				string cover = get_strProp(SqlColumn.FCSModelName);
				if (((cover == null) || (cover.Length == 0)) && (Group != null))
					cover = Group.GroupFCS;

				return cover;
			}

			set { set_Prop(SqlColumn.FCSModelName, value); }
		}

		public string DefaultBillingInfo1
		{
			get { return get_strProp(SqlColumn.DefaultBI1); }

			set { set_Prop(SqlColumn.DefaultBI1, value); }
		}

		public string DefaultBillingInfo2
		{
			get { return get_strProp(SqlColumn.DefaultBI2); }

			set { set_Prop(SqlColumn.DefaultBI2, value); }
		}

		#region Users2 Table

		public string SyncGuid
		{
			get { return get_strProp(Column.Users.SyncGuid); }
			set { set_Prop(Column.Users.SyncGuid, value); }
		}

		public string SyncSource
		{
			get { return get_strProp(Column.Users.SyncSource); }
			set { set_Prop(Column.Users.SyncSource, value); }
		}

		/// <summary>
		/// SyncUSN, SyncGuid and SyncSource sit next to CreatedViaSychronization, which is flag
		/// 0x40000000 in UserFlags.
		/// </summary>
		public ulong SyncUSN
		{
			get { return get_ulongProp(Column.Users.SyncUSN); }
			set { set_Prop(Column.Users.SyncUSN, value); }
		}

		public string AssociatedNTAccountSID
		{
			get { return get_strProp(Column.Users.SID); }
			set { set_Prop(Column.Users.SID, value); }
		}

		/// <summary>
		/// Any nonzero short value reads as true. The setter writes exactly 1 or 0.
		/// </summary>
		public bool DeleteAfterSuccessfulRoute
		{
			get { return get_shortProp(Column.Users.RouteDeleteAfter) != 0; }
			set { set_Prop(Column.Users.RouteDeleteAfter, (value ? 1 : 0)); }
		}

		public string DistinguishedName
		{
			get { return get_strProp(Column.Users.NWDSName); }

			set { set_Prop(Column.Users.NWDSName, value); }
		}

		public EmailRouteFormType EmailRouteForm
		{
			// The third argument is the value returned when the column holds no usable value. This
			// is Default here, rfNotifyOFF for NotifyType and rfRouteOldFormat for the image
			// format.
			get { return (EmailRouteFormType)get_enumProp(Column.Users.EmailRouteForm, typeof(EmailRouteFormType), EmailRouteFormType.Default); }

			set { set_Prop(Column.Users.EmailRouteForm, value); }
		}

		public NOTIFYTYPE NotifyType
		{
			get { return (NOTIFYTYPE)(ushort)get_enumProp(Column.Users.NotifyType, typeof(NOTIFYTYPE), NOTIFYTYPE.rfNotifyOFF); }

			set { set_Prop(Column.Users.NotifyType, value); }
		}

		public int UpdateInterval
		{
			get { return get_intProp(Column.Users.UpdateInterval); }

			set { set_Prop(Column.Users.UpdateInterval, value); }
		}

		public ulong VoiceMailSubscriberID
		{
			get { return get_ulongProp(Column.Users.SubscriberID); }

			set { set_Prop(Column.Users.SubscriberID, value); }
		}

		/// <summary>
		/// Uses the same SubscriberID column as VoiceMailSubscriberID, read as a signed 64-bit
		/// value instead of unsigned. Writing through either property changes both.
		/// </summary>
		public Int64 BigVoiceMailSubscriberID
		{
			get { return get_I64Prop(Column.Users.SubscriberID); }

			set { set_Prop(Column.Users.SubscriberID, value); }
		}

		public ROUTEFMT PreferredImageViewingFormat
		{
			get { return (ROUTEFMT)(short)get_enumProp(Column.Users.WebImageFormat, typeof(ROUTEFMT), ROUTEFMT.rfRouteOldFormat); }

			set { set_Prop(Column.Users.WebImageFormat, value); }
		}

		public string OtherPhonebookUserID1
		{
			get { return get_strProp(Column.Users.OtherPBID_0); }

			set { set_Prop(Column.Users.OtherPBID_0, value); }
		}

		public string OtherPhonebookUserID2
		{
			get { return get_strProp(Column.Users.OtherPBID_1); }

			set { set_Prop(Column.Users.OtherPBID_1, value); }
		}

		public string OtherPhonebookUserID3
		{
			get { return get_strProp(Column.Users.OtherPBID_2); }

			set { set_Prop(Column.Users.OtherPBID_2, value); }
		}

		public string OtherPhonebookUserID4
		{
			get { return get_strProp(Column.Users.OtherPBID_3); }

			set { set_Prop(Column.Users.OtherPBID_3, value); }
		}

		public string OtherPhonebookPassword1
		{
			get { return get_strProp(Column.Users.OtherPBPass_0); }

			set { set_Prop(Column.Users.OtherPBPass_0, value); }
		}

		public string OtherPhonebookPassword2
		{
			get { return get_strProp(Column.Users.OtherPBPass_1); }

			set { set_Prop(Column.Users.OtherPBPass_1, value); }
		}

		public string OtherPhonebookPassword3
		{
			get { return get_strProp(Column.Users.OtherPBPass_2); }

			set { set_Prop(Column.Users.OtherPBPass_2, value); }
		}

		public string OtherPhonebookPassword4
		{
			get { return get_strProp(Column.Users.OtherPBPass_3); }

			set { set_Prop(Column.Users.OtherPBPass_3, value); }
		}


		/// <summary>
		/// Changing the type empties AutoForwardInfo. Set the type before the info, because setting
		/// them in the other order loses the info that was just written.
		/// </summary>
		public AutoForwardTypes AutoForwardType
		{
			get { return (AutoForwardTypes)get_enumProp(Column.Users.AutoForwardType, typeof(AutoForwardTypes), AutoForwardTypes.Phone); }

			set
			{
				// if we dont check, the forward info gets cleared and changing the default type to the current type clears
				// the forward info field.
				if (AutoForwardType != value)
				{
					// The info is cleared only when the type really changes, so assigning the
					// current type keeps the stored forward target.
					set_Prop(Column.Users.AutoForwardType, value);
					set_Prop(Column.Users.AutoForwardInfo, string.Empty);
				}
			}
		}

		public string AutoForwardInfo
		{
			get { return get_strProp(Column.Users.AutoForwardInfo); }

			set { set_Prop(Column.Users.AutoForwardInfo, value); }
		}

		/// <summary>
		/// Inverted flag: bit 0x2000000 of UserFlags set means lookup is not allowed.
		/// AllowBillingCodeEdit and AllowAnnotation work the same way with bits 0x400 and 0x200 of
		/// UserFlags2.
		/// </summary>
		public bool AllowBillingCodeLookup
		{
			get { return !get_Flag(Column.Users.UserFlags, 0x2000000L); }

			set { set_Flag(Column.Users.UserFlags, 0x2000000L, !value); }
		}

		public bool AllowBillingCodeEdit
		{
			get { return !get_Flag(Column.Users.UserFlags2, 0x400L); }

			set { set_Flag(Column.Users.UserFlags2, 0x400L, !value); }
		}

		public bool AllowAnnotation
		{
			get { return !get_Flag(Column.Users.UserFlags2, 0x200L); }

			set { set_Flag(Column.Users.UserFlags2, 0x200L, !value); }
		}

		public bool AllowSMS
		{
			get { return get_Flag(Column.Users.UserFlags2, 0x10000L); }

			set { set_Flag(Column.Users.UserFlags2, 0x10000L, value); }
		}

		public bool AllowModifyLibrary
		{
			get { return get_Flag(Column.Users.UserFlags, 0x2L); }

			set { set_Flag(Column.Users.UserFlags, 0x2L, value); }
		}

		public bool AllowModifyForm
		{
			get { return get_Flag(Column.Users.UserFlags, 0x4L); }

			set { set_Flag(Column.Users.UserFlags, 0x4L, value); }
		}

		public bool AllowHighPriority
		{
			get { return get_Flag(Column.Users.UserFlags, 0x10L); }

			set { set_Flag(Column.Users.UserFlags, 0x10L, value); }
		}

		/// <summary>
		/// Inverted like AllowDelete (0x800000), MailBoxProtected (0x40) and BillingCodeVerified
		/// (0x80). A cleared bit reads as true, so a row whose UserFlags is 0 reports all four as
		/// true.
		/// </summary>
		public bool AllowViewAllPages
		{
			get { return !get_Flag(Column.Users.UserFlags, 0x200L); }

			set { set_Flag(Column.Users.UserFlags, 0x200L, !value); }
		}

		public bool AllowChangeCover
		{
			get { return get_Flag(Column.Users.UserFlags, 0x100000L); }

			set { set_Flag(Column.Users.UserFlags, 0x100000L, value); }
		}

		public bool AllowOCR
		{
			get { return get_Flag(Column.Users.UserFlags, 0x400000L); }

			set { set_Flag(Column.Users.UserFlags, 0x400000L, value); }
		}

		public bool AllowDelete
		{
			get { return !get_Flag(Column.Users.UserFlags, 0x800000L); }

			set { set_Flag(Column.Users.UserFlags, 0x800000L, !value); }
		}

		/// <summary>
		/// AllowNotificationChanges, AllowModifyDelegates and AllowModifyPhonebook that follow are
		/// inverted bits 0x40000, 0x80000 and 0x100000 of UserFlags2. A new row with all bits clear
		/// therefore allows all three.
		/// </summary>
		public bool AllowRunReports
		{
			get { return get_Flag(SqlColumn.UserFlags2, 0x100L); }

			set { set_Flag(SqlColumn.UserFlags2, 0x100L, value); }
		}

		public bool AllowNotificationChanges
		{
			get { return !get_Flag(SqlColumn.UserFlags2, 0x40000L); }

			set { set_Flag(SqlColumn.UserFlags2, 0x40000L, !value); }
		}

		public bool AllowModifyDelegates
		{
			get { return !get_Flag(SqlColumn.UserFlags2, 0x80000L); }

			set { set_Flag(SqlColumn.UserFlags2, 0x80000L, !value); }
		}

		public bool AllowModifyPhonebook
		{
			get { return !get_Flag(SqlColumn.UserFlags2, 0x100000L); }

			set { set_Flag(SqlColumn.UserFlags2, 0x100000L, !value); }
		}

		public bool Marked
		{
			get { return get_Flag(Column.Users.UserFlags, 0x20L); }

			set { set_Flag(Column.Users.UserFlags, 0x20L, value); }
		}

		public bool MailBoxProtected
		{
			get { return !get_Flag(Column.Users.UserFlags, 0x40L); }

			set { set_Flag(Column.Users.UserFlags, 0x40L, !value); }
		}

		public bool BillingCodeVerified
		{
			get { return !get_Flag(Column.Users.UserFlags, 0x80L); }

			set { set_Flag(Column.Users.UserFlags, 0x80L, !value); }
		}

		/// <summary>
		/// Read only. Unlike the other flag properties, this reads UserFlags2 through get_intProp and
		/// tests bit 0x20000 directly.
		/// </summary>
		public bool AllowPrivacyBypass
		{
			get
			{
				long privacyOpts = get_intProp(Column.Users.UserFlags2);
				if ((privacyOpts & 0x20000L) != 0)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// The flags from here to AutoOCR map one bit each of UserFlags or UserFlags2 with no
		/// inversion. For example, UseTrash is 0x1 and EmptyTrashOnExit is 0x2 of UserFlags2.
		/// </summary>
		public bool AutoForward
		{
			get { return get_Flag(SqlColumn.UserFlags, 0x1000L); }

			set { set_Flag(SqlColumn.UserFlags, 0x1000L, value); }
		}

		public bool AutoUpdate
		{
			get { return get_Flag(SqlColumn.UserFlags, 0x2000L); }

			set { set_Flag(SqlColumn.UserFlags, 0x2000L, value); }
		}

		public bool Cover
		{
			get { return get_Flag(SqlColumn.UserFlags, 0x800L); }

			set { set_Flag(SqlColumn.UserFlags, 0x800L, value); }
		}

		public bool FineBody
		{
			get { return get_Flag(SqlColumn.UserFlags, 0x100L); }

			set { set_Flag(SqlColumn.UserFlags, 0x100L, value); }
		}

		public bool FineCover
		{
			get { return get_Flag(SqlColumn.UserFlags, 0x8000L); }
			set { set_Flag(SqlColumn.UserFlags, 0x8000L, value); }
		}

		public bool RequiresPassword
		{
			get { return get_Flag(SqlColumn.UserFlags, 0x40000L); }
			set { set_Flag(SqlColumn.UserFlags, 0x40000L, value); }
		}

		public bool ArchiveSent
		{
			get { return get_Flag(SqlColumn.UserFlags, 0x80000L); }
			set { set_Flag(SqlColumn.UserFlags, 0x80000L, value); }
		}

		public bool CreatedViaSychronization
		{
			get { return get_Flag(SqlColumn.UserFlags, 0x40000000L); }
			set { set_Flag(SqlColumn.UserFlags, 0x40000000L, value); }
		}

		public bool SmartResume
		{
			get { return get_Flag(SqlColumn.UserFlags, 0x1000000L); }
			set { set_Flag(SqlColumn.UserFlags, 0x1000000L, value); }
		}

		public bool UseTrash
		{
			get { return get_Flag(SqlColumn.UserFlags2, 0x1L); }
			set { set_Flag(SqlColumn.UserFlags2, 0x1L, value); }
		}

		public bool EmptyTrashOnExit
		{
			get { return get_Flag(SqlColumn.UserFlags2, 0x2L); }
			set { set_Flag(SqlColumn.UserFlags2, 0x2L, value); }
		}

		public bool WebSendTIFF
		{
			get { return get_Flag(SqlColumn.UserFlags2, 0x4L); }
			set { set_Flag(SqlColumn.UserFlags2, 0x4L, value); }
		}

		public bool WebSendRFX
		{
			get { return get_Flag(SqlColumn.UserFlags2, 0x8L); }
			set { set_Flag(SqlColumn.UserFlags2, 0x8L, value); }
		}

		public bool SmartFaxDistribution
		{
			get { return get_Flag(SqlColumn.UserFlags2, 0x20L); }
			set { set_Flag(SqlColumn.UserFlags2, 0x20L, value); }
		}

		public bool NeedsSendApproval
		{
			get { return get_Flag(SqlColumn.UserFlags2, 0x40L); }
			set { set_Flag(SqlColumn.UserFlags2, 0x40L, value); }
		}

		public bool ExcludeDocsFromAging
		{
			get { return get_Flag(SqlColumn.UserFlags2, 0x80L); }
			set { set_Flag(SqlColumn.UserFlags2, 0x80L, value); }
		}

		public bool UseDefaultBillingInfo
		{
			get { return get_Flag(SqlColumn.UserFlags2, 0x800L); }
			set { set_Flag(SqlColumn.UserFlags2, 0x800L, value); }
		}

		public bool StampReceivedPages
		{
			get
			{
				return get_Flag(SqlColumn.UserFlags2, 0x2000L);
			}

			set { set_Flag(SqlColumn.UserFlags2, 0x2000L, value); }
		}

		public bool EDCReceives
		{
			get { return get_Flag(SqlColumn.UserFlags2, 0x4000L); }

			set { set_Flag(SqlColumn.UserFlags2, 0x4000L, value); }
		}

		public bool EDCSends
		{
			get { return get_Flag(SqlColumn.UserFlags2, 0x8000L); }

			set { set_Flag(SqlColumn.UserFlags2, 0x8000L, value); }
		}

		public bool IsAdministrator
		{
			get { return get_Flag(SqlColumn.UserFlags, 0x1L); }

			set { set_Flag(SqlColumn.UserFlags, 0x1L, value); }
		}

		public bool AutoPrint
		{
			get { return get_Flag(SqlColumn.UserFlags, 0x400L); }

			set { set_Flag(SqlColumn.UserFlags, 0x400L, value); }
		}

		public string AutoPrintSentPrinter
		{
			get { return get_strProp(Column.Users.AutoSentPrinter); }

			set { set_Prop(Column.Users.AutoSentPrinter, value); }
		}

		/// <summary>
		/// The send notify flags field belongs to this bitflag field:
		///  MSG_Users.FP_PERSONAL_COVER_SENT			
		///  MSG_Users.FP_GENERAL_COVER_SENT			
		///  MSG_Users.FP_PERSONAL_DOCUMENT_SENT		
		///  MSG_Users.FP_GENERAL_DOCUMENT_SENT		
		/// Any of the above flags show that cover or document should print when sent before or after device completion
		/// </summary>
		public bool AutoPrintSent
		{
			get { return get_Flag(Column.Users.AutoPrintFlags, 0x1L); }
			set { set_Flag(Column.Users.AutoPrintFlags, 0x1L, value); }
		}

		/// <summary>
		/// In AutoPrintFlags, 0x1 marks sent printing as on, 0x2, 0x4 and 0x8 select cover, body
		/// and history for sent faxes, 0x10, 0x20 and 0x40 do the same for received faxes, and 0x80
		/// and 0x100 select failed and successful sends.
		/// </summary>
		public bool AutoPrintSentFailed
		{
			get { return get_Flag(Column.Users.AutoPrintFlags, 0x80L); }
			set { set_Flag(Column.Users.AutoPrintFlags, 0x80L, value); }
		}

		public bool AutoPrintSentSuccess
		{
			get { return get_Flag(Column.Users.AutoPrintFlags, 0x100L); }
			set { set_Flag(Column.Users.AutoPrintFlags, 0x100L, value); }
		}

		public bool AutoPrintSentHistory
		{
			get { return get_Flag(Column.Users.AutoPrintFlags, 0x8L); }
			set { set_Flag(Column.Users.AutoPrintFlags, 0x8L, value); }
		}

		public bool AutoPrintSentCover
		{
			get { return get_Flag(Column.Users.AutoPrintFlags, 0x2L); }
			set { set_Flag(Column.Users.AutoPrintFlags, 0x2L, value); }
		}

		public bool AutoPrintSentBody
		{
			get { return get_Flag(Column.Users.AutoPrintFlags, 0x4L); }
			set { set_Flag(Column.Users.AutoPrintFlags, 0x4L, value); }
		}

		public bool AutoPrintReceivedCover
		{
			get { return get_Flag(Column.Users.AutoPrintFlags, 0x10L); }
			set { set_Flag(Column.Users.AutoPrintFlags, 0x10L, value); }
		}

		public bool AutoPrintReceivedHistory
		{
			get { return get_Flag(Column.Users.AutoPrintFlags, 0x40L); }
			set { set_Flag(Column.Users.AutoPrintFlags, 0x40L, value); }
		}

		public bool AutoPrintReceivedBody
		{
			get { return get_Flag(Column.Users.AutoPrintFlags, 0x20L); }
			set { set_Flag(Column.Users.AutoPrintFlags, 0x20L, value); }
		}

		public string DefaultPrinter
		{
			get { return get_strProp(Column.Users.DefaultPrinter); }
			set { set_Prop(Column.Users.DefaultPrinter, value); }
		}

		public string AutoPrintReceivePrinter
		{
			get { return get_strProp(Column.Users.AutoPrintNetPrintID); }
			set { set_Prop(Column.Users.AutoPrintNetPrintID, value); }
		}

		/// <summary>
		/// The stored int is cast to byte before the enum, so only the low eight bits count. For
		/// example, a stored 0x101 reads as the value 1. The other DefaultPrint enum properties
		/// below read the same way.
		/// </summary>
		public PRINTSOURCE DefaultPrintSource
		{
			get { return (PRINTSOURCE)(byte)get_intProp(Column.Users.RPOSource); }
			set { set_Prop(Column.Users.RPOSource, value); }
		}

		public PRINTRES DefaultPrintQuality
		{
			get { return (PRINTRES)(byte)get_intProp(Column.Users.RPORes); }
			set { set_Prop(Column.Users.RPORes, value); }
		}

		public PRINTSIZE DefaultPrintSize
		{
			get { return (PRINTSIZE)(byte)get_intProp(Column.Users.RPOSize); }
			set { set_Prop(Column.Users.RPOSize, value); }
		}

		public PRIORITY DefaultPrintPriority
		{
			get { return (PRIORITY)(byte)get_intProp(Column.Users.RPOPriority); }
			set { set_Prop(Column.Users.RPOPriority, value); }
		}

		public PRINTOUTPUT DefaultPrintOutputBin
		{
			get { return (PRINTOUTPUT)(byte)get_intProp(Column.Users.RPOOutputBin); }
			set { set_Prop(Column.Users.RPOOutputBin, value); }
		}

		public PRINTDUPLEX DefaultPrintDuplex
		{
			get { return (PRINTDUPLEX)(byte)get_intProp(Column.Users.RPODuplex); }
			set { set_Prop(Column.Users.RPODuplex, value); }
		}

		public int DefaultPrintSecurityCode
		{
			get { return get_intProp(Column.Users.RPOSecurityCode); }
			set { set_Prop(Column.Users.RPOSecurityCode, value); }
		}

		public int DefaultPrintCopies
		{
			get { return get_intProp(Column.Users.RPOCopies); }
			set { set_Prop(Column.Users.RPOCopies, value); }
		}

		/// <summary>
		/// The staple, collate and auto scale print settings are stored as bits of the
		/// RPOFlags column, not in a column of their own.
		/// </summary>
		public bool DefaultPrintStaple
		{
			get { return get_Flag(Column.Users.RPOFlags, 0x2L); }
			set { set_Flag(Column.Users.RPOFlags, 0x2L, value); }
		}

		public bool DefaultPrintCollate
		{
			get { return get_Flag(Column.Users.RPOFlags, 0x4L); }
			set { set_Flag(Column.Users.RPOFlags, 0x4L, value); }
		}

		/// <summary>
		/// Inverted: bit 0x80 of RPOFlags set means auto scale is off, so a zero RPOFlags reads as
		/// true.
		/// </summary>
		public bool DefaultPrintAutoScale
		{
			get { return !get_Flag(Column.Users.RPOFlags, 0x80L); }
			set { set_Flag(Column.Users.RPOFlags, 0x80L, !value); }
		}

		public bool AutoOCR
		{
			get { return get_Flag(SqlColumn.UserFlags, 0x200000L); }
			set { set_Flag(SqlColumn.UserFlags, 0x200000L, value); }
		}

		/// <summary>
		/// Like DeleteAfterSuccessfulRoute, any nonzero STCallBack reads as true and the setter
		/// writes 1 or 0.
		/// </summary>
		public bool CallbackRequested
		{
			get
			{
				if (get_shortProp(SqlColumn.STCallBack) == 0)
					return false;
				else
					return true;
			}

			set { set_Prop(SqlColumn.STCallBack, (value ? 1 : 0)); }
		}

		public bool RequiresNTAuth
		{
			get { return get_Flag(SqlColumn.UserFlags2, 0x1000L); }

			set { set_Flag(SqlColumn.UserFlags2, 0x1000L, value); }
		}

		#endregion

		#region Users Table



		/// <summary>
		/// This property and those through NotifySendFlags index m_row by column name directly
		/// instead of using the base helpers. They return a fixed default when the cell is DBNull:
		/// rfLowestPriority here and 0 for the others.
		/// </summary>
		public PRIORITY DefaultPriority
		{
			get
			{
				// The column name comes from the enum member's ToString, so the SqlColumn name
				// must match the DataTable column name exactly.
				if (m_row[SqlColumn.DefaultPriority.ToString()] != System.DBNull.Value)
					return (PRIORITY)Convert.ToByte(m_row[SqlColumn.DefaultPriority.ToString()]);
				else
					return PRIORITY.rfLowestPriority;
			}

			set { m_row[SqlColumn.DefaultPriority.ToString()] = Convert.ToInt16(value); }
		}

		/// <summary>
		/// Reads and writes the PrivacyDefaultView column of the row, converting through byte on
		/// read and Int16 on write.
		/// </summary>
		public PRIORITY HighestPriority
		{
			get
			{
				if (m_row["PrivacyDefaultView"] != System.DBNull.Value)
					return (PRIORITY)Convert.ToByte(m_row["PrivacyDefaultView"]);
				else
					return PRIORITY.rfLowestPriority;
			}

			set { m_row["PrivacyDefaultView"] = Convert.ToInt16(value); }
		}

		/// <summary>
		/// AutoDelete is read as UInt32 but written as Int32, so a value above Int32.MaxValue makes
		/// the setter's conversion throw OverflowException.
		/// </summary>
		public AUTODELETE AutoDelete
		{
			get
			{
				if (m_row[SqlColumn.AutoDelete.ToString()] != System.DBNull.Value)
					return (AUTODELETE)Convert.ToUInt32(m_row[SqlColumn.AutoDelete.ToString()]);
				else
					return 0;
			}

			set { m_row[SqlColumn.AutoDelete.ToString()] = Convert.ToInt32(value); }
		}

		public OCRLAYOUT AutoOCRLayout
		{
			get
			{
				if (m_row["OCRLayout"] != System.DBNull.Value)
					return (OCRLAYOUT)Convert.ToInt16(m_row["OCRLayout"]);
				else
					return 0;
			}

			set { m_row["OCRLayout"] = Convert.ToInt16(value); }
		}

		public OCRFORMAT AutoOCRFormat
		{
			get
			{
				if (m_row["NewOcrWordFlags"] != System.DBNull.Value)
					return (OCRFORMAT)Convert.ToInt16(m_row["NewOcrWordFlags"]);
				else
					return 0;
			}

			set { m_row["NewOcrWordFlags"] = Convert.ToInt16(value); }
		}

		public OCRFLAGS AutoOCRFlags
		{
			get
			{
				if (m_row["OCRFlags"] != System.DBNull.Value)
					return (OCRFLAGS)Convert.ToUInt16(m_row["OCRFlags"]);
				else
					return 0;
			}

			set { m_row["OCRFlags"] = Convert.ToUInt16(value); }
		}

		public string AutoOCRExt
		{
			get { return get_strProp(SqlColumn.AutoOCRExt); }

			set { set_Prop(SqlColumn.AutoOCRExt, value); }
		}

		/// <summary>
		/// Reads the cell as UInt16 and writes it back as Int32.
		/// </summary>
		public NOTIFY_SND NotifySendFlags
		{
			get
			{
				if (m_row["NotifySend"] != System.DBNull.Value)
					return (NOTIFY_SND)Convert.ToUInt16(m_row["NotifySend"]);
				else
					return 0;
			}

			set
			{
				m_row["NotifySend"] = Convert.ToInt32(value);
			}
		}

		/// <summary>
		/// Stored as two bits of SendNotify: 0x01 means Once and 0x02 means Periodically. When
		/// both are set the getter reports Once. The setter always leaves at most one of them set
		/// and keeps every other bit as it was.
		/// </summary>
		public NotifyMode NotifySendNeedsInfo
		{
			get
			{
				long flags = get_Flags(Column.Users.SendNotify);

				if ((flags & 0x01) != 0)
					return NotifyMode.Once;
				else if ((flags & 0x02) == 0x02)
					return NotifyMode.Periodically;
				else
					return NotifyMode.Never;
			}

			set
			{
				long flags = get_Flags(Column.Users.SendNotify);

				if (value == NotifyMode.Once)
				{
					flags |= 0x01;
					flags &= ~(0x02);
				}
				else if (value == NotifyMode.Periodically)
				{
					flags |= 0x02;
					flags &= ~(0x01);
				}
				else if (value == NotifyMode.Never)
				{
					// Clearing with ~0x03 drops both mode bits at once and keeps the rest. For
					// example, flags 0x27 becomes 0x24.
					flags &= ~(0x03);
				}

				// The whole SendNotify word is written back, so the bits for NotifySending and the
				// error flags go back unchanged.
				set_Prop(Column.Users.SendNotify, flags);
			}
		}

		/// <summary>
		/// Uses bits 0x04 (Once) and 0x08 (Periodically) of SendNotify in the same way
		/// NotifySendNeedsInfo uses 0x01 and 0x02. When both bits are set, the getter reports Once.
		/// </summary>
		public NotifyMode NotifySending
		{
			get
			{
				long flags = get_Flags(Column.Users.SendNotify);

				if ((flags & 0x04) != 0)
					return NotifyMode.Once;
				else if ((flags & 0x08) == 0x08)
					return NotifyMode.Periodically;
				else
					return NotifyMode.Never;
			}

			set
			{
				long flags = get_Flags(Column.Users.SendNotify);

				if (value == NotifyMode.Once)
				{
					flags |= 0x04;
					flags &= ~(0x08);
				}
				else if (value == NotifyMode.Periodically)
				{
					flags |= 0x08;
					flags &= ~(0x04);
				}
				else if (value == NotifyMode.Never)
				{
					// ~0x0c clears 0x04 and 0x08 together. For example, flags 0x2D becomes 0x21.
					flags &= ~(0x0c);
				}

				set_Prop(Column.Users.SendNotify, flags);
			}
		}

		/// <summary>
		/// Unlike the send modes, the received mode is stored as the whole enum value in its own
		/// ReceiveNotify column, not as bits.
		/// </summary>
		public NotifyMode NotifyReceived
		{
			get { return (NotifyMode)get_enumProp(Column.Users.ReceiveNotify, typeof(NotifyMode), NotifyMode.Never); }

			set { set_Prop(Column.Users.ReceiveNotify, value); }
		}

		/// <summary>
		/// In SendNotify, bit 16 marks retry, 32 marks sent ok, 64 marks abandoned, 128 is inverted
		/// for held for preview, and 256 marks needs approval. The low four bits belong to
		/// NotifySendNeedsInfo and NotifySending.
		/// </summary>
		public bool NotifySendErrorRetry
		{
			get { return get_Flag(SqlColumn.SendNotify, 16); }

			set { set_Flag(SqlColumn.SendNotify, 16, value); }
		}

		public bool NotifySendErrorAbandoned
		{
			get { return get_Flag(SqlColumn.SendNotify, 64); }

			set { set_Flag(SqlColumn.SendNotify, 64, value); }
		}

		public bool NotifySentOk
		{
			get { return get_Flag(SqlColumn.SendNotify, 32); }

			set { set_Flag(SqlColumn.SendNotify, 32, value); }
		}

		/// <summary>
		/// Inverted: bit 128 set means no notification when a send is held, so a zero word reads as
		/// true.
		/// </summary>
		public bool NotifySendHeldForPreview
		{
			get { return !get_Flag(SqlColumn.SendNotify, 128); }

			set { set_Flag(SqlColumn.SendNotify, 128, !value); }
		}

		public bool NotifySendNeedsApproval
		{
			get { return get_Flag(SqlColumn.SendNotify, 256); }

			set { set_Flag(SqlColumn.SendNotify, 256, value); }
		}

		/// <summary>
		/// Bit 16384 is 0x4000 of UserFlags, and CheckOption reads it for ALTNOTIFY. The user to
		/// notify is stored in NewDocNotifyUser through AltUser.
		/// </summary>
		public bool NotifyReceivedAltUser
		{
			get { return get_Flag(SqlColumn.UserFlags, 16384); }

			set { set_Flag(SqlColumn.UserFlags, 16384, value); }
		}

		public string NotifyInfo
		{
			get { return get_strProp(Column.Users.NotifyInfo); }

			set { set_Prop(Column.Users.NotifyInfo, value); }
		}


		public string AltUser
		{
			get { return get_strProp(SqlColumn.NewDocNotifyUser); }

			set { set_Prop(SqlColumn.NewDocNotifyUser, value); }
		}

		#region object helpers

		/// <summary>
		/// Each read builds a new Folders collection bound to this user's handle, so keep the
		/// instance when you need it more than once. Views behaves the same way.
		/// </summary>
		public Folders Folders
		{
			get { return new Folders(m_server, this, this.handle); }
		}

		public Views Views
		{
			get { return new Views(m_server, this, this.handle); }
		}

		public string EmailAddress
		{
			get { return get_strProp(Column.Users.EmailAddr); }
			set { set_Prop(Column.Users.EmailAddr, value); }
		}

		public string MobileAddress
		{
			get { return get_strProp(Column.Users.MobileAddr); }
			set { set_Prop(Column.Users.MobileAddr, value); }
		}
		public string RouteInfo
		{
			get { return get_strProp(Column.Users.RouteInfo); }

			set { set_Prop(Column.Users.RouteInfo, value); }
		}

		public ROUTETYPE RouteType
		{
			get { return (ROUTETYPE)get_enumProp(Column.Users.RouteType, typeof(ROUTETYPE), ROUTETYPE.rfRouteMethodFile); }

			set { set_Prop(Column.Users.RouteType, value); }
		}

		public ROUTEFMT RouteFormat
		{
			get { return (ROUTEFMT)(short)get_enumProp(Column.Users.RouteFmt, typeof(ROUTEFMT), ROUTEFMT.rfRouteOldFormat); }

			set { set_Prop(Column.Users.RouteFmt, value); }
		}

		public string RouteCode
		{
			get { return get_strProp(Column.Users.RouteCode); }

			set { set_Prop(Column.Users.RouteCode, value); }
		}

		/// <summary>
		/// Loads the group on first read when GroupID is nonzero and reuses it afterwards. A user
		/// in group 0 always gets null. If loading returns null, the load is tried again on the
		/// next read.
		/// </summary>
		public Group Group
		{
			get
			{
				if (m_group == null && GroupID != 0)
				{
					m_group = m_server.LoadGroup(GroupID);
				}
				return m_group;
			}
		}

		public int GroupID
		{
			get { return get_intProp(Column.Users.GroupID); }

			set
			{
				set_Prop(Column.Users.GroupID, value);
				// Dropping the cache makes the next Group read load the group for the new ID
				// instead of returning the old one.
				m_group = null;
			}
		}
		#endregion

		#endregion
		///////////////////////////////////////////////////////
		// ------     Functions                      --------
		///////////////////////////////////////////////////////
		public bool CheckOption(Options option)
		{
			bool ret = false;

			// Each case returns the matching flag property, inverted or not, exactly as that
			// property reports it. Options without a case, such as RESERVED1, leave ret as false.
			switch (option)
			{
			case Options.ISADMIN:
				ret = IsAdministrator;
				break;
			case Options.ALLOWLIBMODIFY:
				ret = AllowModifyLibrary;
				break;
			case Options.ALLOWFORMMODIFY:
				ret = AllowModifyForm;
				break;
			case Options.ALLOWHIGHPRIORITY:
				ret = AllowHighPriority;
				break;
			case Options.MARKED:
				ret = Marked;
				break;
			case Options.PROTECTMAILBOX:
				ret = MailBoxProtected;
				break;
			case Options.VERIFYBILLING:
				ret = BillingCodeVerified;
				break;
			case Options.DEFAULTFINE:
				ret = FineBody;
				break;
			case Options.ALLOWVIEWALLPAGES:
				ret = AllowViewAllPages;
				break;
			case Options.AUTOPRINT:
				ret = AutoPrint;
				break;
			case Options.COVERPAGE:
				ret = Cover;
				break;
			case Options.AUTOFORWARD:
				ret = AutoForward;
				break;
			case Options.AUTOUPDATE:
				ret = AutoUpdate;
				break;
			case Options.ALTNOTIFY:
				ret = NotifyReceivedAltUser;
				break;
			case Options.FINECOVER:
				ret = FineCover;
				break;
			case Options.MUSTHAVEPASS:
				ret = RequiresPassword;
				break;
			case Options.ARCHIVEON:
				ret = ArchiveSent;
				break;
			case Options.ALLOWCHANGECOVERS:
				ret = AllowChangeCover;
				break;
			case Options.AUTOOCR:
				ret = AutoOCR;
				break;
			case Options.ALLOWOCR:
				ret = AllowOCR;
				break;
			case Options.ALLOWDELETE:
				ret = AllowDelete;
				break;
			case Options.SMARTRESUME:
				ret = SmartResume;
				break;
			case Options.ALLOWBILLSEARCH:
				ret = AllowBillingCodeLookup;
				break;
			case Options.SYNCCREATED:
				ret = CreatedViaSychronization;
				break;
			case Options.USETRASH:
				ret = UseTrash;
				break;
			case Options.EMPTYTRASH:
				ret = EmptyTrashOnExit;
				break;
			case Options.WEBSENDTIFF:
				ret = WebSendTIFF;
				break;
			case Options.WEBSENDRFX:
				ret = WebSendRFX;
				break;
			case Options.SFDENABLED:
				ret = SmartFaxDistribution;
				break;
			case Options.NEEDSAPPROVAL:
				ret = NeedsSendApproval;
				break;
			case Options.EXCLUDEFROMGROUPAGE:
				ret = ExcludeDocsFromAging;
				break;
			case Options.ALLOWRUNREPORTS:
				ret = AllowRunReports;
				break;
			case Options.ALLOWANNOTATION:
				ret = AllowAnnotation;
				break;
			case Options.ALLOWBILLEDIT:
				ret = AllowBillingCodeEdit;
				break;
			case Options.USEDEFAULTBILLINGCODES:
				ret = UseDefaultBillingInfo;
				break;
			case Options.REQNTAUTHEN:
				ret = RequiresNTAuth;
				break;
			case Options.STAMPRECVPAGES:
				ret = StampReceivedPages;
				break;
			case Options.EDCRECEIVES:
				ret = EDCReceives;
				break;
			case Options.EDCSENDS:
				ret = EDCSends;
				break;
			case Options.ALLOWSENDSMS:
				ret = AllowSMS;
				break;
			case Options.BYPASSPRIVACY:
				// This is the only case backed by a read-only property, so there is no way to set
				// BYPASSPRIVACY through the setters.
				ret = AllowPrivacyBypass;
				break;
			}
			return ret;
		}

		/// <summary>
		/// Returns true and leaves strName unchanged when the ID is already valid. Otherwise it
		/// rebuilds the ID and writes it back through the ref parameter only when at least one
		/// character survives. A null or empty input, or one with no usable start character,
		/// returns false and leaves strName as it was.
		/// </summary>
		public static bool ConformUserID(ref string strName)
		{
			bool ret = IsValidUserID(strName);

			if (ret == false && strName != null)
			{
				StringBuilder strValid = new StringBuilder(MaxUserIDLength);
				bool startFound = false;

				// Worked example: "ab c" fails validation on its lowercase letters. 'a' and 'b'
				// become "AB", the space is an invalid character and turns into '_', and 'c'
				// becomes 'C', which gives "AB_C". The loop stops after 21 appended characters.
				for (int i = 0; i < strName.Length && strValid.Length < MaxUserIDLength; i++)
				{
					char c = strName[i];

					// Control characters are dropped outright rather than replaced.
					if (Char.IsControl(c) == false)
					{
						// Replacement happens before the start test. Because '_' is in
						// ValidUserIDStartChars, a leading space or quote can itself begin the ID.
						if (InvalidUserIDChars.IndexOf(c) != -1)
							c = '_';

						if (Char.IsLetter(c))
							c = Char.ToUpper(c);

						// Characters before the first letter, digit or start symbol are skipped.
						// For example, ".x" conforms to "X" because '.' is neither alphanumeric
						// nor in the start set. After the start is found, every remaining
						// non-control character is kept.
						if (startFound == true
							|| (Char.IsLetterOrDigit(c) == true || ValidUserIDStartChars.IndexOf(c) != -1))
						{
							startFound = true;
							strValid.Append(c);
						}
					}
				}
				if (strValid.Length >= MinUserIDLength)
				{
					ret = true;
					strName = strValid.ToString();
				}
			}
			return ret;
		}

		/// <summary>
		/// Accepts 1 to 21 characters where the first is an uppercase letter or a digit. No later
		/// character may be a control character, one of InvalidUserIDChars, or a letter that is not
		/// uppercase. Null returns false.
		/// </summary>
		public static bool IsValidUserID(string strUserID)
		{
			bool ret = false;

			if (strUserID != null
				&& strUserID.Length >= MinUserIDLength
				&& strUserID.Length <= MaxUserIDLength)
			{
				// Only index 0 is checked here, and the loop below starts at 1, so a symbol such
				// as '!' is rejected in front but allowed later.
				if (Char.IsUpper(strUserID, 0) == true || Char.IsDigit(strUserID, 0) == true)
				{
					ret = true;
					for (int i = 1; i < strUserID.Length; i++)
					{
						char c = strUserID[i];

						// Any lowercase letter at any position fails. For example, "ABc" is
						// rejected while "AB-1" passes.
						if (Char.IsControl(c) == true
							|| InvalidUserIDChars.IndexOf(c) != -1
							|| (Char.IsLetter(c) == true && Char.IsUpper(c) == false))
						{
							ret = false;
							break;
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Writes the HTML-decoded UserID and UserName back into the row. If decoding or a setter
		/// throws, the failure is only traced and not rethrown. A UserID already replaced stays
		/// replaced even when UserName then fails.
		/// </summary>
		public void DecodeUser()
		{
			try
			{
				this.UserID = System.Web.HttpUtility.HtmlDecode(this.UserID);
				this.UserName = System.Web.HttpUtility.HtmlDecode(this.UserName);
			}
			catch (Exception)
			{
				WelleTec.Api.Client.Server.trace.Info(
					string.Format("Unable to HTML decode user {0}", UserID));
			}
		}

		/// <summary>
		/// Encrypts the four phonebook passwords before anything else so that a decrypted value
		/// held in the row is never the one written back; a detached row is first added to its
		/// parent table, and the parent table then pushes every pending change. A password left as
		/// the row was loaded or last saved is written back as it is, already encrypted.
		/// </summary>
		public override bool UpdateParent()
		{
			// always do this...if there's a decrypted value that's too long,
			// this will help insure the decrypted value doesn't get 
			// saved to the DB, which can cause issues
			EncryptOtherPhonebookPasswords();

			// A detached row belongs to no table, so it is added first; this lets the parent
			// table's Update include it.
			if (Row.RowState == DataRowState.Detached)
				Add();

			// Parent must be an ApiBaseTable here, otherwise the cast throws InvalidCastException.
			// The return value is whatever the table's Update reports.
			return ((ApiBaseTable)Parent).Update();
		}

		/// <summary>
		/// Decrypts all four phonebook passwords with the shared key and writes the plain values
		/// into the row through their setters. UpdateParent encrypts them again before saving.
		/// Because a plain value differs from the stored original, it is always re-encrypted.
		/// </summary>
		public void DecryptOtherPhonebookPasswords()
		{
			List<string> passwords = CollectOtherPhonebookPasswords();

			for (int i = 0, len = passwords.Count; i < len; i++)
				passwords[i] = RFApi32.strDecrypt(passwords[i], RFApi32.GetEncryptionKey());

			ReplaceOtherPhonebookPasswords(passwords);
		}

		/// <summary>
		/// Replaces each of the four phonebook passwords with its encrypted form in place. An empty
		/// password takes the fixed length encryption of 33 so its stored form matches what the
		/// Win32 applications write; any other length takes the variable form. A password that still
		/// holds the value the row was loaded or last saved with is encrypted already and is kept.
		/// </summary>
		public void EncryptOtherPhonebookPasswords()
		{
			List<string> passwords = CollectOtherPhonebookPasswords();

			// Index i maps to the column OtherPBPass_0 + i, so the four password columns must stay
			// consecutive in Column.Users. A newly created row has no Original version, so each of
			// its passwords is encrypted.
			for (int i = 0, len = passwords.Count; i < len; i++)
				if (Row.HasVersion(DataRowVersion.Original)
					&& passwords[i] == Convert.ToString(Row[(Column.Users.OtherPBPass_0 + i).ToString(), DataRowVersion.Original]))
					continue;
				else if (passwords[i].Length <= 0)
					//db passwords are all encrypted as the same length, EXCEPT when
					//there is a zero length password. In that case, we need a 
					//FIXED length encryption instead to keep the same behavior of win32 apps,
					//which persist fixed length encryptions
					passwords[i] = RFApi32.strEncryptFixedLen(
						passwords[i],
						RFApi32.GetEncryptionKey(), 33);
				else
					passwords[i] = RFApi32.strEncrypt(passwords[i], RFApi32.GetEncryptionKey());

			// The results go back through the property setters, so only values that changed mark
			// the row as modified.
			ReplaceOtherPhonebookPasswords(passwords);
		}

		/// <summary>
		/// The list order 0 to 3 matches passwords 1 to 4 and the column offsets that
		/// EncryptOtherPhonebookPasswords adds to OtherPBPass_0.
		/// </summary>
		private List<string> CollectOtherPhonebookPasswords()
		{
			return new List<string> { OtherPhonebookPassword1, OtherPhonebookPassword2, OtherPhonebookPassword3, OtherPhonebookPassword4 };
		}

		/// <summary>
		/// Expects at least four entries in the same order CollectOtherPhonebookPasswords produces.
		/// A shorter list throws ArgumentOutOfRangeException after the earlier passwords have
		/// already been replaced.
		/// </summary>
		private void ReplaceOtherPhonebookPasswords(List<string> Passwords)
		{
			OtherPhonebookPassword1 = Passwords[0];
			OtherPhonebookPassword2 = Passwords[1];
			OtherPhonebookPassword3 = Passwords[2];
			OtherPhonebookPassword4 = Passwords[3];
		}
	}
}
