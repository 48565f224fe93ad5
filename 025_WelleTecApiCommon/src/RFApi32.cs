/*
 * Declares the native rfapi32 fax API for P/Invoke. It holds enums typed to the widths the
 * signatures and structs use, sequential structs with fixed-size ANSI string fields, the imported
 * functions, and helpers around some of them. A result of 0 means success. Assigning a result to
 * ErrorToEx turns any non-zero code into an RFApi32Exception that carries the code and the
 * library's text for it. The private imports are reached from outside only through the helpers,
 * which size the StringBuilder buffers, pass their capacities and convert times and strings.
 * RFApi32Exception keeps its ErrorCode through serialization.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WelleTec.Api.Common
{
	/// <summary>
	/// Declarations of the fax server's native API library (rfapi32): its functions, the structs and
	/// constants they take, and the helpers that turn its error codes into exceptions.
	/// </summary>
	public static class RFApi32
	{
		/// <summary>The native library.</summary>
		public static class RF32 { public const string Dll = "rfapi32"; }

		#region Errors

		/// <summary>Setting a non-zero rfapi32 result throws it as an <see cref="RFApi32Exception"/>.</summary>
		public static uint ErrorToEx
		{
			set
			{
				// Zero is success, so assigning a call's result here does nothing unless the call
				// failed.
				if (value == 0) return;
				// The library's own text for the code is written into a 256-character buffer. The
				// lookup's return value is not checked.
				var text = new StringBuilder(256);
				RFaxStringRFaxErr(value, text, (ushort)text.Capacity);
				// Example: a call returning 5 throws with the message "Fax server API error 5: "
				// followed by that text, and with ErrorCode 5.
				throw new RFApi32Exception(string.Format(RFApi32Messages.Error, value, text), value);
			}
		}

		/// <summary>Setting a non-zero G3ToTiff result throws it.</summary>
		public static int G3ToTiffErrorToEx
		{
			// The signed converter code is reinterpreted as unsigned for ErrorCode. A code of -1
			// gives the message "G3ToTiff failed with code -1" but ErrorCode 4294967295.
			set { if (value != 0) throw new RFApi32Exception(string.Format(RFApi32Messages.G3ToTiffError, value), (uint)value); }
		}

		#endregion

		#region Constants

		/// <summary>
		/// Typed ushort because RFaxCreateServerHandle takes the protocol as this enum, which
		/// marshals as its underlying type.
		/// </summary>
		public enum COMMPROTOCOL : ushort { CP_APPC = 1, CP_IPX = 2, CP_NET_BIOS = 3, CP_SPX = 4, CP_TAPI212 = 5, CP_TCPIP = 6, CP_VIA = 7, SEC_TCPIP = 8, NAMEDPIPES = 9 }

		/// <summary>
		/// RFaxFileRead, RFaxFileRead2, RFaxFileWrite, RFaxFileDelete and RFaxFileCopyType each
		/// take one of these together with a file name.
		/// </summary>
		public enum LOGDIR : ushort
		{
			USERNAME = 0, SIGNATURE_FILES = 1, FORM_FILES = 2, COVERSHEET_FILES = 3, USERBINARYIMAGE_DIRECTORY = 4,
			OUTGOING_DIRECTORY = 5, SAVED_DIRECTORY = 6, COMM_IN_DIRECTORY = 7, MACHINENAME_OVERRIDE_CLIENT = 8, ARCHIVE_DIRECTORY = 9, ENH = 10
		}

		public enum FILECOPY_TYPE : ushort { FCTYPE_W2W_TIFF = 1 }
		public enum LOADFAX : ushort { LOADFAX_10 = 10, LOADFAX_11 = 11 }
		public enum COVERSHEETINFO_1X : ushort { COVERSHEETINFO_10 = 10 }
		/// <summary>
		/// Typed short like the location parameter of the Save*History imports, which those declare
		/// as short, so callers cast.
		/// </summary>
		public enum RECORDLOC : short { RL_FRONT = 0, RL_BACK = 1 }
		public enum delegate_type : ushort { DT_USER = 0, DT_GROUP = 1 }
		public enum save_params : ushort { SP_GROUP_NEW = 1, SP_GROUP_UPDATE = 2 }
		/// <summary>
		/// Passed directly as the mark argument of RFaxMarkFax2, where it marshals as a 16-bit
		/// value.
		/// </summary>
		public enum MARKFAX : ushort { READ = 1, UNLOCK = 2, SEEN = 3, RETRIEVED = 4 }
		public enum FOLDER : int { F_INBOX = 0, F_TRASH = 1 }
		/// <summary>
		/// Typed int because RFaxStringFaxStatus writes it through an out parameter declared as
		/// this enum.
		/// </summary>
		public enum STATUS_TYPE : int { FAX_UI = 0, STATUS_TYPE_DOC_FINAL = 1, IN_PROGRESS = 2, PLANNED = 3, STOPPED = 4, FINISHED = 5 }
		public enum PRIORITY : byte { rfLowestPriority = 0, PRIORITY_NORMAL = 5, rfHighestPriority = 9 }
		public enum NOTIFYTYPE : ushort { rfNotifyOFF = 0, rfNotifyON = 1 }
		public enum ROUTEFMT : short { rfRouteOldFormat = 0 }
		public enum ROUTETYPE : int { rfRouteMethodFile = 0 }
		public enum OCRLAYOUT : short { OCRLAYOUT_DEFAULT = 0 }
		public enum OCRFORMAT : short { OCRFORMAT_TEXT = 0 }
		[Flags] public enum OCRFLAGS : ushort { OCRFLAGS_NONE = 0 }
		[Flags] public enum NOTIFY_SND : ushort { NOTIFY_SND_NONE = 0 }
		public enum AUTODELETE : uint { AUTODELETE_NONE = 0, AUTODELETE_ON_OK = 1, AUTODELETE_ON_ALL_OK = 2, AUTODELETE_SUCCESS = 3, AUTODELETE_ALL = 4 }
		public enum WORKREQUESTTYPE : uint { WORKREQUESTTYPE_PRODDELETE = 1 }
		public enum HISTORY : uint { HISTORY_SECUREDOCS = 13 }
		/// <summary>
		/// Bit flags that can be ORed; leaving both adjunct tables and adjunct files is 0x3.
		/// </summary>
		[Flags] public enum SAVEFAX_FLAGS : ushort { SAVEFAX_LEAVE_ADJUNCT_TABLES = 0x1, SAVEFAX_LEAVE_ADJUNCT_FILES = 0x2, SAVEFAX_SKIP_ADD_HISTORY = 0x4 }
		public enum GENERICHISTORYTYPES : uint { ANNOTATED_PAGE = 1, ANNOTATED_PAGE_HISTORIC = 2 }

		/// <summary>History record types.</summary>
		public enum HISTTYPE : uint
		{
			/// <summary>
			/// Typed uint, the same width as the HistoryType fields of the history element structs.
			/// </summary>
			HIST_TRX = 1, HIST_ROUTE = 2, HIST_PRINT = 3, HIST_OCR = 4, HIST_NET_FORWARD = 5, HIST_FILE_RORDERED = 6, HIST_INTERCONNECT = 7,
			HIST_APPROVED = 8, HIST_DISAPPROVED = 9, HIST_CONVERSION_ERROR = 10, HIST_GENERIC = 11, HIST_SECURE_DOCS = 13
		}

		/// <summary>Document status.</summary>
		public enum FAXSTAT : ushort
		{
			/// <summary>
			/// Typed ushort so it fills the two-byte fax_status field of FAXINFO_10 and FAXINFO_11,
			/// and casts without loss to the status parameter of RFaxStringFaxStatus.
			/// </summary>
			NONE = 0, FAX_NEW = 1, AVAILABLE = 2, SUBMITTED = 3, WAITING = 4, CONVERTING = 5, CONVERTED = 6, CONVERTERROR = 7,
			CALLING = 8, CONNECTED = 9, SENDING = 10, SENT = 11, SENDERROR = 12, SUSPEND = 13, SUSPENDRETRY = 14, SUCCESSBUTBUSY = 15,
			WAITINGFORRECEIVE = 16, RECEIVING = 17, RECEIVED = 18, RECEIVEERROR = 19, PROCESSINGERROR = 20, RETVERSIONERROR = 21,
			PRELAYED = 22, SRELAYED = 23, SDELETED = 24, FAXSTAT_INITIALIZING = 25, FAXSTAT_COMPLETED = 26, FAXSTAT_REDIRECT_MESSAGE = 27,
			FAXSTAT_DOC_RECEIPT_READ = 28, FAXSTAT_DOC_RECEIPT_UNREAD = 29,
			RF_STATUS_NEEDS_CONVERSION = 30, RF_STATUS_IN_CONVERSION = 31, RF_STATUS_NEEDS_FCS = 32, RF_STATUS_IN_FCS = 33, RF_STATUS_NEEDS_SEND = 34,
			RF_STATUS_SENDATTEMPT = 35, RF_STATUS_SUCCESS = 36, RF_STATUS_FAILED = 37, RF_STATUS_HOLD = 38, RF_STATUS_HELD_FOR_PREVIEW = 39,
			RF_STATUS_HELD_LOCALLY = 40, RF_STATUS_HALTED_BY_USER = 41, RF_STATUS_PENDING = 42, RF_STATUS_QUERYEND = 43, RF_STATUS_CALLFG = 44,
			RF_STATUS_WAITINGWINFAX = 45, RF_SOMESENT = 46, RF_FINALDISC_CALLER_ERR = 47, RF_FINALDISC_CARR_ERR = 48, RF_FINALDISC_NETMAIL_ERR = 49
		}

		[Flags]
		public enum FAXFLAG : uint
		{
			F_FF_NOCOV = 0x1, F_FF_NOAUTOCOVER = 0x2, F_FF_FINECVRPG = 0x4, F_FF_COFLAG = 0x8, F_FF_RECEIVED = 0x10, F_FF_DELETE = 0x20,
			FAXFLAG_EVENT_DELAY = 0x40, VOICE_REQUEST = 0x80
		}
		[Flags] public enum FAXFLAG2 : uint { EMAIL = 0x1, SMS_FCS = 0x2, TOPAGER = 0x4, PDF_IMAGE = 0x80 }

		[Flags]
		public enum USERFLAGS : uint { USER_ADMIN = 0x1, USER_DELETEFAXES = 0x2, USERS_SSO_USER = 0x4, USERFLAGS_NOT_LICENSED = 0x8 }
		[Flags] public enum USERFLAGS2 : uint { USER2_DISABLEPHONEBOOKCREATEEDIT = 0x1 }
		[Flags]
		public enum PHONEFLAG : ulong { PHONEFLAG_GROUPENTRY = 0x1, PHONEFLAG_PUBLISHED = 0x2, PHONEFLAG_EXTAVAIL = 0x4, PHONEFLAG_READONLY = 0x8, PHONEFLAG_HIDEFROMCC = 0x10 }
		[Flags]
		public enum GFLAG : uint
		{
			GFLAG_NONE = 0, GFLAG_PUBLISHED_LOCAL = 0x1, GFLAG_PUBLISHED_WEB = 0x2, GFLAG_PUBLISHED_FOD = 0x4, GFLAG_INCLUDE_IN_FOD = 0x8,
			GFLAG_DATES_EXPIRE = 0x10, GFLAG_DATES_ACTIVE = 0x20, GF_SORTDESCENDING = 0x40, GF_DOCLIB_AVAILABLE = 0x80, GF_DOCLIB_DEFAULT = 0x100,
			GF_DOCLIB_DISPLAYOPTION = 0x200
		}

		public enum PRINTERTYPE : short
		{
			/// <summary>
			/// Only the first member has an explicit value and the rest count up by one, so
			/// PRINTERTYPE_PCL5 is 6 and PRINTERTYPE_ONS_PS is 18.
			/// </summary>
			PRINTERTYPE_T30 = 1, PRINTERTYPE_T32, PRINTERTYPE_EPS, PRINTERTYPE_LASER, PRINTERTYPE_POSTSCRIPT, PRINTERTYPE_PCL5, PRINTERTYPE_PCL6,
			PRINTERTYPE_ELASER, PRINTERTYPE_EPOSTSCRIPT, PRINTERTYPE_EWIN, PRINTERTYPE_PS1, PRINTERTYPE_PS2, PRINTERTYPE_PS3, PRINTERTYPE_ICPT30,
			PRINTERTYPE_EADV, PRINTERTYPE_ONS, PRINTERTYPE_ONS_PCL5, PRINTERTYPE_ONS_PS
		}
		public enum PRINTRES : byte { PRINTRES_DEFAULT = 0 }
		public enum PRINTSIZE : byte { PRINTSIZE_DEFAULT = 0 }
		public enum PRINTSOURCE : byte { PRINTSOURCE_DEFAULT = 0 }
		public enum PRINTOUTPUT : byte { PRINTOUTPUT_DEFAULT = 0 }
		public enum PRINTDUPLEX : byte { PRINTDUPLEX_NONE = 0 }

		/// <summary>Delegate flags and the read/write/delete/misc permission bits of a delegation.</summary>
		[Flags] public enum DLGFLAGS : ulong { DLGFLAGS_NONE = 0 }
		[Flags]
		public enum DLGPERM_R : ulong
		{
			/// <summary>
			/// Each bit is one permission. The Demand*Permission methods of Server require every
			/// requested bit to be set in the delegation's mask.
			/// </summary>
			DLGP_VIEWDOCUMENT = 0x1, DLGP_VIEWFIRSTPAGE = 0x2, DLGP_PRINTDOCUMENTS = 0x4, DLGP_VIEWHISTORY = 0x8, DLGP_BROWSEALLFOLDERS = 0x10,
			DLGP_USECONTACTS = 0x20, DLGP_EXPORTIMAGES = 0x40, DLGP_MAILIMAGES = 0x80
		}
		[Flags]
		public enum DLGPERM_W : ulong
		{
			DLGP_CREATEDOCUMENTS = 0x1, DLGP_EDITDOCUMENTS = 0x2, DLGP_UPDATEDOCUMENTSTATUS = 0x4, DLGP_FWDORROUTEDOCUMENTS = 0x8, DLGP_OCRDOCUMENTS = 0x10,
			DLGP_CREATEFOLDERS = 0x20, DLGP_RENAMEFOLDERS = 0x40, DLGP_MOVEDOCUMENT = 0x80, DLGP_CREATECONTACTS = 0x100, DLGP_EDITCONTACTS = 0x200,
			DLGP_ANNOTATEDOCUMENTS = 0x400
		}
		[Flags]
		public enum DLGPERM_D : ulong
		{
			DLGP_DELETEDOCUMENTS = 0x1, DLGP_DELETEFOLDERS = 0x2, DLGP_DELETECONTACTS = 0x4
		}
		[Flags]
		public enum DLGPERM_M : ulong
		{
			DLGP_APPROVEDOCUMENTS = 0x1, DLGP_MODIFYUSEROPTS = 0x2, DLGP_MODIFYDELEGATES = 0x4, DLGP_TOGGLEREFUSEDISTRIBUTIONS = 0x8, DLGP_REQUIRESAPPROVAL = 0x10,
			DLGPERM_M_NO_APPROVAL_RESTRICTION = 0x20
		}

		/// <summary>Work request types of the server's queue: bit flags (the work request filters OR them into one mask).</summary>
		[Flags] public enum REQUESTS : uint
		{
			/// <summary>
			/// Bit n is 1u &lt;&lt; n, so PRINT is 0x1 and ARCHIVE is 0x200, and a mask selecting
			/// both is 0x201. EXIT is the highest bit, bit 26.
			/// </summary>
			NONE = 0, PRINT = 1u << 0, COMPLETE = 1u << 1, CONVERTLIST = 1u << 2, CONVERTPS = 1u << 3, CONVERTPCL5 = 1u << 4,
			OVERLAY = 1u << 5, MAKE_COVERSHEET = 1u << 6, VALIDATE = 1u << 7, DELETEFILE = 1u << 8, ARCHIVE = 1u << 9, DO_OCR = 1u << 10,
			OCR_ROUTING = 1u << 11, FILE_ROUTING = 1u << 12, NETWORK_MESSAGE = 1u << 13, GENERICMAILMSG = 1u << 14,
			GENERICMAILROUTE = 1u << 15, GROUPWISEMAILMSG = 1u << 16, GROUPWISEMAILROUTE = 1u << 17, LOTUS_MESSAGE = 1u << 18,
			LOTUS_ROUTE = 1u << 19, INTERCONNECTED = 1u << 20, TELSVR_REPLY = 1u << 21, EMAIL_PREVIEW = 1u << 22,
			BUILD_FOD_CATALOGS = 1u << 23, SYNCHRONISE = 1u << 24, XDC = 1u << 25, EXIT = 1u << 26
		}

		/// <summary>Activated feature bits of the server.</summary>
		[Flags] public enum BUMP : uint { NONE = 0 }

		#endregion

		#region Structs

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct LOGININFO
		{
			public uint handle;
			public uint flags;
			/// <summary>
			/// A ByValTStr field is a fixed-length ANSI array stored inline, and its SizeConst
			/// counts the terminating null. So szUserID holds at most 20 characters, and longer
			/// text is cut off when marshaled.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)] public string szUserID;
		}

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct FAXINFO_10
		{
			/// <summary>
			/// Under LayoutKind.Sequential, field order and sizes define the native memory layout.
			/// Reordering or resizing any field changes what the library reads.
			/// </summary>
			public uint handle;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)] public string owner_id;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 81)] public string from_name;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)] public string faxfilename;
			public ushort numpages;
			public FAXSTAT fax_status;
			public ushort fax_error_code;
			public uint fr_flags;
			public uint fr_flags2;
		}

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct FAXINFO_11
		{
			public uint handle;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)] public string owner_id;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 81)] public string from_name;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)] public string faxfilename;
			public ushort numpages;
			public FAXSTAT fax_status;
			public ushort fax_error_code;
			public uint fr_flags;
			public uint fr_flags2;
			/// <summary>
			/// The fields up to here repeat FAXINFO_10 exactly, so both structs share that leading
			/// layout and this one adds two strings at the end.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)] public string szDelegate_ID;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string cmddata;
		}

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct AUTOPRINTREQ
		{
			public short startpage;
			public short endpage;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)] public string printerid;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)] public string szUserID;
			/// <summary>
			/// Ten single-byte fields declared together; their order is part of the layout.
			/// </summary>
			public byte ucCopies, res, size, source, ucOutputBin, ucJobType, ucPriority, ucDuplex, printcover, flags;
			public ushort usSecurityCode;
			/// <summary>
			/// Sixteen bytes stored inline in the struct, not a pointer to a separate array.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] aucAcctCode;
		}

		/// <summary>
		/// Pack = 1 rules out padding. With a uint and two ushorts, each element is 8 bytes, so an
		/// array of these in unmanaged memory has an 8-byte stride.
		/// </summary>
		[Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct COMBINEFAXINFO
		{
			public uint docHandle;
			public ushort startpage;
			public ushort endpage;
		}

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct GENERICHISTORYELEMENT
		{
			public uint HistoryType;
			public uint handle;
			public int dateTime;
			public uint GenHistType;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)] public string UserID;
			/// <summary>
			/// Eight uint slots stored inline.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public uint[] iParms;
		}

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct PRINTHISTORYELEMENT
		{
			public uint HistoryType;
			public uint handle;
			public int dateTime;
			public uint ulFlags, ulError1, ulError2, ulTimeToPrint;
			public short usPagesPrinted, usCopiesPrinted;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)] public string NetPrintID;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string DetailMessage;
		}

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct SECUREDOCSHISTORYELEMENT
		{
			public uint HistoryType;
			public uint handle;
			public int dateTime;
			public ushort TermStat;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string SMTPSender;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string SMTPHost;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string RemoteIP;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string UserAgent;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string CurrentStatus;
		}

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct WORKREQUESTPRODNOTIFY
		{
			public uint ulRequestType;
			public uint handle;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)] public string szUserID;
			public int usNotifyChannel;
			public byte fProdFax;
		}

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct FORMLISTELEMENT0
		{
			public uint handle;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)] public string code;
		}

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct GROUPINFO_10
		{
			public uint handle;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)] public string groupid;
		}

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct COVERSHEETINFO_10
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)] public string szShortFilename;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 81)] public string szCoverSheetId;
		}

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct SERVICEINFO
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 81)] public string ServiceName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 81)] public string AlternateServiceName;
			public uint Status;
		}

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct SERVERINFO2
		{
			public short sMaxUsers;
			/// <summary>
			/// Marshaled as a four-byte Win32 BOOL, not a one-byte value.
			/// </summary>
			[MarshalAs(UnmanagedType.Bool)] public bool bEnhancedImageEnabled;
		}

		[Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct RFVERSION
		{
			/// <summary>
			/// Three ushorts in this order; Server.SetServerVersion keeps only build.
			/// </summary>
			public ushort major, minor, build;
		}

		#endregion

		#region Functions

		/// <summary>
		/// These imports set no CharSet, so C# marshals their string parameters as ANSI, the same
		/// encoding as the structs' ByValTStr fields.
		/// </summary>
		[DllImport(RF32.Dll)] public static extern uint RFaxCreateServerHandle(string server, COMMPROTOCOL protocol, ref uint error);
		[DllImport(RF32.Dll)] public static extern uint RFaxCloseServerHandle(uint handle);
		[DllImport(RF32.Dll)] public static extern uint RFaxVerifyUser2(uint handle, string userID, string password, uint flags, ref LOGININFO info, byte reserved);
		/// <summary>
		/// text and size describe one output buffer. Callers pass a StringBuilder and its capacity,
		/// as ErrorToEx does.
		/// </summary>
		[DllImport(RF32.Dll)] public static extern uint RFaxStringRFaxErr(uint error, StringBuilder text, ushort size);
		[DllImport(RF32.Dll)] public static extern uint RFaxStringFaxStatus(ushort status, ushort errorCode, uint flags, uint sendDateTime, ushort pagesInFront, uint flags2, string toName, StringBuilder text, ushort size, out STATUS_TYPE type);
		[DllImport(RF32.Dll)] public static extern uint RFaxRequestDatabaseLock(uint handle, string userID, string password, string module, short writeLock, short readLock, uint flags);
		[DllImport(RF32.Dll)] public static extern uint RFaxReleaseDatabaseLock(uint handle, string userID, string password, string module, uint flags);
		/// <summary>
		/// The struct goes by ref so the library can read and fill it in place. The SaveFax4
		/// variants return the new document handle through an out uint.
		/// </summary>
		[DllImport(RF32.Dll)] public static extern uint RFaxInitFax3(uint handle, ref FAXINFO_10 info, short structType, short gcsType, uint flags, string userID, string reserved1, string reserved2, uint processLevel, uint logFlags);
		[DllImport(RF32.Dll)] public static extern uint RFaxSaveFax4(uint handle, ref FAXINFO_10 info, short structType, uint flags, out uint faxHandle, ushort filesType, ushort lockingMode, ushort fileFormat, ushort reserved);
		[DllImport(RF32.Dll)] public static extern uint RFaxSaveFax4_F11(uint handle, ref FAXINFO_11 info, short structType, uint flags, out uint faxHandle, ushort lockingMode, ushort saveFlags, ushort fileFormat, ushort reserved);
		/// <summary>
		/// Fills a FAXINFO_11 through out, so none of its fields need setting before the call.
		/// </summary>
		[DllImport(RF32.Dll)] public static extern uint RFaxLoadFax4_F11(uint handle, uint faxHandle, string dir, string file, ushort loadType, uint flags, out FAXINFO_11 info, short structType);
		[DllImport(RF32.Dll)] public static extern uint RFaxFileRead(uint handle, LOGDIR dir, string file, string targetDir);
		[DllImport(RF32.Dll)] public static extern uint RFaxFileRead2(uint handle, LOGDIR dir, string file, string targetDir, string targetFile);
		[DllImport(RF32.Dll)] public static extern uint RFaxFileWrite(uint handle, LOGDIR dir, string file, string sourceFile);
		[DllImport(RF32.Dll)] public static extern uint RFaxFileDelete(uint handle, LOGDIR dir, string file);
		[DllImport(RF32.Dll)] public static extern uint RFaxFileCopyType(uint handle, LOGDIR srcDir, string srcFile, FILECOPY_TYPE type, LOGDIR dstDir, string dstFile);
		/// <summary>
		/// Returns no result code and takes no buffer size. The wrapper RFaxIntToImageExt supplies
		/// an 8-character StringBuilder.
		/// </summary>
		[DllImport(RF32.Dll)] public static extern void RFaxIntToImageExtVoid(uint page, StringBuilder ext);
		[DllImport(RF32.Dll)] public static extern int RFaxPageExtToInt(string ext);
		[DllImport(RF32.Dll)] public static extern uint RFaxG3ToTIFF(string cover, short coverType, string body, short pages, string target, string app, string date);
		[DllImport(RF32.Dll)] public static extern uint RFaxG3ToTiffEx(string cover, short coverType, string body, short pages, string target, string app, string date);
		[DllImport(RF32.Dll)] public static extern uint RFaxG3ToPdfEx(string cover, short coverType, string body, short pages, string target, string app, string date);
		[DllImport(RF32.Dll)] public static extern uint RFaxG3ToMFTIFF(string file, short startPage, string reserved1, short reserved2, string target, string app, string date);
		[DllImport(RF32.Dll)] public static extern uint RFaxMPTIFFToG3(string tiff, string g3, short pages, ref uint numPages);
		[DllImport(RF32.Dll)] public static extern uint RFaxSaveEvent(uint handle, ref WORKREQUESTPRODNOTIFY request);
		[DllImport(RF32.Dll)] public static extern uint RFaxSaveSecureDocsHistory(uint handle, uint faxHandle, short location, ref SECUREDOCSHISTORYELEMENT hist);
		[DllImport(RF32.Dll)] public static extern uint RFaxSavePrintHistory(uint handle, uint faxHandle, short location, ref PRINTHISTORYELEMENT hist);
		[DllImport(RF32.Dll)] public static extern uint RFaxSaveGenericHistory(uint handle, uint faxHandle, short location, ref GENERICHISTORYELEMENT hist);
		[DllImport(RF32.Dll)] public static extern uint RFaxGetUniqueFileNumber(uint handle, uint count, out uint number);
		[DllImport(RF32.Dll)] public static extern uint RFaxMarkFax2(uint handle, uint faxHandle, MARKFAX mark, string userID);
		[DllImport(RF32.Dll)] public static extern uint RFaxKickFax(uint handle, uint faxHandle, string userID);
		[DllImport(RF32.Dll)] public static extern uint RFaxApproveFax(uint handle, uint faxHandle, string approverID, string notes, bool disapprove);
		[DllImport(RF32.Dll)] public static extern uint RFaxUpdateDocument(uint handle, uint faxHandle);
		[DllImport(RF32.Dll)] public static extern uint RFaxDeleteFax2(uint handle, uint faxHandle, uint folder);
		[DllImport(RF32.Dll)] public static extern uint RFaxForwardFax(uint handle, uint faxHandle, ushort delegateType, bool route, string userList, string notes, string ownerID);
		[DllImport(RF32.Dll)] public static extern uint RFaxForwardFax2(uint handle, uint faxHandle, ushort folder, bool copy, bool route, string userList, string notes, string ownerID, out uint newFaxHandle);
		[DllImport(RF32.Dll)] public static extern uint RFaxLibDocFromFax(uint handle, uint faxHandle, string code, string description, uint libDocHandle);
		[DllImport(RF32.Dll)] public static extern uint RFaxFormFromFax(uint handle, uint faxHandle, short removeLine, short size, string userID, ref FORMLISTELEMENT0 form);
		[DllImport(RF32.Dll)] public static extern uint RFaxPrintFax(uint handle, uint faxHandle, ref AUTOPRINTREQ request);
		[DllImport(RF32.Dll)] public static extern uint RFaxOCRFax(uint handle, uint faxHandle, short startPage, short endPage, short layout, short format, string outputFile, string userID);
		/// <summary>
		/// The document list is a raw pointer, so callers build the element array in unmanaged
		/// memory and pass its count separately.
		/// </summary>
		[DllImport(RF32.Dll)] public static extern uint RFaxCombineFaxes2(uint handle, uint count, IntPtr list, string userID, string delegateID, out uint newFaxHandle);
		[DllImport(RF32.Dll)] public static extern uint RFaxDeletePhone(uint handle, uint contactHandle);
		[DllImport(RF32.Dll)] public static extern uint RFaxDeleteUser2(uint handle, uint userHandle, uint onlyIfEmpty, uint flags);
		/// <summary>
		/// Unlike the other imports, this one returns a ushort.
		/// </summary>
		[DllImport(RF32.Dll)] public static extern ushort RFaxSaveGroup(uint handle, ushort saveParams, ref GROUPINFO_10 group);
		[DllImport(RF32.Dll)] public static extern uint RFaxGetGroupFilteredCoversList(uint handle, ushort structType, uint groupHandle, string filter, bool includeDefault, out uint list);
		/// <summary>
		/// The list comes back as a uint, the same handle type the RFaxList* and
		/// RFaxCloseListHandle imports take.
		/// </summary>
		[DllImport(RF32.Dll)] public static extern uint RFaxGetServiceInfoList(uint handle, ref uint list);
		[DllImport(RF32.Dll)] public static extern uint RFaxListGetElementCount(uint list, out uint count);
		/// <summary>
		/// Gives only a pointer to an element. Reading it as a struct such as SERVICEINFO is left
		/// to the caller, for example with Marshal.PtrToStructure.
		/// </summary>
		[DllImport(RF32.Dll)] public static extern uint RFaxListGetElementPtr(uint list, uint index, out IntPtr element);
		[DllImport(RF32.Dll)] public static extern uint RFaxCloseListHandle(uint list);
		[DllImport(RF32.Dll)] public static extern uint RFaxGetCollectiveList(uint handle, StringBuilder list);
		/// <summary>
		/// size is a 64-bit ulong here, unlike the ushort sizes of the other buffer calls.
		/// </summary>
		[DllImport(RF32.Dll)] public static extern uint RFaxGetCollectiveList2(uint handle, uint flags, StringBuilder list, ulong size);
		/// <summary>
		/// Two output buffers, each with its own size argument; bits comes back through out.
		/// </summary>
		[DllImport(RF32.Dll)] public static extern uint LocateBumpBits3(string server, out uint bits, StringBuilder cannotBe, uint cannotBeSize, StringBuilder source, uint sourceSize);
		/// <summary>
		/// From outside this class, these private imports are reached only through the public
		/// helpers in the Helpers region.
		/// </summary>
		[DllImport(RF32.Dll, EntryPoint = "RFaxGetServerInfo2")] static extern uint RFaxGetServerInfo2(uint handle, ref SERVERINFO2 info);
		[DllImport(RF32.Dll, EntryPoint = "RFaxGetVersion")] static extern uint RFaxGetVersion(string server, ref RFVERSION version);
		[DllImport(RF32.Dll)] static extern void RFaxInitG3ToTiff();
		/// <summary>
		/// argv marshals as an array of ANSI string pointers, and argc is taken from the array's
		/// length by the G3ToTiff helper.
		/// </summary>
		[DllImport(RF32.Dll)] static extern int RFaxG3ToTiffMain(int argc, string[] argv);
		[DllImport(RF32.Dll)] static extern uint RFaxGetEncryptionKey(StringBuilder key, ushort size);
		/// <summary>
		/// strEncrypt passes 0 as fixedLength; strEncryptFixedLen forwards its own length here.
		/// </summary>
		[DllImport(RF32.Dll)] static extern uint RFaxEncryptString(string text, string key, StringBuilder result, ushort size, ushort fixedLength);
		[DllImport(RF32.Dll)] static extern uint RFaxDecryptString(string text, string key, StringBuilder result, ushort size);

		#endregion

		#region Helpers

		/// <summary>
		/// Both reduce the native code to a bool that is true only for 0, so the failing code
		/// itself is not reported.
		/// </summary>
		public static bool GetServerInfo2(uint handle, ref SERVERINFO2 info) { return RFaxGetServerInfo2(handle, ref info) == 0; }
		public static bool GetVersion(string server, ref RFVERSION version) { return RFaxGetVersion(server, ref version) == 0; }
		public static void InitG3ToTiff() { RFaxInitG3ToTiff(); }
		/// <summary>Runs the G3-to-TIFF converter with command line arguments; returns its exit code.</summary>
		public static int G3ToTiff(string[] args) { return RFaxG3ToTiffMain(args.Length, args); }

		public static string RFaxIntToImageExt(short page)
		{
			var ext = new StringBuilder(8);
			// page is widened from short to uint, so -1 arrives as 4294967295.
			RFaxIntToImageExtVoid((uint)page, ext);
			return ext.ToString();
		}

		/// <summary>The display text and kind of a document status.</summary>
		public static void GetFaxStatus(FAXSTAT status, int errorCode, FAXFLAG flags, DateTime? delaySendUntil, int pagesInFront, FAXFLAG2 flags2, string toName, out StringBuilder text, out STATUS_TYPE type)
		{
			text = new StringBuilder(256);
			// Seconds since 1970 are taken from the DateTime as given, with no time-zone
			// conversion here. Null sends 0, and 1970-01-01 01:00:00 sends 3600.
			uint sendTime = delaySendUntil.HasValue ? (uint)(delaySendUntil.Value - new DateTime(1970, 1, 1)).TotalSeconds : 0;
			// Wider values are cut down by the casts; an errorCode of 70000 arrives as 4464 (70000
			// - 65536). A non-zero result throws through ErrorToEx.
			ErrorToEx = RFaxStringFaxStatus((ushort)status, (ushort)errorCode, (uint)flags, sendTime, (ushort)pagesInFront, (uint)flags2, toName, text, (ushort)text.Capacity, out type);
		}

		public static string GetEncryptionKey()
		{
			var key = new StringBuilder(256);
			// Server.OpenConnection encrypts the login password with the key returned here.
			ErrorToEx = RFaxGetEncryptionKey(key, (ushort)key.Capacity);
			return key.ToString();
		}

		public static string strEncrypt(string text, string key) { return strEncryptFixedLen(text, key, 0); }

		public static string strEncryptFixedLen(string text, string key, int length)
		{
			// Null text is treated as empty. The capacity is the larger of the fixed length and
			// twice the text length plus 64, so "abcdef" gets 76 with length 0 and 100 with length
			// 100.
			var result = new StringBuilder(Math.Max(length, 2 * (text ?? "").Length + 64));
			ErrorToEx = RFaxEncryptString(text ?? "", key, result, (ushort)result.Capacity, (ushort)length);
			return result.ToString();
		}

		public static string strDecrypt(string text, string key)
		{
			// Null text is treated as empty; the buffer is the text length plus 64.
			var result = new StringBuilder((text ?? "").Length + 64);
			ErrorToEx = RFaxDecryptString(text ?? "", key, result, (ushort)result.Capacity);
			return result.ToString();
		}

		#endregion
	}

	/// <summary>Constants of the rfapi32 fax-creation calls (RFaxInitFax3/RFaxSaveFax4) as the callers name them.</summary>
	public enum SaveFaxType : short { FAXINFO_10_STRUCTURE = 10, FAXINFO_11_STRUCTURE = 11 }
	public enum GCSType : short { FaxPcs = 0 }
	public enum ProcessLevel : uint { LF_SOFTWARE_CLIENT = 1 }
	[Flags] public enum LogFaxFlags : uint { TL_WELLETEC = 0x1 }
	[Flags] public enum FaxFlags1 : uint { ADD_CHECKSUM = 0x100 }
	public enum FaxFilesType : ushort { SINGLE_FILE = 1 }
	public enum FaxFileFormatTypes : ushort { WIN_TIF_RFW = 1 }

	/// <summary>The named bits of the server's activated features (RFApi32.BUMP).</summary>
	[Flags] public enum WelleTecActivatedFeatures : uint { None = 0, SecureDocs = 0x1 }

	/// <summary>An error code returned by an rfapi32 function (named apart from System.Exception, which the
	/// callers that import RFApi32 statically also use).</summary>
	[Serializable]
	public class RFApi32Exception : System.Exception
	{
		/// <summary>
		/// The private setter means ErrorCode is set only by the constructors, including the
		/// serialization one.
		/// </summary>
		public uint ErrorCode { get; private set; }
		public RFApi32Exception(string message, uint errorCode, System.Exception inner = null) : base(message, inner) { ErrorCode = errorCode; }
		/// <summary>
		/// Reads ErrorCode under the same key that GetObjectData writes, so the code survives
		/// serialization, for example across the remoting channel.
		/// </summary>
		protected RFApi32Exception(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { ErrorCode = info.GetUInt32("ErrorCode"); }
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { base.GetObjectData(info, context); info.AddValue("ErrorCode", ErrorCode); }
	}

	/// <summary>Texts of the errors rfapi32 results are reported with.</summary>
	public static class RFApi32Messages
	{
		/// <summary>
		/// {0} is the numeric code and {1} the library's text for it.
		/// </summary>
		public const string Error = "Fax server API error {0}: {1}";
		public const string G3ToTiffError = "G3ToTiff failed with code {0}";
	}
}
