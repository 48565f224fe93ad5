/*
 * Holds one printer's settings as a database row, tells which print options a printer type
 * supports, and builds print requests. The printer's properties read and write columns of the row
 * held by the base class. HasCapability decides support from PrinterType alone. CreateRequest
 * starts a PrintRequest from the printer's stored default size and source tray.
 * ConvertAccountCodeToBytes is static and packs a decimal account code into a fixed 8-byte array,
 * one digit per nibble.
 */
using System.Data;
using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;

namespace WelleTec.Api.Client
{
	//=========================================================================
	/**
		A printer in the system. This class is used to read and modify printer settings,
		query printer capabilities and create print requests.
	 */
	public class Printer : ApiBaseRow
	{
		//=========================================================================
		internal Printer(Server ServerConnection, object Parent) : base(ServerConnection, Parent)
		{
		}
		//=========================================================================
		internal Printer(Server ServerConnection, object Parent, DataRow PrinterRow) : base(ServerConnection, Parent, PrinterRow)
		{
		}
		//=========================================================================
		/**
			Type of printer.
		 */
		public PRINTERTYPE PrinterType
		{
			// A DBNull column reads as PRINTERTYPE_T30, so a printer whose type was never stored
			// behaves as a T30 in HasCapability. The setter stores the value as Int16, and the
			// getter converts it back through Int16.
			get { return (m_row[SqlColumn.PrinterType.ToString()] != System.DBNull.Value ? (PRINTERTYPE)System.Convert.ToInt16(m_row[SqlColumn.PrinterType.ToString()]) : PRINTERTYPE.PRINTERTYPE_T30); }
			set { m_row[SqlColumn.PrinterType.ToString()] = System.Convert.ToInt16(value); }
		}

		/// <summary>
		/// CreateRequest casts this number straight to PrintRequest.ESize, so 0 gives Default and 3
		/// gives A4. A number outside that enum becomes an unnamed ESize value rather than an
		/// error.
		/// </summary>
		public int DefaultSize
		{
			get { return get_shortProp(SqlColumn.DefSize); }			
			set { set_Prop(SqlColumn.DefSize, value); }
		}
		/// <summary>
		/// CreateRequest casts this number to PrintRequest.ESourceTray, so 2 gives LowerTray.
		/// Out-of-range numbers are not rejected.
		/// </summary>
		public int DefaultSource
		{
			get { return get_shortProp(SqlColumn.DefSource); }			
			set { set_Prop(SqlColumn.DefSource, value); }
		}
		public string PrinterID
		{
			get { return get_strProp(SqlColumn.NetPrintID); }			
			set { set_Prop(SqlColumn.NetPrintID, value); }
		}

		public enum Capability
		{
			Duplex, OutputBin, Account, Pin, Staple
		}
		/// <summary>
		/// The answer depends only on PrinterType, not on anything reported by the device. For
		/// example, a PRINTERTYPE_EADV printer supports Duplex, OutputBin, Pin and Account but not
		/// Staple. PRINTERTYPE_ICPT30 is the only type that supports all five capabilities.
		/// </summary>
		public bool HasCapability(Capability c)
		{
			switch (PrinterType)
			{
				case PRINTERTYPE.PRINTERTYPE_T30:
				case PRINTERTYPE.PRINTERTYPE_T32:
				case PRINTERTYPE.PRINTERTYPE_EPS:
					// These three types support duplex and nothing else.
					return c == Capability.Duplex;
				case PRINTERTYPE.PRINTERTYPE_LASER:
				case PRINTERTYPE.PRINTERTYPE_POSTSCRIPT:
				case PRINTERTYPE.PRINTERTYPE_PCL5:
				case PRINTERTYPE.PRINTERTYPE_PCL6:
				case PRINTERTYPE.PRINTERTYPE_ELASER:
				case PRINTERTYPE.PRINTERTYPE_EPOSTSCRIPT:
				case PRINTERTYPE.PRINTERTYPE_EWIN:
				case PRINTERTYPE.PRINTERTYPE_PS1:
				case PRINTERTYPE.PRINTERTYPE_PS2:
				case PRINTERTYPE.PRINTERTYPE_PS3:
					return c == Capability.Duplex ||
						c == Capability.Staple ||
						c == Capability.OutputBin ||
						c == Capability.Pin;
				case PRINTERTYPE.PRINTERTYPE_ICPT30:
					return c == Capability.Duplex ||
						c == Capability.Staple ||
						c == Capability.Account ||
						c == Capability.OutputBin ||
						c == Capability.Pin;
				case PRINTERTYPE.PRINTERTYPE_EADV:
					return c == Capability.Duplex ||
						c == Capability.OutputBin ||
						c == Capability.Pin ||
						c == Capability.Account;
				case PRINTERTYPE.PRINTERTYPE_ONS:
				case PRINTERTYPE.PRINTERTYPE_ONS_PCL5:
				case PRINTERTYPE.PRINTERTYPE_ONS_PS:
					return c == Capability.Duplex ||
						c == Capability.OutputBin ||
						c == Capability.Staple;
			}

			// Any printer type not named in a case supports no capability at all, including
			// Duplex.
			return false;
		}
		//=========================================================================
		public class PrintRequest
		{
			public enum EPageSelection
			{
				NoBodyPages,
				AllBodyPages,
				Range,
			}

