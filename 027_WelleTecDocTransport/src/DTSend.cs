namespace WelleTec.DocTransport
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Messaging;

	using System.Net;

	using WelleTec.Tools.Registry;

	/// <summary>
	/// Actual send.
	/// </summary>
	public class DTSend
	{
		/// <summary>
		/// Half the timeouts (some parts of code use MessageQueue.TimeToBeReceived, some use MessageQueue.TimeToReachQueue)
		/// </summary>
		private static int waitHintSecondsPerPage;

		/// <summary>
		/// To speed refresh WaitHintSecondsPerPage, the reading of registry is done once every 60 seconds only.
		/// </summary>
		private static DateTime lastLoadedAt;

		/// <summary>
		/// Minimum Messaging WaitHint hour-glass B/G load in seconds.
		/// </summary>
		private const int MinimumWaitHintSecondsPerPage = 120;

		/// <summary>
		/// Messaging WaitHint hour-glass B/G load in seconds.
		/// </summary>
		private const int DefaultWaitHintSecondsPerPage = 120;

		/// <summary>
		/// OS name of queue, Send Items
		/// </summary>
		private const string QueueFormatOsForSendItems = @"FormatName:Direct=OS:{0}\private$\Faxserver_SendFax";

		/// <summary>
		/// TCP namme of queue, Send Items
		/// </summary>
		private const string QueueFormatTcpForSendItems = @"FormatName:Direct=TCP:{0}\private$\Faxserver_SendFax";

		/// <summary>
		/// Name of the queue for Send Items (local)
		/// </summary>
		private const string LocalQueueFormatForSendItems = @"{0}\private$\Faxserver_SendFax";

		/// <summary>
		/// OS name of queue Delete Faxes
		/// </summary>
		private const string QueueFormatOsForDeleteFaxes = @"FormatName:Direct=OS:{0}\private$\Faxserver_DeletedFax";

		/// <summary>
		/// TCP name of queue Delete Faxes
		/// </summary>
		private const string QueueFormatTcpForDeleteFaxes = @"FormatName:Direct=TCP:{0}\private$\Faxserver_DeletedFax";

		/// <summary>
		/// Name of the queue for Delete Faxes (local)
		/// </summary>
		private const string LocalQueueFormatForDeleteFaxes = @"{0}\private$\Faxserver_DeletedFax";

		/// <summary>
		/// OS name of queue Send Check Items
		/// </summary>
		private const string QueueFormatOsForSendCheck = @"FormatName:Direct=OS:{0}\private$\Faxserver_SendCheck";

		/// <summary>
		/// TCP name of queue Send Check Items
		/// </summary>
		private const string QueueFormatTcpForSendCheck = @"FormatName:Direct=TCP:{0}\private$\Faxserver_SendCheck";

		/// <summary>
		/// Name of the queue for Send Check Items (local)
		/// </summary>
		private const string LocalQueueFormatForSendCheck = @"{0}\private$\Faxserver_SendCheck";

		/// <summary>
		/// Name of the queue for SendInfo (local)
		/// </summary>
		public const string QueueFormatForSendInfos = @"{0}\private$\DocTransport_LocalSend_{1}";

		/// <summary>
		/// Directly formats the name of the send item queue
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <returns></returns>
		internal static string GetSendFaxQueueFormat(DTQueue.QueueBase queueInfo)
		{
			// Picks the address template for the send-fax queue; the caller fills {0} with the
			// server name. "." or this machine's own name selects the plain local path. A name
			// that parses as an IP address selects the direct TCP format. Any other name selects
			// the direct OS format.
			IPAddress ip;
			string Qtemplate = QueueFormatOsForSendItems;

			// The match against the machine name is exact and case-sensitive. A differently cased
			// local name, or the fully qualified local name, falls through to the remote formats.
			if (queueInfo.QueueServerName == "." ||
				 queueInfo.QueueServerName == Environment.MachineName)
			{ Qtemplate = LocalQueueFormatForSendItems; }
			else
			{
				// IPAddress.TryParse accepts both IPv4 and IPv6 text. The parsed address itself is
				// not used; only the success of the parse matters.
				if (IPAddress.TryParse(queueInfo.QueueServerName, out ip)) { Qtemplate = QueueFormatTcpForSendItems; }
				}

			return Qtemplate;
			}

		/// <summary>
		/// Directly formats the name of the delete fax queue
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <returns></returns>
		internal static string GetDeletedFaxQueueFormat(DTQueue.QueueBase queueInfo)
		{
			// Same selection rules as the send-fax queue, applied to the deleted-fax queue.
			IPAddress ip;
			string Qtemplate = QueueFormatOsForDeleteFaxes;

			if (queueInfo.QueueServerName == "." ||
				 queueInfo.QueueServerName == Environment.MachineName)
			{ Qtemplate = LocalQueueFormatForDeleteFaxes; }
			else
			{
				if (IPAddress.TryParse(queueInfo.QueueServerName, out ip)) { Qtemplate = QueueFormatTcpForDeleteFaxes; }
			}

			return Qtemplate;
			}

		/// <summary>
		/// Directly formats the name of the send check queue
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <returns></returns>
		internal static string GetSendCheckQueueFormat(DTQueue.QueueBase queueInfo)
		{
			// Same selection rules as the send-fax queue, applied to the send-check queue.
			IPAddress ip;
			string Qtemplate = QueueFormatOsForSendCheck;

			if (queueInfo.QueueServerName == "." ||
				 queueInfo.QueueServerName == Environment.MachineName)
			{ Qtemplate = LocalQueueFormatForSendCheck; }
			else
			{
				if (IPAddress.TryParse(queueInfo.QueueServerName, out ip)) { Qtemplate = QueueFormatTcpForSendCheck; }
			}

			return Qtemplate;
		}

		/// <summary>
		/// Seconds of wait allowed per page. The registry is read at most once every 60 seconds,
		/// and the cached value is returned in between. Because lastLoadedAt starts at
		/// DateTime.MinValue, the first call always reads the registry.
		/// </summary>
		private static int WaitHintSecondsPerPage
		{
			get
			{
				var elapsed = DateTime.Now - lastLoadedAt;

				if (elapsed > TimeSpan.FromSeconds(60))
				{
					// Falls back to the 120-second default when the value is absent.
					var result = RegistryUtil.GetValue("\\HKLM\\Software\\WelleTec\\DocTransport", "FailSafeSecondsPerPage", DefaultWaitHintSecondsPerPage);

					// The timestamp is updated before the field is assigned, so a reader on
					// another thread can briefly see a fresh timestamp next to the old value.
					lastLoadedAt = DateTime.Now;
					// The value is floored at 120 seconds. A registry value of 30 gives 120, and a
					// value of 300 gives 300. The static fields have no locking, so concurrent
					// callers may each reload the value.
					waitHintSecondsPerPage = (result < MinimumWaitHintSecondsPerPage) ? MinimumWaitHintSecondsPerPage : result;
				}

				return DTSend.waitHintSecondsPerPage;
			}
}

		/// <summary>
		/// Audit block embedded in several messages. Pack = 2, field order and every SizeConst fix
		/// the byte layout shared with the fax server. Adding, reordering or resizing any field
		/// breaks both reading and writing on the other side.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 2)]
		public struct AuditStuff
		{
			/// <summary>
			/// ByValTStr fields are fixed-width buffers. Longer strings are truncated when
			/// marshalled, and one character of each buffer is taken by the terminator.
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
			public string ToContactNum;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 60)]
			public string ToName;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 60)]
			public string ToCompany;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
			public string BillInfo1;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
			public string BillInfo2;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 22)]
			public string SecureCSID;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
			public uint Flags;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
			public uint SubscriberID;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
			public string UniqueID;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 60)]
			public string FromName;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 48)]
			public string SourceServer;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 22)]
			public string UserID;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I8)]
			public long BigSubscriberID;
			/// <summary>
			/// Reserved bytes pad the block to its agreed size. The array must contain exactly 328
			/// bytes when the struct is marshalled.
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 328)]
			public byte[] Reserved328;
		}

		/// <summary>
		/// Send Item Strutcture
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 2)]
		public struct SendItem
		{
			/// <summary>
			/// The layout rules of the audit block apply here too. Byte arrays such as FileNames,
			/// which holds (80 * 2) * 2 = 320 bytes, must match their SizeConst exactly when
			/// marshalled.
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
			public string PhoneNumber;
			/// <summary>
			/// Array of strings
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = (80 * 2) * 2)]
			public byte[] FileNames;
			/// <summary>
			/// Array of ushorts
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
			public ushort[] Resolutions;
			/// <summary>
			/// Per-File Start pages to send (1-based page number)
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
			public ushort[] StartPages;
			/// <summary>
			/// Per-File End pages to send (0=all)
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
			public ushort[] EndPages;
			/// <summary>
			/// RFU
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public ushort StartChannel;
			/// <summary>
			/// 0=background, 1=normal, 2=high
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I2)]
			public short Priority;
			/// <summary>
			/// bit 0 =  FILE is fax   bit 1 = no multiple connect
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public ushort Flags;
			/// <summary>
			/// Struct version
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I2)]
			public short sVersion;
			/// <summary>
			/// Send User Name
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 22)]
			public string UserId;
			/// <summary>
			/// Embedded by value, so the full audit block sits inline at this offset.
			/// </summary>
			public AuditStuff Auditdata;

			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 80)]
			public byte[] Reserved;

			/// <summary>
			/// Delta applied to this Send Request.  (tLessThan = lowest, tEqual = normal, tOver = High).
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I2)]
			public short PriorityDelta;
			/// <summary>
			/// Number of time this event has ben processed
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I2)]
			public short HopCount;
			/// <summary>
			/// Audit GroupID
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 22)]
			public string GroupId;
			/// <summary>
			/// RFU
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = (4 * 4))]
			public byte[] Reserved2;
			/// <summary>
			/// Force CSID for outbound faxes.  Only used if oOutboundCSID is set to csCommand.
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 22)]
			public string CSIDToUse;
			/// <summary>
			/// format string containing any quick headers (ie. this is a quick header, leave info1 blank, etc)
			/// NOTE: data variables can be used in here
			/// NOTE: comma separated format
			/// range        param
			/// 0- 13      to number
			/// 13- 33      to name
			/// 33- 38      to company
			/// 38- 53      toprop1
			/// 53- 68      toprop2
			/// 68- 83      toprop3
			/// 83- 93      account number (was toprop4)
			/// 93- 123     header id (was toprop5)
			/// 123- 253    organizational id
			/// 253- 258    voting code (was faxpri)
			/// 258- 278    email address
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 134)]
			public string QuickHdrFormat;
			/// <summary>
			/// Faxserver generated GUID for completed faxes, DocTransHeaderID to add to a fax
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 24)]
			public string HeaderID;
			/// <summary>
			/// Max minutes to spend sending this fax
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
			public int TimeToExpire;
			/// <summary>
			/// number of RFU
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public ushort EndChannel;
			/// <summary>
			/// our ID of this send event
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
			public string FaxGUID;
		}

		/// <summary>
		/// Local send-progress record. It uses the same Pack = 2 fixed layout, and its field order
		/// and sizes must stay as they are.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 2)]
		public struct SendInfo
		{
			/// <summary>
			/// Name of the file with this structure in it
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 120)]
			public string InfoPktName;
			/// <summary>
			/// sProtoSettingCmdSendFaxFlags_t
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
			public uint Flags;
			/// <summary>
			/// Set by transport for GEO*
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
			public int ID;
			/// <summary>
			/// RFU
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
			public string PhoneNumber;
			/// <summary>
			/// RFU
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 22)]
			public string UserID;
			/// <summary>
			/// CurrentStart chan
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public ushort StartChannel;
			/// <summary>
			/// CurrentNumber chans
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public ushort EndChannel;
			/// <summary>
			/// Inline audit block, as in SendItem.
			/// </summary>
			public AuditStuff Auditdata;
			/// <summary>
			/// #pages to send
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public ushort Pages;
			/// <summary>
			/// #pages actually done
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public ushort PagesDone;
			/// <summary>
			/// ms this call took (or simulated)
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
			public uint Time;
			/// <summary>
			/// to use instead of defined or Rule/Station/Site
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 22)]
			public string CSIDToUse;
			/// <summary>
			/// Strings used to format Quick Headers
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 134)]
			public string QuickHdrFmt;
			/// <summary>
			/// Header ID used to format Quick Headers
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 24)]
			public string HeaderID;
			/// <summary>
			/// MarketLink Account
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 21)]
			public string MLAcct;
			/// <summary>
			/// MarketLink Passcode
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 21)]
			public string MLPasscode;
			/// <summary>
			/// ALL RFU FROM HERE DOWN
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
			public int NumberFilesSpecified;
			/// <summary>
			/// send priority (0-2) PLUS (sendPriorityOverride << 16)
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
			public int Priority;
			/// <summary>
			/// used to print a cover sheet for when attachment is converted to fax
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = (4 * 20))]
			public string FirstFileName;
			/// <summary>
			/// max minutes to spend sending this fax
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
			public int TimeToExpire;
			/// <summary>
			/// destination server
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 48)]
			public string DestServer;
			/// <summary>
			/// AuditGroupID
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 22)]
			public string GroupID;
			/// <summary>
			/// protocol used for delivery
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
			public int Protocol;
			/// <summary>
			/// see two-lines below
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public ushort CmdSendFaxFlags;
			/// <summary>
			/// GUID this send item came from the source server
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 40)]
			public string ServerGuid;
			/// <summary>
			/// name of queue to report progress to
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
			public string QueueName;
			/// <summary>
			/// 255=done, else 0-249 percentage
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
			public int Progress;
			/// <summary>
			/// private mark used by induse tester
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			public byte Marked;
			/// <summary>
			/// Rfu, align
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			public byte Padding;
			/// <summary>
			/// Sets the DialingRule to override
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
			public uint DialingRuleID;
			/// <summary>
			/// GUID used by everyone to identify a unique fax
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
			public string FaxGUID; // defined as RF_MAX_GUID_SIZE+1
		}

		/// <summary>
		/// Status Struct
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 2)]
		public struct Sres
		{
			/// <summary>
			/// Two 16-bit codes with no padding between them, because Pack = 2 applies.
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I2)]
			public short Status;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I2)]
			public short LineStatus;
		};

		/// <summary>
		/// Activity log record built only from fixed-size fields. Every reserved array has to be
		/// filled to its exact SizeConst length before marshalling.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 2)]
		public struct ActivityLogEntry
		{
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			public byte Marked;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			public byte Age;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public ushort EventType;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
			public int ID;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I2)]
			public short Unit;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I2)]
			public short NumPages;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I2)]
			public short BadPages;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I2)]
			public short BoardType;
			/// <summary>
			/// Sres values are embedded by value, so each one adds 4 bytes inline.
			/// </summary>
			public Sres CallResult;
			public Sres FaxResult;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 48)]
			public string RemoteFaxID;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I2)]
			public short FaxOrData;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
			public string PhoneNumber;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
			public string Filename;
			/// <summary>
			/// The timestamp struct comes from DTReceive. Changing its layout shifts every field
			/// after it.
			/// </summary>
			public DTReceive.Systemtime When;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public ushort ElapsedTime;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public ushort GoodPageCount;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 66 * 2)]
			public byte[] Reserved2;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
			public int Progress;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 82 * 2)]
			public byte[] Reserved4;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
			public string TransportType;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
			public uint TransportError;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 22)]
			public byte[] Reserved;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public ushort Flags;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
			public string ANI;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
			public uint[] AOCData;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public ushort ISDNCauseValue;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 96)]
			public string MsgFromTransport;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 229)]
			public ushort[] Reserved3;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 48)]
			public string ServerName;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
			public int RemoteID;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public short Protocol;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
			public short UpdateStats;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 70)]
			public ushort[] Reserved1;

			public AuditStuff Auditdata;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
			public string FaxGUID;
		};

		#region DTSend Queue Stuff.
		/// <summary>
		/// Enqueue a SendItem
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <param name="sendItem"></param>
		public void EnqueueSendItem(ref DTQueue.QueueBase queueInfo, ref DTSend.SendItem sendItem)
		{
			// The label holds the phone number and the local time, which helps to read the queue
			// by hand.
			var timeStampAndFaxGuid = $"Queuing SendItem for {sendItem.PhoneNumber} @ {DateTime.Now}";
			// The send item's FaxGUID is overwritten with the identifier that EnqueueItem returns.
			// That value is what RemoveSendItem later uses to find the message.
			sendItem.FaxGUID = DTQueue.EnqueueItem(GetSendFaxQueueFormat(queueInfo), ref queueInfo, timeStampAndFaxGuid, sendItem, sendItem.Priority);
		}

		/// <summary>
		/// Dequeue a SendItem
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <param name="secondsToWait"></param>
		/// <param name="isAPeek"></param>
		/// <param name="sendItem"></param>
		public void DequeueSendItem(DTQueue.QueueBase queueInfo, int secondsToWait, bool isAPeek, ref DTSend.SendItem sendItem)
		{
			// FaxGUID is replaced by the identifier that DequeueItem returns for the message it
			// read or peeked.
			sendItem.FaxGUID = DTQueue.DequeueItem<DTSend.SendItem>(GetSendFaxQueueFormat(queueInfo), queueInfo, secondsToWait, isAPeek, ref sendItem);
		}

		/// <summary>
		/// Removing a send item
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <param name="sendItem"></param>
		public void RemoveSendItem(DTQueue.QueueBase queueInfo, DTSend.SendItem sendItem)
		{
			// Removal is by message id, taken from FaxGUID. The item must therefore come from
			// EnqueueSendItem or DequeueSendItem, which set that field.
			DTQueue.DequeueItemById(GetSendFaxQueueFormat(queueInfo), queueInfo, sendItem.FaxGUID, false, ref sendItem);
		}

		/// <summary>
		/// Reports how many messages a private queue holds. The primary path reads the "MSMQ Queue"
		/// performance counter on the target machine. If that category is missing, it walks the
		/// queue with a peek cursor instead. Negative results are status codes, not counts: -1
		/// means the cursor walk failed for a reason other than a timeout, -2 means anything thrown
		/// outside that walk (the category lookup, for instance), -3 means no counter instance
		/// exists for the queue, and -4 means the instance has no "Messages in Queue" counter.
		/// Callers must check for values below zero before treating the result as a count.
		/// </summary>
		public static long GetQueueCount(string machine, string queueName)
		{
			// "." and "localhost" become the DNS host name, so the counter instance path built
			// below carries a real machine name rather than an alias.
			if (machine == "." || machine == "localhost")
			{
				machine = Dns.GetHostName();
			}
			else
			{
				// A remote name is resolved to its canonical host name. A name that cannot be
				// resolved throws here, before the try block, so the exception reaches the caller
				// instead of becoming -2.
				var hostEntry = Dns.GetHostEntry(machine);
				if (hostEntry != null)
				{
					machine = hostEntry.HostName;
				}
			}	

			if (machine.Contains("."))
			{
				machine = machine.Substring(0, machine.IndexOf('.'));
			}

			try
			{
				// Listing the categories on a remote machine needs rights there. A failure of that
				// call lands in the outer catch and returns -2.
				var cat = PerformanceCounterCategory.GetCategories(machine).FirstOrDefault(c => c.CategoryName == "MSMQ Queue");

				if (cat == null)
				{
					// Failed!
					var qinfo = new DTQueue.QueueBase() { QueueName = queueName, QueueServerName = machine };
					// The fallback uses the send-fax queue template with queueName as the queue
					// part, except for the send-status queue, which is checked just below. The
					// comparison there ignores case.
					var uid = GetSendFaxQueueFormat(qinfo).Replace("Faxserver_SendFax", queueName);

					if (string.Compare(queueName, "Faxserver_SendStatus", StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						uid = DTStatus.GetSendStatusQueueFormat(qinfo);
					}

					var result = 0;

					try
					{
						using (var queue = DTQueue.GetQueue(uid, ref qinfo))
						{
							var cursor = queue.CreateCursor();
							// The one-millisecond timeout keeps each peek from blocking. An empty
							// queue throws IOTimeout on this first peek, and the catch turns that
							// into a count of zero.
							var message = queue.Peek(TimeSpan.FromMilliseconds(1), cursor, PeekAction.Current);

							if (message != null)
							{
								result = 1;
								// The cursor advances one message per peek. The walk usually ends
								// when a peek times out, which throws IOTimeout, and the catch
								// then returns the count reached so far. The count is a snapshot;
								// messages that arrive or leave during the walk can make it drift.
								while (queue.Peek(TimeSpan.FromMilliseconds(1), cursor, PeekAction.Next) != null)
								{
									result++;
								}
							}
						}
					}
					catch (MessageQueueException mex)
					{
						// A MessageQueueException with any other error code falls through and
						// returns the partial count rather than -1.
						if (mex.MessageQueueErrorCode == MessageQueueErrorCode.IOTimeout)
						{ return result; }
					}
					catch (Exception)
					{
						return -1;
					}

					return result;
				}
				else
				{
					// The instance name takes the form "machine\private$\name", using the short
					// machine name worked out above.
					var queueNamePath = machine + @"\private$\" + queueName;

					if (!cat.InstanceExists(queueNamePath))
					{
						return -3;
					}

					var count = cat.GetCounters(queueNamePath).FirstOrDefault(candidate => string.Compare(candidate.CounterName, "Messages in Queue", StringComparison.OrdinalIgnoreCase) == 0);

					if (count == null)
					{
						// No Count!
						return -4;
					}

					// RawValue is the counter's current value, read as-is with no sampling.
					return count.RawValue;
				}
			}
			catch (Exception)
			{
				// Access denied?
				return -2;
			}
		}

		#endregion

		#region DTSendInfo Queue Stuff

		/// <summary>
		/// Queue a SendInfo (Local Queue Only)
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <param name="sendInfo"></param>
		public void EnqueueSendInfo(ref DTQueue.QueueBase queueInfo, DTSend.SendInfo sendInfo)
		{
			// SendInfo records go only to the per-machine local queue template. Its {1} part
			// depends on what DTQueue fills in.
			var timeStampAndFaxGuid = $"Queuing SendInfo for {sendInfo.FaxGUID} @ {DateTime.Now}";

			// The cast keeps only the low 16 bits of Priority. The field comment describes a base
			// priority plus an override shifted left by 16, so 2 | (1 << 16) = 65538 casts to 2
			// and the override is dropped. FaxGUID also becomes the correlation id, which lets the
			// ById and Peek methods find the record.
			DTQueue.EnqueueItem(QueueFormatForSendInfos, ref queueInfo, timeStampAndFaxGuid, sendInfo, (short)sendInfo.Priority, sendInfo.FaxGUID);
		}

		/// <summary>
		/// Dequeue a SendInfo (Local Only)
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <param name="sendInfo"></param>
		public void DequeueSendInfo(DTQueue.QueueBase queueInfo, ref DTSend.SendInfo sendInfo)
		{
			// Waits at most 1 second and removes the message, since this is not a peek.
			DTQueue.DequeueItem<DTSend.SendInfo>(QueueFormatForSendInfos, queueInfo, 1, false, ref sendInfo);
		}

		/// <summary>
	/// De-queue Send Info
	/// </summary>
	/// <param name="queueInfo"></param>
	/// <param name="faxGuidCorrelationId"></param>
	public void DequeueSendInfoById(DTQueue.QueueBase queueInfo, string faxGuidCorrelationId)
		{
			// The record is removed by correlation id and the payload read back is discarded.
			SendInfo unusableResult = default(SendInfo);
			
			DTQueue.DequeueItemByCorrelationId<DTSend.SendInfo>(QueueFormatForSendInfos, queueInfo, faxGuidCorrelationId, false, ref unusableResult);
		}

		/// <summary>
		/// Peek Send Info
		/// </summary>
		public void PeekSendInfo(DTQueue.QueueBase queueInfo, string faxGuidCorrelationId, ref DTSend.SendInfo sendInfo)
		{
			// With the peek flag set, the record stays in the queue.
			DTQueue.DequeueItemByCorrelationId<DTSend.SendInfo>(QueueFormatForSendInfos, queueInfo, faxGuidCorrelationId, true, ref sendInfo);
		}

		#endregion

		#region DTSendDeletions Queue Stuff

		/// <summary>
		/// Send a GUID for deletion to the fax server
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <param name="faxGuid"></param>
		public void EnqueueDeletedItem(DTQueue.QueueBase queueInfo, string faxGuid)
		{
			var timeStampAndFaxGuid = $"Queuing deletion for {faxGuid} @ {DateTime.Now}";
			// The fax GUID travels as the correlation id so the deletion can be withdrawn later by
			// GUID. The -1 is passed as-is to EnqueueStringWithCorrelationId.
			DTQueue.EnqueueStringWithCorrelationId(GetDeletedFaxQueueFormat(queueInfo), queueInfo, timeStampAndFaxGuid, faxGuid, -1);
		}

		/// <summary>
		/// <see cref="DequeueDeletedItem(DTQueue.QueueBase,bool,ref string)"/>
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <param name="faxGuid"></param>
		public void DequeueDeletedItem(DTQueue.QueueBase queueInfo, string faxGuid)
		{
			// Removes the deletion request whose correlation id equals faxGuid.
			DTQueue.DequeueStringByCorrelationId(GetDeletedFaxQueueFormat(queueInfo), queueInfo, faxGuid, false);
		}

		/// <summary>
		/// Dequeue a GUID for deletion from the fax server (typically from QueueRecordToSendStatus)
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <param name="isAPeek"></param>
		/// <param name="faxGuid"></param>
		public void DequeueDeletedItem(DTQueue.QueueBase queueInfo, bool isAPeek, ref string faxGuid)
		{
			// Waits up to 1 second for the next deletion request, whichever GUID it carries.
			DTQueue.DequeueItem<string>(GetDeletedFaxQueueFormat(queueInfo), queueInfo, 1, isAPeek, ref faxGuid);
		}

		/// <summary>
		/// Dequeue a GUID for deletion from the fax server
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <param name="isAPeek"></param>
		/// <param name="faxGuid"></param>
		public void DequeueDeletedItemByCorrelation(DTQueue.QueueBase queueInfo, bool isAPeek, string faxGuid)
		{
			DTQueue.DequeueStringByCorrelationId(GetDeletedFaxQueueFormat(queueInfo), queueInfo, faxGuid, isAPeek);
		}

		#endregion

		#region DTSendStatusCheck Queue Stuff

		/// <summary>
		/// Queue a SEND STATUS CHECK
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <param name="faxGuid"></param>
		public void EnqueueSendCheck(ref DTQueue.QueueBase queueInfo, string faxGuid)
		{
			// The send check is sent as XML. Whoever reads the queue needs a formatter that knows
			// ChkXmitResult.
			using (var queueSend = DTQueue.GetQueue(GetSendCheckQueueFormat(queueInfo), ref queueInfo))
			{
				queueSend.Formatter = new XmlMessageFormatter(new Type[] { typeof(DTStatus.ChkXmitResult) });
				var item = new DTStatus.ChkXmitResult
				{
					CurrentProgress = (int)DTStatus.ChkXmitStatus.NotStarted
				};
				// The GUID goes both into the payload and into the correlation id below, so
				// RemoveSendCheck can find the message by GUID.
				item.Ale.FaxGUID = faxGuid;

				var temporaryID = $"Queuing send check for {faxGuid} @ {DateTime.Now}";
				// Recoverable messages are written to disk and survive a restart of the queue
				// service.
				var sendMessage = new Message(item) { Label = temporaryID, Recoverable = true, CorrelationId = faxGuid };

				using (sendMessage.AdministrationQueue = DTQueue.GetQueue(DTStatus.GetSendStatusQueueFormat(queueInfo), ref queueInfo))
				{
					// If the message is not received within the 3-hour TimeToBeReceived, a
					// negative acknowledgement is routed to the send-status queue, which is set as
					// the administration queue.
					sendMessage.AcknowledgeType = AcknowledgeTypes.NotAcknowledgeReceive;
					sendMessage.TimeToBeReceived = TimeSpan.FromHours(3);
				}

				queueSend.Send(sendMessage, temporaryID);
			}
		}

		/// <summary>
		/// Dequeue the send status
		/// </summary>
		/// <param name="queueInfo"></param>
		/// <param name="faxGuid"></param>
		public void RemoveSendCheck(DTQueue.QueueBase queueInfo, string faxGuid)
		{
			// Removes the send check whose correlation id equals faxGuid.
			DTQueue.DequeueStringByCorrelationId(GetSendCheckQueueFormat(queueInfo), queueInfo, faxGuid, false);
		}
		#endregion
	}
}
