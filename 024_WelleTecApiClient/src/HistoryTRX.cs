/*
 * Wraps one fax transmission history entry: the base History row plus a matching row of
 * dbo.HistoryTRX, which the constructor loads into ChildRow and which every property then reads
 * and writes column by column. TransmissionStatus turns the stored result codes into a localized
 * message, and BoardType decides which codes it decodes: GammaErr for one board family, TermStat
 * remapped through a table for the other, and HangupStatus in every remaining case. ToString
 * builds a multi-line report from the same properties and the owning Document, calling
 * TransmissionStatus for its result line. Message text comes from keyed GetGlobalizedString
 * lookups, each given an English default.
 */
using System;
using System.Text;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// Adds the transmission-specific columns to History; every property below goes through
	/// ChildRow, so an instance is only usable once the constructor has found its child row.
	/// </summary>
	public class HistoryTRX : History
	{
		/// <summary>
		/// ServerConnection, Parent and HistoryRow go straight to the base constructor; the child
		/// query runs afterwards and relies on handle already holding the key of the base history
		/// row.
		/// </summary>
		public HistoryTRX(Server ServerConnection, object Parent, System.Data.DataRow HistoryRow)
			: base(ServerConnection, Parent, HistoryRow)
		{
			// The handle value is appended to the SQL text as it is, and SqlFill returns the
			// matching rows as a DataTable tagged with SqlTable.HistoryTRX.
			System.Data.DataTable t =
				SqlFill("SELECT * FROM dbo.HistoryTRX WHERE handle = " + handle, SqlTable.HistoryTRX);
			// Exactly one child row must exist per history entry: zero rows and duplicate rows
			// both throw, so an instance is never built with a missing or ambiguous ChildRow.
			if (t.Rows.Count != 1)
				throw new LorvidexException("Inconsistency in History records");

			// ChildRow is kept for the lifetime of the object, and all getters and setters below
			// work on this row rather than on the base HistoryRow.
			ChildRow = t.Rows[0];
		}

		/// <summary>
		/// Treated as a count of seconds: ToString splits it into whole minutes and remaining
		/// seconds.
		/// </summary>
		public int ElapsedTime
		{
			get
			{
				// Reads go through the static ApiBaseRow helpers and writes through set_Prop, both
				// on the same ChildRow, so a value set here is what the next get returns from that
				// row.
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.ElapsedTime);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.ElapsedTime, value);
			}
		}

		/// <summary>
		/// Decoded by TransmissionStatus only when neither the GammaLink path nor the BrookTrout
		/// path returns first, and printed as the raw code in ToString for board types other than
		/// those two.
		/// </summary>
		public int HangupStatus
		{
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.HangupStatus);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.HangupStatus, value);
			}
		}

		public int BadPageCount
		{
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.BadPageCount);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.BadPageCount, value);
			}
		}

		/// <summary>
		/// Printed in ToString together with RemoteServer when the USED_REMOTE_CHANNEL flag is set,
		/// and on its own otherwise.
		/// </summary>
		public int ChannelUsed
		{
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.ChannelUsed);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.ChannelUsed, value);
			}
		}

		public int Disposition
		{
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.Disposition);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.Disposition, value);
			}
		}

		/// <summary>
		/// Input of the BrookTrout path in TransmissionStatus, where it is translated through a
		/// lookup table; the unknown-status messages of both final switches quote this raw value
		/// rather than the translated one.
		/// </summary>
		public int TermStat
		{
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.TermStat);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.TermStat, value);
			}
		}

		/// <summary>
		/// Shown in ToString on the received-from line for received faxes and as the last field of
		/// the sent-to block otherwise.
		/// </summary>
		public string RemoteID
		{
			get
			{
				return ApiBaseRow.get_strProp(ChildRow, SqlColumn.RemoteID);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.RemoteID, value);
			}
		}

		/// <summary>Fax board families of BoardType.</summary>
		public enum BoardModel { GAMMALINK = 1, BROOKTROUT = 2 }

		/// <summary>
		/// Compared against the BoardModel values to choose how TransmissionStatus decodes the
		/// result and which raw codes ToString prints beside it; any other value falls through to
		/// the HangupStatus decoding.
		/// </summary>
		public int BoardType
		{
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.BoardType);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.BoardType, value);
			}
		}

		/// <summary>
		/// A value of zero makes ToString print the no-pages line instead of a page count.
		/// </summary>
		public int GoodPageCount
		{
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.GoodPageCount);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.GoodPageCount, value);
			}
		}

		public string CXMessageID
		{
			get
			{
				return ApiBaseRow.get_strProp(ChildRow, SqlColumn.CXMessageID);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.CXMessageID, value);
			}
		}

		/// <summary>
		/// When this is null, ToString prints the owning document's ToContactNum instead.
		/// </summary>
		public string FaxNumber
		{
			get
			{
				return ApiBaseRow.get_strProp(ChildRow, SqlColumn.FaxNumber);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.FaxNumber, value);
			}
		}

		/// <summary>
		/// Appended to the report only when it is non-null and non-empty, so records without a
		/// message add no blank tab line.
		/// </summary>
		public string MsgFromTransport
		{
			get
			{
				return ApiBaseRow.get_strProp(ChildRow, SqlColumn.MsgFromTransport);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.MsgFromTransport, value);
			}
		}

		public string RemoteServer
		{
			get
			{
				return ApiBaseRow.get_strProp(ChildRow, SqlColumn.RemoteServer);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.RemoteServer, value);
			}
		}

		public string ANI
		{
			get
			{
				return ApiBaseRow.get_strProp(ChildRow, SqlColumn.ANI);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.ANI, value);
			}
		}

		/// <summary>
		/// ToString reads elements 0, 1 and 2 when CALL_INFO_INIT is set, so the stored array must
		/// hold at least three bytes whenever that flag is on.
		/// </summary>
		public byte[] AOCData
		{
			get
			{
				return ApiBaseRow.get_byteArrayProp(ChildRow, SqlColumn.AOCData);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.AOCData, value);
			}
		}

		public int ISDNCauseVal
		{
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.ISDNCauseVal);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.ISDNCauseVal, value);
			}
		}

		public int Reserved
		{
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.Reserved);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.Reserved, value);
			}
		}

		/// <summary>
		/// Bit field tested in ToString with the HistoryFlags masks RECEIVED, USED_REMOTE_CHANNEL,
		/// ANI_INIT, CALL_INFO_INIT and RESUMED; each test only checks whether its bit is non-zero.
		/// </summary>
		public int Flags
		{
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.Flags);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.Flags, value);
			}
		}

		// GammaLink specific attributes
		public int GammaErr
		{
			// Decoded by TransmissionStatus when BoardType is GAMMALINK; each known value has its
			// own message key, and any other value is shown through the unknown-code format.
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.GammaErr);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.GammaErr, value);
			}
		}

		// BrookTrout specific attributes
		public int BTCallResult_Status
		{
			// Besides being printed, this value overrides the TermStat mapping in
			// TransmissionStatus whenever it equals CR_FAX_NOT_VALID_UNTIL_DELIVERED.
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.BTCallResult_Status);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.BTCallResult_Status, value);
			}
		}
		/// <summary>
		/// This value and the two BTFaxResult values are only printed in the BrookTrout result line
		/// of ToString; TransmissionStatus does not read them.
		/// </summary>
		public int BTCallResult_LineStatus
		{
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.BTCallResult_LineStatus);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.BTCallResult_LineStatus, value);
			}
		}


		public int BTFaxResult_Status
		{
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.BTFaxResult_Status);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.BTFaxResult_Status, value);
			}
		}
		public int BTFaxResult_LineStatus
		{
			get
			{
				return ApiBaseRow.get_intProp(ChildRow, SqlColumn.BTFaxResult_LineStatus);
			}
			set
			{
				set_Prop(ChildRow, SqlColumn.BTFaxResult_LineStatus, value);
			}
		}


		/// <summary>
		/// Returns one localized status line. GammaLink records return from the GammaErr switch,
		/// BrookTrout records with a loadable document return from the TermStat switch, and
		/// everything else, including BrookTrout when LoadDocument yields null, goes through the
		/// HangupStatus translation and the shared message switch at the end.
		/// </summary>
		public string TransmissionStatus()
		{
			string strStatus;

			// new_code starts at 0 and stays 0 unless a later mapping assigns it, and the final
			// switches report 0 as an unknown status.
			int new_code = 0;
			switch (BoardType)
			{
				// determine hangup code
				case (int)HistoryTRX.BoardModel.GAMMALINK:
					// Each GammaErr code has its own resource key, so codes that share English
					// text, such as 3815, 3914 and 3915, can still be worded differently per
					// language.
					switch (GammaErr)
					{
						// GammaErr 0 is the only value reported as no errors; every other known
						// code names a failure or line condition.
						case 0:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr0000", "No Errors");
							break;
						case 3815:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3815", "Quality test failed");
							break;
						case 3816:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3816", "Command timeout");
							break;
						case 3817:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3817", "Command time exceeded");
							break;
						case 3818:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3818", "Command time too short");
							break;
						case 3820:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3820", "Protocol timeout");
							break;
						case 3821:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3821", "Training algorithm detected FSK");
							break;
						case 3822:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3822", "P2 not detected at the end of training");
							break;
						case 3823:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3823", "Traning algorithm found on PN");
							break;
						case 3830:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3830", "No dial tone");
							break;
						case 3831:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3831", "Equipment busy tone detected");
							break;
						case 3832:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3832", "Network congestion detected");
							break;
						case 3833:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3833", "Network high and dry (no ring)");
							break;
						case 3834:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3834", "Voice response to call");
							break;
						case 3835:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3835", "Ringback signal detected");
							break;
						case 3836:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3836", "Ringback, but no answer tone");
							break;
						case 3837:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3837", "Ringback, then busy condition");
							break;
						case 3838:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3838", "Call answered before one full ring");
							break;
						case 3840:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3840", "Loop current not detected");
							break;
						case 3841:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3841", "Loop current failed");
							break;
						case 3842:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3842", "Loop current detected");
							break;
						case 3901:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3901", "Illegal line number");
							break;
						case 3902:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3902", "Function not implemented");
							break;
						case 3903:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3903", "Illegal option in call");
							break;
						case 3904:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3904", "Illegal parameter value");
							break;
						case 3905:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3905", "Line not open");
							break;
						case 3906:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3906", "Communication-line failure");
							break;
						case 3907:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3907", "Buffer unavailable");
							break;
						case 3908:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3908", "Length value incorrect");
							break;
						case 3909:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3909", "Protocol-reject message");
							break;
						case 3910:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3910", "Dial failure or no dial tone");
							break;
						case 3911:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3911", "Ringing-test failure");
							break;
						case 3912:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3912", "No answer tone detected");
							break;
						case 3913:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3913", "Carrier not detected");
							break;
						case 3914:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3914", "Quality test failed");
							break;
						case 3915:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3915", "Quality test failed");
							break;
						case 3916:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3916", "Command timeout");
							break;
						case 3917:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3917", "Command time exceeded");
							break;
						case 3918:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3918", "Command time too short");
							break;
						case 3920:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3920", "Protocol timeout");
							break;
						case 3921:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3921", "Training algorithm detected FSK");
							break;
						case 3922:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3922", "P2 was not detected at end of training");
							break;
						case 3923:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3923", "Training algorithm found no PN");
							break;
						case 3930:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3930", "Answer tone detected");
							break;
						case 3931:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3931", "Equipment busy tone detected");
							break;
						case 3932:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3932", "Network congestion detected");
							break;
						case 3933:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3933", "Network high and dry (no ring)");
							break;
						case 3934:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3934", "Voice response to call");
							break;
						case 3935:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3935", "Ringback signal detected");
							break;
						case 3936:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3936", "Ringback, but no answer tone");
							break;
						case 3937:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3937", "Ringback, then busy condition");
							break;
						case 3938:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3938", "Call answered before one ring");
							break;
						case 3940:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3940", "Loop current not detected");
							break;
						case 3941:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3941", "Loop current failed");
							break;
						case 3942:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErr3942", "Loop current detected (LOOP BUSY)");
							break;
						// The expired marker from the common GammaLink error enum sits among the
						// literal codes as an ordinary case label, so its value must differ from
						// every literal above for the switch to compile.
						case (int)WelleTec.Api.Common.GammaLink.Errors.FAX_NOT_VALID_UNTIL_DELIVERED:
							strStatus = GetGlobalizedString("HistoryTRX.GammaErrExpired", "Fax expired");
							break;
						// Unrecognized codes put the raw GammaErr into the message; with the
						// default text, 4000 gives "Unknown status code: 4000".
						default:
							strStatus = String.Format(GetGlobalizedString("HistoryTRX.GammaErrUnknown", "Unknown status code: {0}"), GammaErr);
							break;
					}
					// The GammaLink branch returns here in every case, so its result never depends
					// on HangupStatus or TermStat.
					return strStatus;
				case (int)HistoryTRX.BoardModel.BROOKTROUT:
					// The document is loaded to learn whether the fax was received; when it comes
					// back null, the break at the end of this case leads on to the HangupStatus
					// decoding.
					Document doc = Server.LoadDocument(OwnerHandle);
					if (doc != null)
					{
						// Indexed by TermStat from 0 to 35, giving the shared message number used
						// by the switch below, where 0 marks raw codes with no message of their
						// own. For example TermStat 32 maps to 31 (Success), 21 to 39 (Receive
						// failure, Phase B), 18 to 11 and 7 to 0.
						int[] mapping = new int[] { 0, 1, 2, 3, 4, 5, 6, 0, 7, 8, 0 /*AC*/, 0 /*DC*/, 0/*AE*/, 0 /*DE*/, 0 /*ALR*/, 0 /*DLR*/, 9, 10, 11, 15, 19, 39, 44, 29, 25, 13, 14, 0, 16, 0, 0, 0, 31, 26, 12, 0 };
						// TermStat is copied into new_code so the raw value stays available for
						// the unknown-status text while new_code is remapped.
						new_code = TermStat;

						// Values of 36 and above lie beyond the table and pass through unchanged,
						// so TermStat 40 is shown as message 40; a negative TermStat also passes
						// this check and makes the array access throw IndexOutOfRangeException.
						if (new_code < mapping.Length)
							new_code = mapping[new_code];
						// For a received document an unmapped code counts as success: TermStat 7
						// on a received fax maps to 0 and then becomes 31, while on a sent fax it
						// stays 0 and is reported as unknown.
						if (doc.Received && new_code == 0)
							new_code = 31;

						// An expired call result takes priority over whatever TermStat mapped to,
						// so this branch then reports the expired message whatever the line result
						// was.
						if (BTCallResult_Status == (int)WelleTec.Api.Common.BrookTrout.FaxResult.CR_FAX_NOT_VALID_UNTIL_DELIVERED)
						{
							new_code = (int)WelleTec.Api.Common.BrookTrout.FaxResult.CR_FAX_NOT_VALID_UNTIL_DELIVERED;
						}
						// Message numbers 1 to 44 use the same resource keys as the final switch
						// of the method, so this path and the HangupStatus path word a given
						// number alike.
						switch (new_code)
						{
							case 1:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT001", "Normal Busy");
								break;
							case 2:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT002", "Normal Busy");
								break;
							case 3:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT003", "Fast Busy");
								break;
							case 4:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT004", "Recall dial tone");
								break;
							case 5:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT005", "Confimation tone");
								break;
							case 6:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT006", "Fax blocked by board");
								break;
							case 7:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT007", "Ringing detected");
								break;
							case 8:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT008", "Double ringing detected");
								break;
							case 9:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT009", "Answer (probably human)");
								break;
							case 10:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT010", "Answered, quiet followed");
								break;
							case 11:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT011", "Dial tone after dialing");
								break;
							case 12:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT012", "Silence, no signal or CNG");
								break;
							case 13:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT013", "Ringing, no answer");
								break;
							case 14:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT014", "Group 2 fax machine");
								break;
							case 15:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT015", "Special info tone");
								break;
							case 16:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT016", "Dead line (after dialing)");
								break;
							case 17:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT017", "Vacant tone (invalid phone num?)");
								break;
							case 18:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT018", "Reorder tone (PBX/Carrier failure)");
								break;
							case 19:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT019", "No cicuit tone (dead line?)");
								break;
							case 20:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT020", "CNG fax tone detected");
								break;
							case 21:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT021", "Remote off-hook");
								break;
							case 22:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT022", "SpecialCP");
								break;
							case 23:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT023", "Answer tone detected");
								break;
							case 24:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT024", "Dial err: no dial tone");
								break;
							case 25:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT025", "Dial err: no loop current");
								break;
							case 26:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT026", "Dial err: local in use");
								break;
							case 27:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT027", "Dial err: trunk busy");
								break;
							case 28:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT028", "Dial err: slot busy");
								break;
							case 29:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT029", "Dial err: call collision");
								break;
							case 30:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT030", "Dial err: no wink");
								break;
							case 31:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT031", "Success");
								break;
							case 32:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT032", "Line answered, no fax machine");
								break;
							case 33:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT033", "Transmit failure (Phase B)");
								break;
							case 34:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT034", "Failure to train");
								break;
							case 35:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT035", "Incompatible fax formats");
								break;
							case 36:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT036", "BFT failure, Rcv has no ECM");
								break;
							case 37:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT037", "BFT not supported by receiver");
								break;
							case 38:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT038", "Transmit failure (Phase D)");
								break;
							case 39:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT039", "Receive failure (Phase B)");
								break;
							case 40:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT040", "BFT failure, ECM disabled");
								break;
							case 41:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT041", "Receive failure (Phase D)");
								break;
							case 42:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT042", "Ring detect, no fax machine");
								break;
							case 43:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT043", "Call aborted");
								break;
							case 44:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT044", "Line broken (no loop current)");
								break;
							case (int)WelleTec.Api.Common.BrookTrout.FaxResult.CR_FAX_NOT_VALID_UNTIL_DELIVERED:
								strStatus = GetGlobalizedString("HistoryTRX.BTHUSTATEXPIRED", "Fax expired");
								break;
							// The default quotes TermStat, not the mapped number: TermStat 7 on a
							// sent fax yields "Unknown status: 7" with the default text.
							default:
								strStatus = String.Format(GetGlobalizedString("HistoryTRX.BTHUSTATUKN", "Unknown status: {0}"), TermStat);
								break;
						}
						// Every BrookTrout record with a loaded document returns here, before
						// HangupStatus is looked at.
						return strStatus;
					}
					// Reached only when the document could not be loaded; control leaves the board
					// switch and continues with the HangupStatus translation.
					break;
			}

			// Translates HangupStatus into the same message numbers as the BrookTrout table;
			// values without a case leave new_code at 0, and several ranges are shifted by
			// arithmetic rather than listed with fixed targets.
			switch (HangupStatus)
			{
				// HangupStatus 0 is the only value mapped to message 31, the success text.
				case 0: new_code = 31; break;       // success
				case 11: new_code = 32; break;      // BUSYREC    Line answered, no fax machine
				// Every dialing code from 20 to 30 except 27, together with 34, falls through to
				// message 33; 27 is mapped separately to 34.
				case 20:                            // BADDIAL;  no dialtone or loop current
				case 21: //BADREORDER:
				case 22: //BADTULOSTEST:
				case 23: //BADFSSTEST:
				case 24: //BADNODIALTONE:
				case 25: //BADNOLOOPCUR:
				case 26: //BADLOCINUSE:
				case 28: //BADSLOTBUSY:
				case 29: //BADCALLCOLLISION:
				case 30: //BADNOWINK:
				case 34: new_code = 33; break;      // DTRANSBFAIL	    Transmit failure (Phase B)
				case 27: new_code = 34; break;      // NOMODEMPROTOCOL	Failure to train
				case 33: new_code = 35; break;      // DNOv17		    Incompatible fax formats
				case 35: new_code = 36; break;      // DNOTMINUS		BFT failure, Rcv has no ECM
				case 36: new_code = 37; break;      // DISECMRERR		BFT not supported by receiver
				// The 40 to 68 group, with gaps at 45 to 50 and at 58 and 59, falls through to the
				// single message 38.
				case 40:                            // DTRANSDFAIL;    Local transmit failure
				case 41:                            // DTRANSDFAIL2;   Remote transmit failure
				case 42:                            // DTRANSDFAIL3;   Remote transmit partially failed
				case 43:                            // DTRANSDFAIL4;   Remote transmit partially failed
				case 44:                            // DTRANSDFAIL5;   Remote transmit partially failed
				case 51:                            // DRTRANSDFAIL;   Remote transmit failure, no specific code
				case 52:                            // DRTRANSDFAIL2;  Remote transmit failed, last reason not given
				case 53:                            // DRTRANSDFAIL3;  Remote transmit failed, last reason not given
				case 54:                            // DRTRANSDFAIL4;  Remote transmit failed, last reason not given
				case 55:                            // DRTRANSDFAIL5;  Remote transmit failed, last reason not given
				case 56:                            // DRTRANSDFAIL6;  Remote transmit failed, last reason not given
				case 57:                            // DRTRANSDFAIL7;  Remote transmit failed, last reason not given
				case 60:                            // DTRANSDPFAIL;   Remote transmit partially failed
				case 61:                            // DTRANSDPFAIL2;  Remote transmit partially failed
				case 62:                            // DTRANSDPFAIL3;  Remote transmit partially failed
				case 63:                            // DTRANSDPFAIL4;  Remote transmit partially failed
				case 64:                            // DTRANSDPFAIL5;  Remote transmit partially failed
				case 65:                            // DTRANSDPFAIL6;  Remote transmit partially failed
				case 66:                            // DTRANSDPFAIL7;  Remote transmit partially failed
				case 67:                            // DTRANSDPFAIL8;  Remote transmit partially failed
				case 68: new_code = 38; break;      // Remote transmit partially failed
				// Codes 70 to 78 all end at message 39, while 79 is mapped on its own to 40.
				case 70:                            // DRECVBFAIL;     Local receive failure
				case 71:                            // DRRECBFAIL;     Remote receive failure
				case 72:                            // DRRECBFAIL2;    Remote receive failure, no specific code
				case 73:                            // DRRECBFAIL3;    Remote receive failure, no specific code
				case 74:                            // DRRECBFAIL4;    Remote receive failure, no specific code
				case 75:                            // DRRECBFAIL5;    Remote receive failure, no specific code
				case 76:                            // DRRECBFAIL6;    Remote receive failure, no specific code
				case 77:                            // DRRECBFAIL7;    Remote receive failure, no specific code
				case 78: new_code = 39; break;      // DRRECBFAIL8;    Remote receive failure, no specific code
				case 79: new_code = 40; break;      // DTRYV17V27      Retry at lower rate
				// Codes 101 to 108 all end at message 41.
				case 101:                           // DRECVDFAIL;     Local receive failure, no specific code
				case 102:                           // DRECVDFAIL2;    Local receive failure, no specific code
				case 103:                           // DRECVDFAIL3;    Local receive failure, no specific code
				case 104:                           // DRECVDFAIL4;    Local receive failure, no specific code
				case 105:                           // DRECVDFAIL5;    Local receive failure, no specific code
				case 106:                           // DRECVDFAIL6;    Local receive failure, no specific code
				case 107:                           // DRECVDFAIL7;    Local receive failure, no specific code
				case 108: new_code = 41; break;     // DRECVDFAIL8;    Local receive failure, no specific code
				// Codes 1, 2 and 3 become 42, 43 and 44 by adding 41.
				case 1: new_code = HangupStatus + 41; break;        // BADLINE: Ring Received, not answered
				case 2: new_code = HangupStatus + 41; break;        // BADLINE: Ring Received, not answered
				case 3: new_code = HangupStatus + 41; break;        // BADLINE: Ring Received, not answered


				// Codes 258 to 261 become 24 to 27: for example 259 - 258 + 24 = 25, which the
				// final switch shows as no loop current.
				case 258: new_code = HangupStatus - 258 + 24; break;        // BADLINE:INVALIDNUMBER
				case 259: new_code = HangupStatus - 258 + 24; break;        // BADLINE:NODIALTONE
				case 260: new_code = HangupStatus - 258 + 24; break;        // BADLINE:NODCPRESENT
				case 261: new_code = HangupStatus - 258 + 24; break;        // BADLINE:NOLINEVOLTAGE
				// 265, 266 and 267 become 28, 29 and 30.
				case 265: new_code = HangupStatus - 265 + 28; break;        // BADLINE:LINECOLLISION
				case 266: new_code = HangupStatus - 265 + 28; break;        // BADLINE:REFUSEDTOANSWER
				case 267: new_code = HangupStatus - 265 + 28; break;        // BADLINE:TOOMANYREFUSED
				// Codes 301 to 306 become 1 to 6: for example 303 - 301 + 1 = 3, shown as Fast
				// Busy; 307 has no case and stays 0.
				case 301: new_code = HangupStatus - 301 + 1; break;         // BADRING:NODOUBLERINGWITHIN15SEC	 // Special60 error.. "no DR with 60 sec"
				case 302: new_code = HangupStatus - 301 + 1; break;         // BADRING:NODOUBLERINGWITHIN30SEC
				case 303: new_code = HangupStatus - 301 + 1; break;         // BADRING:NODOUBLERINGWITHIN45SEC
				case 304: new_code = HangupStatus - 301 + 1; break;         // BADRING:NODOUBLERINGWITHIN60SEC
				case 305: new_code = HangupStatus - 301 + 1; break;         // BADRING:NODOUBLERINGWITHIN75SEC
				case 306: new_code = HangupStatus - 301 + 1; break;         // BADRING:NODOUBLERINGWITHIN90SEC
				// Codes 308 and 309 become 7 and 8, the two ringing messages.
				case 308: new_code = HangupStatus - 308 + 7; break;         // BADRING:TTDDETECTEDRINGING		// no more rings after max retries
				case 309: new_code = HangupStatus - 308 + 7; break;         // BADRING:NORINGDETECTED			// no rings detected with max retries
				// Codes 316 to 318 become 9 to 11.
				case 316: new_code = HangupStatus - 316 + 9; break;         // unspecified results
				case 317: new_code = HangupStatus - 316 + 9; break;         //
				case 318: new_code = HangupStatus - 316 + 9; break;         //
				// Codes 324 to 334 become 12 to 22: for example 334 - 324 + 12 = 22, shown as
				// SpecialCP.
				case 324: new_code = HangupStatus - 324 + 12; break;        // unspecified results
				case 325: new_code = HangupStatus - 324 + 12; break;        //
				case 326: new_code = HangupStatus - 324 + 12; break;        //
				case 327: new_code = HangupStatus - 324 + 12; break;        //
				case 328: new_code = HangupStatus - 324 + 12; break;        //
				case 329: new_code = HangupStatus - 324 + 12; break;        //
				case 330: new_code = HangupStatus - 324 + 12; break;        //
				case 331: new_code = HangupStatus - 324 + 12; break;        //
				case 332: new_code = HangupStatus - 324 + 12; break;        //
				case 333: new_code = HangupStatus - 324 + 12; break;        //
				case 334: new_code = HangupStatus - 324 + 12; break;        // unspecified results
				// Code 339 maps directly to 23; no shift is applied to it.
				case 339: new_code = 23; break;   // BeforeVP:   Answer tone detected On Original Call
			}

			// Reached only from the fallback path; it has text for messages 1 to 44 and the
			// expired marker, and everything else, including the 0 left by an unmapped
			// HangupStatus, is reported as unknown.
			switch (new_code)
			{
				case 1: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT001", "Normal Busy"); break;          //   "Callee busy"
				case 2: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT002", "Normal Busy"); break;          //  "No answer"
				case 3: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT003", "Fast Busy"); break;            //   "Fast busy"
				case 4: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT004", "Recall dial tone"); break;    //   "RDT"
				case 5: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT005", "Confimation tone"); break;     //   "CNF"
				case 6: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT006", "Fax blocked by board"); break; //   "Fax block"
				case 7: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT007", "Ringing detected"); break;     // "Ringing"
				case 8: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT008", "Double ringing detected"); break; //   "Double ringing"
				case 9: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT009", "Answer (probably human)"); break; //   "Human answer"
				case 10: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT010", "Answered, quiet followed"); break; //   "Human (quiet)"
				case 11: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT011", "Dial tone after dialing"); break; //   "Dial tone"
				case 12: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT012", "Silence, no signal or CNG"); break; //   "Silence"
				case 13: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT013", "Ringing, no answer"); break; //   "No answer"
				case 14: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT014", "Group 2 fax machine"); break; //   "Non-fax answer"
				case 15: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT015", "Special info tone"); break; //    "SIT"
				case 16: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT016", "Dead line (after dialing)"); break;    // "Dead line"
				case 17: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT017", "Vacant tone (invalid phone num?)"); break;      //   "Vacant number"
				case 18: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT018", "Reorder tone (PBX/Carrier failure)"); break;   //   "Reorder (Pac-Bell)"
				case 19: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT019", "No cicuit tone (dead line?)"); break;      //   Fax machine on hook (no tone during wait 3 sec)
				case 20: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT020", "CNG fax tone detected"); break;     // "CED fax tone"
				case 21: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT021", "Remote off-hook"); break;    //   "Off-hook"
				case 22: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT022", "SpecialCP"); break;          //  "Reorder (Sprint?)"
				case 23: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT023", "Answer tone detected"); break; //   Answer tone detected
				case 24: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT024", "Dial err: no dial tone"); break;   // BADNODIALTONE
				case 25: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT025", "Dial err: no loop current"); break;   // BADNOLOOPCUR
				case 26: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT026", "Dial err: local in use"); break; // BADLOCINUSE
				case 27: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT027", "Dial err: trunk busy"); break;// BADTRUNKBUSY
				case 28: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT028", "Dial err: slot busy"); break;// BADSLOTBUSY
				case 29: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT029", "Dial err: call collision"); break;// BADCALLCOLLISION
				case 30: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT030", "Dial err: no wink"); break;// BADNOWINK
				case 31: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT031", "Success"); break;		// SUCCESS, VOICE, DTCALLEDABLE;  success
				case 32: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT032", "Line answered, no fax machine"); break;	// BUSYREC Line answered, no fax machine
				case 33: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT033", "Transmit failure (Phase B)"); break;	// DTRANSBFAIL     Transmit failure (Phase B)
				case 34: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT034", "Failure to train"); break;	// NOMODEMPROTOCOL Failure to train
				case 35: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT035", "Incompatible fax formats"); break;	// DNOv17,FARUNSUPPORTED   Incompatible fax formats
				case 36: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT036", "BFT failure, Rcv has no ECM"); break;	// DNOTMINUSECM    BFT failure, Rcv has no ECM
				case 37: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT037", "BFT not supported by receiver"); break;	// DISECMRERR      BFT not supported by receiver
				case 38: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT038", "Transmit failure (Phase D)"); break;	// DTRANSDFAIL;   Local transmit failure
				case 39: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT039", "Receive failure (Phase B)"); break;	// DRECVBFAIL;    Local receive failure
				case 40: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT040", "BFT failure, ECM disabled"); break;	// DTRYV17V27T    Retry at lower rate
				case 41: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT041", "Receive failure (Phase D)"); break;	// DRECVDFAIL;    Local receive failure, no specific code
				case 42: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT042", "Ring detect, no fax machine"); break;	// BADLINE:RINGNOANSWER     no fax answer machine
				case 43: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT043", "Call aborted"); break;	// BADDIAL;  Call hung up or network congestion
				case 44: strStatus = GetGlobalizedString("HistoryTRX.BTHUSTAT044", "Line broken (no loop current)"); break;	// BADLINE:LINEBROKEN
				case (int)WelleTec.Api.Common.BrookTrout.FaxResult.CR_FAX_NOT_VALID_UNTIL_DELIVERED:
					strStatus = GetGlobalizedString("HistoryTRX.BTHUSTATEXPIRED", "Fax expired");
					break;
				// The unknown text quotes TermStat here as well, not HangupStatus or new_code.
				default:
					strStatus = String.Format(GetGlobalizedString("HistoryTRX.BTHUSTATUKN", "Unknown status: {0}"), TermStat);
					break;
			}

			return strStatus;
		}

		/// <summary>
		/// Builds the report line by line, each appended line ending in "\n", while the sent-to
		/// default format carries "\r\n" between its own fields. The owning document supplies
		/// names, billing data, IDs and the resume setting, and its members are read without a null
		/// check, so LoadDocument must return a document for this to complete.
		/// </summary>
		public override string ToString()
		{
			Document Doc = Server.LoadDocument(OwnerHandle);
			// The "G" format prints Time with the current culture's short date and long time
			// patterns.
			StringBuilder str = new StringBuilder().Append(Time.ToString("G"));

			str.Append(" ").Append(GetGlobalizedString("HistoryTRX.Title", "Transmission Record")).Append("\n");

			// The RECEIVED bit chooses between the one-line received-from text and the multi-field
			// sent-to block.
			if ((Flags & (int)HistoryFlags.RECEIVED) > 0)
			{
				str.Append(String.Format(GetGlobalizedString("HistoryTRX.ReceivedFrom", "\tReceived from remoteID \"{0}\""), RemoteID)).Append("\n");
			}
			else
			{
				// A per-record FaxNumber takes precedence over the document's ToContactNum for the
				// phone field; the other fields come from the document and this record.
				str.Append(String.Format(GetGlobalizedString("HistoryTRX.SentTo", "\tSent to: {0}\r\n\tPhone: {1}\r\n\tBilling information: '{2}' '{3}'\r\n\tRemote ID: {4}"),
					Doc.ToName, (FaxNumber != null) ? FaxNumber : Doc.ToContactNum, Doc.BillInfo1, Doc.BillInfo2, RemoteID)).Append("\n");
			}

			str.Append(String.Format(GetGlobalizedString("History.UniqueID", "\tUnique ID: \"{0}\""), Doc.UniqueID)).Append("\n");
			// ElapsedTime 135 gives 135 / 60 = 2 minutes and 135 % 60 = 15 seconds; integer
			// division drops the remainder.
			str.Append(String.Format(GetGlobalizedString("History.ElapsedTime", "\tElapsed time: {0} minutes, {1} seconds."), ElapsedTime / 60, ElapsedTime % 60)).Append("\n");

			// The server name is printed only together with the remote-channel flag; local
			// channels print the channel number alone.
			if ((Flags & (int)HistoryFlags.USED_REMOTE_CHANNEL) > 0)
				str.Append(String.Format(GetGlobalizedString("HistoryTRX.RemoteChannel", "\tUsed channel {0} on server \"{1}\"."), ChannelUsed, RemoteServer)).Append("\n");
			else
				str.Append(String.Format(GetGlobalizedString("HistoryTRX.LocalChannel", "\tUsed channel {0}."), ChannelUsed)).Append("\n");
			// Without the ANI_INIT bit the stored ANI is not shown at all, only the no-data line.
			if ((Flags & (int)HistoryFlags.ANI_INIT) > 0)
				str.Append(String.Format(GetGlobalizedString("HistoryTRX.ANI", "\tANI: \"{0}\""), ANI)).Append("\n");
			else
				str.Append(GetGlobalizedString("HistoryTRX.ANINONE", "\tNo ANI data.")).Append("\n");
			// Only the first three bytes of AOCData are printed, each formatted as a number.
			if ((Flags & (int)HistoryFlags.CALL_INFO_INIT) > 0)
				str.Append(String.Format(GetGlobalizedString("HistoryTRX.AOC", "\tAOC: {0}, {1}, {2}"), AOCData[0], AOCData[1], AOCData[2])).Append("\n");
			else
				str.Append(GetGlobalizedString("HistoryTRX.AOCNONE", "\tNo AOC data.")).Append("\n");

			// The bracketed codes follow the same board choice as TransmissionStatus, which is
			// called again here and, for BrookTrout, loads the owning document a second time.
			if (BoardType == (int)HistoryTRX.BoardModel.BROOKTROUT)
			{
				str.Append(String.Format(GetGlobalizedString("HistoryTRX.ResultBrook", "\tResulting status code ({0}/{1}/{2}/{3}): {4}"),
					BTCallResult_Status, BTCallResult_LineStatus, BTFaxResult_Status, BTFaxResult_LineStatus, TransmissionStatus())).Append("\n");
			}
			else if (BoardType == (int)HistoryTRX.BoardModel.GAMMALINK)
			{
				str.Append(String.Format(GetGlobalizedString("HistoryTRX.RESULT", "\tResulting status code ({0}): {1}"),
					GammaErr, TransmissionStatus())).Append("\n");
			}
			else
			{
				// Other board types show HangupStatus, the value the fallback decoding in
				// TransmissionStatus works from.
				str.Append(String.Format(GetGlobalizedString("HistoryTRX.RESULT", "\tResulting status code ({0}): {1}"),
					HangupStatus, TransmissionStatus())).Append("\n");
			}

			if (MsgFromTransport != null && MsgFromTransport.Length > 0)
				str.Append(String.Format(GetGlobalizedString("History.Message", "\t{0}"), MsgFromTransport)).Append("\n");

			// A zero GoodPageCount prints the no-pages line whatever the RESUMED flag says.
			if (GoodPageCount == 0)
				str.Append(GetGlobalizedString("HistoryTRX.PagesSentNone", "\tNo pages sent.")).Append("\n");
			else
			{
				string fmt;
				// The resumed wording needs both the RESUMED flag on this record and SmartResume
				// enabled on the document; either one alone gives the plain page count.
				if ((Flags & (int)HistoryFlags.RESUMED) > 0 && Doc.SmartResume)
					fmt = GetGlobalizedString("History.PagesSentResumed", "\tNumber of pages sent (resumed): {0}");
				else
					fmt = GetGlobalizedString("History.PagesSent", "\tNumber of pages sent: {0}");
				str.Append(String.Format(fmt, GoodPageCount)).Append("\n");
			}

			// The delegate ID is always the last line, quoted so its exact value stays visible.
			str.Append(String.Format(GetGlobalizedString("HistoryTRX.DelegateID", "\tDelegate ID: \"{0}\""), Doc.DelegateID)).Append("\n");

			// The returned text ends with the "\n" of the last appended line.
			return str.ToString();
		}
	}
}
