/*
 * Wraps one generic history entry whose text comes from a template chosen by its type code. The
 * constructor loads the single generic-table row by the base entry's handle into ChildRow, then
 * picks a short title and a detail template from the GenType column. The detail template is
 * expanded on each read of DetailMessage, replacing escape pairs and tilde codes with row values:
 * the error code, the user, and eight numbers and six strings that are read once and then cached.
 * ToString joins the time, the short title and the expanded detail.
 */
using System;
using System.Text;
using System.Data;
using System.Text;

namespace WelleTec.Api.Client
{
	public class HistoryGeneric : History
	{
		/// <summary>
		/// Holds the unexpanded detail template set by the constructor; DetailMessage expands it on
		/// every read.
		/// </summary>
		string m_detailMsg;
		string m_shortMsg;
		/// <summary>
		/// Lazy caches behind Numbers and Strings. They stay null until first read, and once filled
		/// they are returned as is.
		/// </summary>
		int[]     m_numbers;
		string[]  m_strings;
	
	
		public HistoryGeneric(Server ServerConnection, object Parent, DataRow HistoryRow) : base(ServerConnection, Parent, HistoryRow)  
		{
			// Needs handle from the base constructor. A row count other than one throws before
			// GenType is read.
			DataTable HistoryTable = SqlFill("SELECT * FROM dbo.HistoryGeneric WHERE handle = " + handle, WelleTec.Api.Common.SqlTable.HistoryGeneric);
			if (HistoryTable.Rows.Count != 1)
				throw new LorvidexException("Inconsistency in History records");

			ChildRow = HistoryTable.Rows[0];

			// Convert.ToInt32 reads the raw column value. Every case, including default, assigns
			// both message fields.
			switch ( Convert.ToInt32( ChildRow["GenType"] ) )
			{
				case WelleTec.Api.Common.Handles.HISTORY_GENERIC_VIEW_RECORD:
					m_shortMsg = GetHistoryMessage("100.ShortMsg", "View Record");
					m_detailMsg = GetHistoryMessage("100.DetailMsg", "\tViewed by: ~u");
					break;
				case WelleTec.Api.Common.Handles.HISTORY_GENERIC_FORWARD_RECORD:
					m_shortMsg  = GetHistoryMessage("101.ShortMsg", "Forward Record");
					m_detailMsg = GetHistoryMessage("101.DetailMsg", "\tForwarded by:  ~u");
					break;
				case WelleTec.Api.Common.Handles.HISTORY_GENERIC_COMBINE_RECORD:
					m_shortMsg  = GetHistoryMessage("102.ShortMsg", "Combine Record");
					m_detailMsg = GetHistoryMessage("102.DetailMsg", "\tCombined by:  ~u\n\tPages:  ~d1 - ~d2");
					break;
				case WelleTec.Api.Common.Handles.HISTORY_GENERIC_SPLIT_RECORD:
					m_shortMsg  = GetHistoryMessage("103.ShortMsg", "Split Record");
					m_detailMsg = GetHistoryMessage("103.DetailMsg", "\tSplit by:  ~u\n\tPages: ~d1 - ~d2");
					break;
				case WelleTec.Api.Common.Handles.HISTORY_GENERIC_SMS:
					m_shortMsg  = GetHistoryMessage("104.ShortMsg", "SMS");
					m_detailMsg = GetHistoryMessage("104.DetailMsg", "\tSMS Transaction:\n\tMessage From SMS Transport=~s1\n\tUser=~u");
					break;
					case WelleTec.Api.Common.Handles.HISTORY_GENERIC_FOIP:
					m_shortMsg  = GetHistoryMessage("105.ShortMsg", "FoIP");
					m_detailMsg = GetHistoryMessage("105.DetailMsg", "\tFoIP Transaction:\n\tMessage From  Transport=~s1\n\tUser=~u");
					break;
					case WelleTec.Api.Common.Handles.HISTORY_GENERIC_EDOCS_CONNECTOR:
					m_shortMsg  = GetHistoryMessage("109.ShortMsg", "eDocs Connector");
					m_detailMsg = GetHistoryMessage("109.DetailMsg", "\tFax exported to eDocs.\n\tUser=~u");
					break;
				case WelleTec.Api.Common.Handles.HISTORY_GENERIC_SCHEDULER_RECORD:
					m_shortMsg = GetHistoryMessage("110.ShortMsg", "Scheduling Record");
					m_detailMsg = GetHistoryMessage("110.DetailMsg", "\tFax failed due to scheduling error: ~s1");
					break;
				case WelleTec.Api.Common.Handles.HISTORY_GENERIC_GATEWAY_ROUTED_RECORD:
					m_shortMsg = GetHistoryMessage("111.ShortMsg", "Gateway Routed Record");
					m_detailMsg = GetHistoryMessage("111.DetailMsg", "\tFax routed via ~s1 to ~s2");
					break;
				case WelleTec.Api.Common.Handles.HISTORY_GENERIC_GATEWAY_FAILED_RECORD:
					m_shortMsg = GetHistoryMessage("112.ShortMsg", "Gateway Routed Record");
					m_detailMsg = GetHistoryMessage("112.DetailMsg", "\tFailed to route fax via ~s1 to ~s2");
					break;
				case WelleTec.Api.Common.Handles.HISTORY_GENERIC_ANNOTATE_GRAPHIC_RECORD:
					m_shortMsg = GetHistoryMessage("113.ShortMsg", "Annotate Record");
					m_detailMsg = GetHistoryMessage("113.DetailMsg", "\tPage ~d1 graphic annotation by: ~u");
					break;
                    case WelleTec.Api.Common.Handles.HISTORY_GENERIC_ANNOTATE_TEXT_RECORD:
					m_shortMsg = GetHistoryMessage("114.ShortMsg", "Annotate Record");
					m_detailMsg = GetHistoryMessage("114.DetailMsg", "\tPage ~d1 text or solid graphic annotation by: ~u");
					break;
					case WelleTec.Api.Common.Handles.HISTORY_GENERIC_IMPORT_RECORD:
					m_shortMsg = GetHistoryMessage("115.ShortMsg", "Import Record");
					m_detailMsg = GetHistoryMessage("115.DetailMsg", "\tFax Imported");
					break;
				// Unknown codes get fixed English text that includes the raw value. For example,
				// GenType 999 gives "An invalid Generic History type '999' was specified." This
				// text contains no backslash or tilde, so it expands unchanged.
				default:
					m_shortMsg = "Invalid Generic Type";
					m_detailMsg = "An invalid Generic History type '" + ChildRow["GenType"].ToString() + "' was specified.";
					break;
			}
		}