			public enum EPriority
			{
				Normal,
				Low,
				High
			}

			public enum EQuality
			{
				High,
				Medium,
				Low
			}

			public enum ESize
			{
				Default,
				Letter,
				Legal,
				A4,
				LetterLegal,
				A4Legal
			}

			public enum EDuplexing
			{
				Default,
				SingleSided,
				LongEdgeBinding,
				ShortEdgeBinding
			}

			public enum EOutputTray
			{
				Default,
				UpperTray,
				LowerTray,
				FinisherStapler,
				MailBox
			}

			public enum ESourceTray
			{
				Default,
				UpperTray,
				LowerTray,
				ManualTray,
				MPTray,
				HighCapacityBin
			}

			/// <summary>
			/// Every property of PrintRequest is a plain field with no checks. Nothing here tests a
			/// setting such as Staple or AccountCode against the printer's HasCapability result.
			/// </summary>
			private Printer m_printer;
			public Printer Printer { get {return m_printer;} set {m_printer = value;} }

			private EPageSelection m_pageSelection;
			public EPageSelection PageSelection { get {return m_pageSelection;} set {m_pageSelection = value;} }

			private int m_startPage;
			public int StartPage { get {return m_startPage;} set {m_startPage = value;} }

			private int m_endPage;
			public int EndPage { get {return m_endPage;} set {m_endPage = value;} }

			private bool m_sentCoverSheet;
			public bool SentCoverSheet { get {return m_sentCoverSheet;} set {m_sentCoverSheet = value;} }

			private EPriority m_priority;
			public EPriority Priority { get {return m_priority;} set {m_priority = value;} }

			private string m_accountCode;
			public string AccountCode { get {return m_accountCode;} set {m_accountCode = value;} }

			private int m_securityPin;
			public int SecurityPin { get {return m_securityPin;} set {m_securityPin = value;} }

			private ESize m_size;
			public ESize Size { get {return m_size;} set {m_size = value;} }

			private EQuality m_quality;
			public EQuality Quality { get {return m_quality;} set {m_quality = value;} }

			private bool m_staple;
			public bool Staple { get {return m_staple;} set {m_staple = value;} }

			private int m_copies;
			public int Copies { get {return m_copies;} set {m_copies = value;} }

			private bool m_collate;
			public bool Collate { get {return m_collate;} set {m_collate = value;} }

			private EDuplexing m_duplexing;
			public EDuplexing Duplexing { get {return m_duplexing;} set {m_duplexing = value;} }

			private EOutputTray m_outputTray;
			public EOutputTray OutputTray { get {return m_outputTray;} set {m_outputTray = value;} }

			private int m_mailBoxNumber;
			public int MailBoxNumber { get {return m_mailBoxNumber;} set {m_mailBoxNumber = value;} }

			private ESourceTray m_sourceTray ;
			public ESourceTray SourceTray { get {return m_sourceTray;} set {m_sourceTray = value;} }

			private bool m_noAutoScale;
			public bool NoAutoScale { get {return m_noAutoScale;} set {m_noAutoScale = value;} }

		}

		/// <summary>
		/// Only Printer, Size and SourceTray are seeded. Every other field keeps its default value:
		/// Copies is 0, PageSelection is NoBodyPages, Priority is Normal, Quality is High, and
		/// Duplexing and OutputTray are Default.
		/// </summary>
		public PrintRequest CreateRequest()
		{
			return new PrintRequest()
				{
					Printer = this, 
					Size = (PrintRequest.ESize)DefaultSize,
					SourceTray = (PrintRequest.ESourceTray)DefaultSource
				};
		}

		/// <summary>
		/// Packs decimal digits two per byte, with the first digit of each pair in the high nibble.
		/// The string is walked from the end, but each digit's position comes from its index. For
		/// example, "1234" gives {0x12, 0x34, 0, 0, 0, 0, 0, 0}, and "123" gives {0x12, 0x30, 0,
		/// ...}. A non-digit character throws FormatException. More than 16 characters throws
		/// IndexOutOfRangeException. A null string throws NullReferenceException.
		/// </summary>
		public static byte[] ConvertAccountCodeToBytes(string strAccountCode)
		{
			byte[] abAccountCode = new byte[8];

			for(int i = strAccountCode.Length - 1; i >= 0; i--)
			{
				byte digit = byte.Parse(strAccountCode[i].ToString());
				// An odd index fills the low nibble of byte i/2, and an even index shifts the
				// digit into the high nibble. The OR combines the two digits of a pair regardless
				// of the order they are visited in.
				if(i % 2 > 0)
				{
					abAccountCode[i/2] |= byte.Parse(digit.ToString());
				}
				else
				{
					abAccountCode[i/2] |= byte.Parse((digit << 4).ToString());
				}
			}
			return abAccountCode;
		}

	}
}
