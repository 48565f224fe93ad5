/*
 * Defines three history record types: print, conversion error and secure docs. Each is built from
 * a main history row, then fetches the single row with the same handle from its own detail table
 * into ChildRow. Their properties read and write columns of that detail row. ToString renders a
 * multi-line summary that starts with the record time. Labels are looked up by key, with English
 * text supplied as the default.
 */
using System;
using System.Data;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
	// This class represents a Print History record.
	public class HistoryPrint : History
	{
		public HistoryPrint(Server ServerConnection, Object Parent, DataRow HistoryRow)
			: base(ServerConnection, Parent, HistoryRow)
		{
			// The handle of the main row is formatted into the query. Exactly one detail row must
			// come back; zero or several rows throw, because the main and detail tables then
			// disagree.
			DataTable prt = SqlFill(String.Format("SELECT * FROM dbo.HistoryPrint WHERE handle = {0}", handle), SqlTable.HistoryPrint);

			if(prt.Rows.Count != 1)
				throw new LorvidexException("Inconsistency in History records");

			ChildRow = prt.Rows[0];
		}

		public int Flags
		{
			get
			{
				return get_intProp(ChildRow, Column.HistoryPrint.Flags);
			}

			set
			{
				set_Prop(ChildRow, Column.HistoryPrint.Flags, value);
			}
		}

		/// <summary>
		/// Print error codes are read as ulong here, while the conversion error record reads its
		/// codes as int.
		/// </summary>
		public ulong Error1
		{
			get
			{
				return get_ulongProp(ChildRow, Column.HistoryPrint.Error1);
			}
			set
			{
				set_Prop(ChildRow, Column.HistoryPrint.Error1, value);
			}
		}

		public ulong Error2
		{
			get
			{
				return get_ulongProp(ChildRow, Column.HistoryPrint.Error2);
			}
			set
			{
				set_Prop(ChildRow, Column.HistoryPrint.Error2, value);
			}
		}

		public int TimeToPrint
		{
			get
			{
				return get_intProp(ChildRow, Column.HistoryPrint.TimeToPrint);
			}
			set
			{
				set_Prop(ChildRow, Column.HistoryPrint.TimeToPrint, value);
			}
		}

		public string PrinterName
		{
			get
			{
				return get_strProp(ChildRow, Column.HistoryPrint.NetPrintID);
			}
			set
			{
				set_Prop(ChildRow, Column.HistoryPrint.NetPrintID, value);
			}
		}

		public string Message
		{
			get
			{
				return get_strProp(ChildRow, Column.HistoryPrint.Msg);
			}
			set
			{
				set_Prop(ChildRow, Column.HistoryPrint.Msg, value);
			}
		}

		public override string ToString()
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			s.Append(Time.ToString("G"));
			s.Append(" ").Append(GetGlobalizedString("HistoryPrint.Title", "Print Record")).Append("\n");

			// The success line appears only when both error codes are zero. TimeToPrint is split
			// into minutes and seconds by integer division, e.g. 125 gives 2 minutes, 5 seconds.
			if ((Error1 == 0)
				&& (Error2 == 0))
			{
				s.Append(String.Format(GetGlobalizedString("HistoryPrint.PrintSuccess", "\tPrinted on printer {0} in {1} minutes, {2} seconds."), PrinterName, System.Convert.ToInt32(TimeToPrint / 60).ToString(), (TimeToPrint % 60).ToString())).Append("\n");
			}

			// The message line is always appended, even when the message is empty.
			s.Append(String.Format("\t{0}", Message)).Append("\n");

			return s.ToString();
		}
	}

	// This class represents records in the HistoryConversionError 
	// table.
	public class HistoryConversionError : History
	{
		public HistoryConversionError(Server ServerConnection, Object Parent, DataRow HistoryRow)
			: base(ServerConnection, Parent, HistoryRow)
		{
			// Same one-row rule as the print record, against the conversion error table.
			DataTable cnv = SqlFill(String.Format("SELECT * FROM dbo.HistoryConversionError WHERE handle = {0}", handle), SqlTable.HistoryConversionError);

			if(cnv.Rows.Count != 1)
				throw new LorvidexException("Inconsistency in History records");

			ChildRow = cnv.Rows[0];
		}

		public string ConversionType
		{
			get
			{
				return get_strProp(ChildRow, Column.HistoryConversionError.ConvType);
			}
			set
			{
				set_Prop(ChildRow, Column.HistoryConversionError.ConvType, value);
			}
		}

		public int Error1
		{
			get
			{
				return get_intProp(ChildRow, Column.HistoryConversionError.Error1);
			}

			set
			{
				set_Prop(ChildRow, Column.HistoryConversionError.Error1, value);
			}
		}

		public int Error2
		{
			get
			{
				return get_intProp(ChildRow, Column.HistoryConversionError.Error2);
			}

			set
			{
				set_Prop(ChildRow, Column.HistoryConversionError.Error2, value);
			}
		}

		public string ErrorMessage
		{
			get
			{
				return get_strProp(ChildRow, Column.HistoryConversionError.ErrorMsg);
			}

			set
			{
				set_Prop(ChildRow, Column.HistoryConversionError.ErrorMsg, value);
			}
		}

		/// <summary>
		/// Message maps to the same ErrorMsg column as ErrorMessage, so setting either one changes
		/// both.
		/// </summary>
		public string Message
		{
			get
			{
				return get_strProp(ChildRow, Column.HistoryConversionError.ErrorMsg);
			}

			set
			{
				set_Prop(ChildRow, Column.HistoryConversionError.ErrorMsg, value);
			}
		}

		public override string ToString()
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder();

			s.Append(Time.ToString("G"));

			// Both branches append the same title; only a non-empty message adds the tabbed second
			// line.
			if (ErrorMessage.Length > 0)
			{
				s.Append(" ").Append(GetGlobalizedString("HistoryConversionError.Title", "Conversion Error Record")).Append("\n");
				s.Append("\t").Append(ErrorMessage).Append("\n");
			}
			else
				s.Append(" ").Append(GetGlobalizedString("HistoryConversionError.Title", "Conversion Error Record")).Append("\n");

			return s.ToString();
		}
	}

	// This class represents records in the HistorySecureDocs 
	// table.
	public class HistorySecureDocs : History
	{
		public HistorySecureDocs(Server ServerConnection, Object Parent, DataRow HistoryRow)
			: base(ServerConnection, Parent, HistoryRow)
		{
			// Same one-row rule, against the secure docs table.
			DataTable sec = SqlFill(String.Format("SELECT * FROM dbo.HistorySecureDocs WHERE handle = {0}", handle), SqlTable.HistorySecureDocs);

			if (sec.Rows.Count != 1)
				throw new LorvidexException("Inconsistency in History records");

			ChildRow = sec.Rows[0];
		}

		public int Flags
		{
			get
			{
				return get_intProp(ChildRow, Column.HistorySecureDocs.Flags);
			}

			set
			{
				set_Prop(ChildRow, Column.HistorySecureDocs.Flags, value);
			}
		}

		public string SMTPSender
		{
			get
			{
				return get_strProp(ChildRow, Column.HistorySecureDocs.SMTPSender);
			}
			set
			{
				set_Prop(ChildRow, Column.HistorySecureDocs.SMTPSender, value);
			}
		}

		public string SMTPHost
		{
			get
			{
				return get_strProp(ChildRow, Column.HistorySecureDocs.SMTPHost);
			}
			set
			{
				set_Prop(ChildRow, Column.HistorySecureDocs.SMTPHost, value);
			}
		}

		public string RemoteIP
		{
			get
			{
				return get_strProp(ChildRow, Column.HistorySecureDocs.RemoteIP);
			}
			set
			{
				set_Prop(ChildRow, Column.HistorySecureDocs.RemoteIP, value);
			}
		}

		public string UserAgent
		{
			get
			{
				return get_strProp(ChildRow, Column.HistorySecureDocs.UserAgent);
			}
			set
			{
				set_Prop(ChildRow, Column.HistorySecureDocs.UserAgent, value);
			}
		}

		public string CurrentStatus
		{
			get
			{
				return get_strProp(ChildRow, Column.HistorySecureDocs.CurrentStatus);
			}
			set
			{
				set_Prop(ChildRow, Column.HistorySecureDocs.CurrentStatus, value);
			}
		}

		public string ExtendStatus
		{
			get
			{
				return get_strProp(ChildRow, Column.HistorySecureDocs.ExtendStatus);
			}
			set
			{
				set_Prop(ChildRow, Column.HistorySecureDocs.ExtendStatus, value);
			}
		}

		public int TermStat
		{
			get
			{
				return get_intProp(ChildRow, Column.HistorySecureDocs.TermStat);
			}
			set
			{
				set_Prop(ChildRow, Column.HistorySecureDocs.TermStat, value);
			}
		}

		public override string ToString()
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder();

			s.Append(Time.ToString("G"));
			s.Append(" ").Append(GetGlobalizedString("HistorySecureDocs.Title", "Secure Docs Record")).Append("\n");
			s.Append(String.Format(GetGlobalizedString("HistorySecureDocs.From", "\tFrom: {0}"), SMTPSender)).Append("\n");
			s.Append(String.Format(GetGlobalizedString("HistorySecureDocs.Host", "\tVia: {0}"), SMTPHost)).Append("\n");

			// The remote IP and user agent lines are optional and appear only when non-empty.
			if (RemoteIP != null && RemoteIP.Length > 0)
				s.Append(String.Format(GetGlobalizedString("HistorySecureDocs.RemoteIP", "\tSecure Docs remote IP: {0}"), RemoteIP)).Append("\n");

			if (UserAgent != null && UserAgent.Length > 0)
				s.Append(String.Format(GetGlobalizedString("HistorySecureDocs.UserAgent", "\tSecure Docs user agent: {0}"), UserAgent)).Append("\n");

			// Codes above 20000 are shown with 20000 subtracted. For example, 20404 prints as 404,
			// while 500 and 20000 print unchanged.
			s.Append(String.Format(GetGlobalizedString("HistorySecureDocs.Result", "\tResulting status code {0}: {1}"), (TermStat > 20000) ? TermStat - 20000 : TermStat, CurrentStatus)).Append("\n");

			// Extended status, when present, gets its own line prefixed with ">>".
			if (ExtendStatus != null && ExtendStatus.Length > 0)
				s.Append(String.Format(GetGlobalizedString("HistorySecureDocs.ExtendStatus", "\t>>{0}"), ExtendStatus)).Append("\n");

			return s.ToString();
		}
	}
}