		public int GenericType
		{
			get { return ApiBaseRow.get_intProp(ChildRow , WelleTec.Api.Common.SqlColumn.GenType); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.GenType, value); }
		}

		public string UserID
		{
			get { return ApiBaseRow.get_strProp(ChildRow , WelleTec.Api.Common.SqlColumn.UserID); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.UserID, value); }
		}

		public int ErrCode
		{
			get { return ApiBaseRow.get_intProp(ChildRow , WelleTec.Api.Common.SqlColumn.ErrCode); }
			set { set_Prop(ChildRow, WelleTec.Api.Common.SqlColumn.ErrCode, value); }
		}

		/// <summary>
		/// Holds eight values taken from the Number1 to Number8 columns in order, so index 0 is
		/// Number1 and the template code ~d1 reads index 0.
		/// </summary>
		public int[] Numbers
		{
			get 
			{
				if (m_numbers == null)
				{
					m_numbers = new int[8];
					m_numbers[0] = ApiBaseRow.get_intProp(ChildRow , WelleTec.Api.Common.SqlColumn.Number1);
					m_numbers[1] = ApiBaseRow.get_intProp(ChildRow , WelleTec.Api.Common.SqlColumn.Number2);
					m_numbers[2] = ApiBaseRow.get_intProp(ChildRow , WelleTec.Api.Common.SqlColumn.Number3);
					m_numbers[3] = ApiBaseRow.get_intProp(ChildRow , WelleTec.Api.Common.SqlColumn.Number4);
					m_numbers[4] = ApiBaseRow.get_intProp(ChildRow , WelleTec.Api.Common.SqlColumn.Number5);
					m_numbers[5] = ApiBaseRow.get_intProp(ChildRow , WelleTec.Api.Common.SqlColumn.Number6);
					m_numbers[6] = ApiBaseRow.get_intProp(ChildRow , WelleTec.Api.Common.SqlColumn.Number7);
					m_numbers[7] = ApiBaseRow.get_intProp(ChildRow , WelleTec.Api.Common.SqlColumn.Number8);
				}
				return m_numbers;
			}
			// Writes elements 0 to 7 to their columns, so the array must hold at least eight
			// values; any extra ones are ignored.
			set
			{ 
				set_Prop( ChildRow , WelleTec.Api.Common.SqlColumn.Number1 , value[0]);
				set_Prop( ChildRow , WelleTec.Api.Common.SqlColumn.Number2, value[1]);
				set_Prop(ChildRow , WelleTec.Api.Common.SqlColumn.Number3 , value[2]);
				set_Prop( ChildRow , WelleTec.Api.Common.SqlColumn.Number4 , value[3]);
				set_Prop( ChildRow , WelleTec.Api.Common.SqlColumn.Number5 , value[4]);
				set_Prop(ChildRow , WelleTec.Api.Common.SqlColumn.Number6 , value[5]);
				set_Prop( ChildRow , WelleTec.Api.Common.SqlColumn.Number7 , value[6]);
				set_Prop( ChildRow , WelleTec.Api.Common.SqlColumn.Number8 , value[7]);
			}
		}

		/// <summary>
		/// Holds six values from String1 to String6 in order and is read once, like Numbers; ~s1
		/// maps to index 0.
		/// </summary>
		public string[] Strings
		{
			get 
			{
				if (m_strings == null)
				{
					m_strings = new string[6];
					m_strings[0] = ApiBaseRow.get_strProp(ChildRow , WelleTec.Api.Common.SqlColumn.String1);
					m_strings[1] = ApiBaseRow.get_strProp(ChildRow , WelleTec.Api.Common.SqlColumn.String2);
					m_strings[2] = ApiBaseRow.get_strProp(ChildRow , WelleTec.Api.Common.SqlColumn.String3);
					m_strings[3] = ApiBaseRow.get_strProp(ChildRow , WelleTec.Api.Common.SqlColumn.String4);
					m_strings[4] = ApiBaseRow.get_strProp(ChildRow , WelleTec.Api.Common.SqlColumn.String5);
					m_strings[5] = ApiBaseRow.get_strProp(ChildRow , WelleTec.Api.Common.SqlColumn.String6);
				}
				return m_strings;
			}
			set
			{
				set_Prop(ChildRow , WelleTec.Api.Common.SqlColumn.String1 , value[0]);
				set_Prop(ChildRow , WelleTec.Api.Common.SqlColumn.String2 , value[1]);
				set_Prop(ChildRow , WelleTec.Api.Common.SqlColumn.String3 , value[2]);
				set_Prop(ChildRow , WelleTec.Api.Common.SqlColumn.String4 , value[3]);
				set_Prop(ChildRow , WelleTec.Api.Common.SqlColumn.String5 , value[4]);
				set_Prop(ChildRow , WelleTec.Api.Common.SqlColumn.String6 , value[5]);
			}
		}

		public string ShortMessage
		{
			get
			{
				return m_shortMsg;
			}
		}

		/// <summary>
		/// Re-expanded on every read, so it picks up the current ErrCode and UserID, while numbers
		/// and strings come from the cache.
		/// </summary>
		public string DetailMessage
		{
			get
			{
				return GetHistoryItemDetails(m_detailMsg);
			}
		}

		/// <summary>
		/// Scans the template left to right with index i, copying plain characters and replacing
		/// two kinds of sequence. The first is a literal backslash followed by r-backslash-n, n, t
		/// or a second backslash. The second is a tilde code. For example, "Pages: ~d1 - ~d2" with
		/// Number1 3 and Number2 7 yields "Pages: 3 - 7".
		/// </summary>
		string GetHistoryItemDetails(string detailMsg)
		{
			int i = 0;
			StringBuilder s = new StringBuilder();
			bool Repeat = true;

			// A null template throws instead of returning an empty string.
			if (detailMsg == null)
			{
				throw new LorvidexException("Invalid Detail Message passed to GetHistoryItemDetails");
			}

			do
			{
				if (detailMsg[i] == '\\')
				{
					// The four-character text backslash-r-backslash-n and the two-character
					// backslash-n both become a CRLF pair, so either form gives the same line
					// break.
					if (detailMsg[i + 1] == 'r' && detailMsg[i + 2] == '\\' && detailMsg[i + 3] == 'n')
					{
						s.Append("\r\n");
						i += 4;
					}
					else if (detailMsg[i + 1] == 'n')
					{
						s.Append("\r\n");
						i += 2;
					}
					else if (detailMsg[i + 1] == 't')
					{
						s.Append("\t");
						i += 2;
					}
					else if (detailMsg[i + 1] == '\\')
					{
						s.Append("\\");
						i += 2;
					}
					else
					{
						// A backslash followed by any other character is kept, and only the
						// backslash is consumed, so the next character is copied on the following
						// pass.
						s.Append("\\");
						i++;
					}
				}
				else if (detailMsg[i] == '~')
				{
					// Each recognised code advances i past itself. An unrecognised backslash or
					// tilde sequence is copied through one character at a time.
					if (detailMsg[i + 1] == 'e' && detailMsg[i + 2] == 'c')
					{
						s.Append(ErrCode.ToString());
						i += 3;
					}
					else if (detailMsg[i + 1] == 'e' && detailMsg[i + 2] == 's')
					{
						// For ~es, RFApi32.RFaxStringRFaxErr is asked to fill a 32-character
						// buffer from ErrCode cast to uint, and whatever the buffer then holds is
						// appended.
						StringBuilder s2 = new StringBuilder(32);
						
						WelleTec.Api.Common.RFApi32.RFaxStringRFaxErr((uint)ErrCode, s2, 32);
						s.Append(s2.ToString());
						i += 3;
					}
					else if (detailMsg[i + 1] == 'u')
					{
						s.Append(UserID);
						i += 2;
					}
					else if (detailMsg[i + 1] != '\0' && Char.IsDigit(detailMsg[i + 2]))
					{
						// A single digit N after d or s selects field N-1. The limits 7 and 5
						// match the eight numbers and six strings, so ~d8 reads Number8, while ~d9
						// or ~d0 fall to the else branch.
						int MaxNumericFields = 7;
						int MaxStringFields = 5;
						int index = int.Parse(detailMsg[i + 2].ToString()) - 1;

						if (detailMsg[i + 1] == 'd' && index <= MaxNumericFields && index >= 0)
						{
							s.Append(Numbers[index].ToString());
							i += 3;
						}
						else if (detailMsg[i + 1] == 's' && index <= MaxStringFields && index >= 0)
						{
							s.Append(Strings[index].ToString());
							i += 3;
						}
						else
						{
							// An out-of-range code such as ~s7 emits only the tilde. The letter
							// and digit are then copied as plain text, so ~s7 comes out unchanged.
							s.Append("~");
							i++;
						}
					}
					else
					{
						s.Append("~");
						i++;
					}
				}
				else
				{
					s.Append(detailMsg[i].ToString());
					i++;
				}

				// Every branch advances i by at least one, and the loop ends once i reaches the
				// template length.
				if (i == detailMsg.Length)
				{
					Repeat = false;
				}
			} while (Repeat);
			return s.ToString();
		}

		public override string ToString()
		{
			StringBuilder s = new StringBuilder().Append(Time.ToString("G"));
			s.Append(" ").Append(this.ShortMessage).Append("\n");
			s.Append(this.DetailMessage).Append("\n");

			return s.ToString();
		}
	}
}
