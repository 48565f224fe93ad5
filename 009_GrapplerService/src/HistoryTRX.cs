/*
 * Holds the details of one fax transmission or reception and turns them into a localized,
 * multi-line text report. ToString starts from the Document passed in and this record's fields and
 * appends one line per detail. For the result line it calls TransmissionStatus, which turns the
 * board-specific result code into readable text. TransmissionStatus picks its source by BoardType:
 * Gamma error codes for 2, a translated TermStat for 3, and HangupStatus for anything else. It
 * then maps the resulting id onto a resource key. Every piece of text comes from keys looked up
 * through History, so the wording lives in those resources and not in this code.
 */
using System;
using System.Text;

namespace GrapplerService
{
    /// <summary>
    /// One row of transmission history. Most properties are nullable, and string.Format prints a
    /// null argument as an empty string, so a missing value shows up as a blank field in the report
    /// rather than as an error.
    /// </summary>
    public class HistoryTRX
    {
        public int? ElapsedTime { get; set; } //elapsedTime
        public short? HangupStatus { get; set; } //hangupStatus
        public int? BadPageCount { get; set; } //badPageCount
        public int? ChannelUsed { get; set; } //channelUsed - port that was used
        public int? Disposition { get; set; } //disposition
        /// <summary>
        /// Raw Brooktrout termination status. For board type 3, TransmissionStatus translates it
        /// through a table. For every board type except 2, its raw value is what the unknown-status
        /// text prints.
        /// </summary>
        public int? TermStat { get; set; } //term_stat
        public string RemoteID { get; set; } //remoteID (sender's TSID)
        public int? BoardType { get; set; } //boardType (Gamma = 2, Brooktrout = 3)
        public int? GoodPageCount { get; set; } //goodPageCount
        public string CXMessageID { get; set; } //CXMessageID
        public string FaxNumber { get; set; } //faxNumber
        public string MsgFromTransport { get; set; } //msgFromTransport
        public string RemoteServer { get; set; } //remoteServer
        public string ANI { get; set; } //ANI
        /// <summary>
        /// ToString reads AOCData[0], [1] and [2] whenever Flags has bit 0x8 set, so in that case
        /// the array must hold at least three bytes.
        /// </summary>
        public byte[] AOCData { get; set; } //AOCData Hex Byte 3
        public int? ISDNCauseVal { get; set; } //ISDNCauseVal
        public short? Reserved { get; set; } //reserved
        /// <summary>
        /// Bit field read by ToString: 0x1 allows the resumed-pages wording, 0x2 selects the
        /// remote-channel line, 0x4 says ANI is present and 0x8 says AOCData is present. A null
        /// Flags acts as no bits set, because the lifted &amp; gives null and null &gt; 0 is false.
        /// </summary>
        public int? Flags { get; set; } //flags
        /// <summary>
        /// Only read when BoardType is 2. It picks the Gamma error text and is printed beside it on
        /// the result line.
        /// </summary>
        public int? GammaErr { get; set; } //GammaErr
        /// <summary>
        /// For board type 3, a value of 207 overrides whatever TermStat gave and reports the
        /// transmission as expired.
        /// </summary>
        public short? BTCallResult_Status { get; set; } //BTCallResult->status
        public short? BTCallResult_LineStatus { get; set; } //BTCallResult->lineStatus
        public short? BTFaxResult_Status { get; set; } //BTFaxResult->status
        public short? BTFaxResult_LineStatus { get; set; } //BTFaxResult->lineStatus
        public int handle { get; set; } //handle passed into the XSD_HANDLE_BACK function
        public string DelegateID { get; set; } //Delegate ID

        public virtual History History { get; set; }

        /// <summary>
        /// Builds the human-readable result for this record. Board type 2 returns straight from its
        /// own switch. Board type 3 and the hangup path only compute a shared id, which the final
        /// switch turns into a BTHUSTAT resource string.
        /// </summary>
        private string TransmissionStatus(Document fax)
        {
            string result;
            // Stays 0 when no branch assigns it. An id of 0 has no case in the final switch, so it
            // ends in the unknown-status text.
            int id = 0;

            #region Vision Board
            // A null GammaErr becomes -1, which matches no case and lands in the default branch.
            if (BoardType == 2)
            {
                //Gamma error codes
                switch (GammaErr ?? -1)
                {
                    case 0: result = History.GetGlobalizedString("HistoryTRX.GammaErr0000"); break;
                    case 3815: result = History.GetGlobalizedString("HistoryTRX.GammaErr3815"); break;
                    case 3816: result = History.GetGlobalizedString("HistoryTRX.GammaErr3816"); break;
                    case 3817: result = History.GetGlobalizedString("HistoryTRX.GammaErr3817"); break;
                    case 3818: result = History.GetGlobalizedString("HistoryTRX.GammaErr3818"); break;
                    case 3820: result = History.GetGlobalizedString("HistoryTRX.GammaErr3820"); break;
                    case 3821: result = History.GetGlobalizedString("HistoryTRX.GammaErr3821"); break;
                    case 3822: result = History.GetGlobalizedString("HistoryTRX.GammaErr3822"); break;
                    case 3823: result = History.GetGlobalizedString("HistoryTRX.GammaErr3823"); break;
                    case 3830: result = History.GetGlobalizedString("HistoryTRX.GammaErr3830"); break;
                    case 3831: result = History.GetGlobalizedString("HistoryTRX.GammaErr3831"); break;
                    case 3832: result = History.GetGlobalizedString("HistoryTRX.GammaErr3832"); break;
                    case 3833: result = History.GetGlobalizedString("HistoryTRX.GammaErr3833"); break;
                    case 3834: result = History.GetGlobalizedString("HistoryTRX.GammaErr3834"); break;
                    case 3835: result = History.GetGlobalizedString("HistoryTRX.GammaErr3835"); break;
                    case 3836: result = History.GetGlobalizedString("HistoryTRX.GammaErr3836"); break;
                    case 3837: result = History.GetGlobalizedString("HistoryTRX.GammaErr3837"); break;
                    case 3838: result = History.GetGlobalizedString("HistoryTRX.GammaErr3838"); break;
                    case 3840: result = History.GetGlobalizedString("HistoryTRX.GammaErr3840"); break;
                    case 3841: result = History.GetGlobalizedString("HistoryTRX.GammaErr3841"); break;
                    case 3842: result = History.GetGlobalizedString("HistoryTRX.GammaErr3842"); break;
                    case 3901: result = History.GetGlobalizedString("HistoryTRX.GammaErr3901"); break;
                    case 3902: result = History.GetGlobalizedString("HistoryTRX.GammaErr3902"); break;
                    case 3903: result = History.GetGlobalizedString("HistoryTRX.GammaErr3903"); break;
                    case 3904: result = History.GetGlobalizedString("HistoryTRX.GammaErr3904"); break;
                    case 3905: result = History.GetGlobalizedString("HistoryTRX.GammaErr3905"); break;
                    case 3906: result = History.GetGlobalizedString("HistoryTRX.GammaErr3906"); break;
                    case 3907: result = History.GetGlobalizedString("HistoryTRX.GammaErr3907"); break;
                    case 3908: result = History.GetGlobalizedString("HistoryTRX.GammaErr3908"); break;
                    case 3909: result = History.GetGlobalizedString("HistoryTRX.GammaErr3909"); break;
                    case 3910: result = History.GetGlobalizedString("HistoryTRX.GammaErr3910"); break;
                    case 3911: result = History.GetGlobalizedString("HistoryTRX.GammaErr3911"); break;
                    case 3912: result = History.GetGlobalizedString("HistoryTRX.GammaErr3912"); break;
                    case 3913: result = History.GetGlobalizedString("HistoryTRX.GammaErr3913"); break;
                    case 3914: result = History.GetGlobalizedString("HistoryTRX.GammaErr3914"); break;
                    case 3915: result = History.GetGlobalizedString("HistoryTRX.GammaErr3915"); break;
                    case 3916: result = History.GetGlobalizedString("HistoryTRX.GammaErr3916"); break;
                    case 3917: result = History.GetGlobalizedString("HistoryTRX.GammaErr3917"); break;
                    case 3918: result = History.GetGlobalizedString("HistoryTRX.GammaErr3918"); break;
                    case 3920: result = History.GetGlobalizedString("HistoryTRX.GammaErr3920"); break;
                    case 3921: result = History.GetGlobalizedString("HistoryTRX.GammaErr3921"); break;
                    case 3922: result = History.GetGlobalizedString("HistoryTRX.GammaErr3922"); break;
                    case 3923: result = History.GetGlobalizedString("HistoryTRX.GammaErr3923"); break;
                    case 3930: result = History.GetGlobalizedString("HistoryTRX.GammaErr3930"); break;
                    case 3931: result = History.GetGlobalizedString("HistoryTRX.GammaErr3931"); break;
                    case 3932: result = History.GetGlobalizedString("HistoryTRX.GammaErr3932"); break;
                    case 3933: result = History.GetGlobalizedString("HistoryTRX.GammaErr3933"); break;
                    case 3934: result = History.GetGlobalizedString("HistoryTRX.GammaErr3934"); break;
                    case 3935: result = History.GetGlobalizedString("HistoryTRX.GammaErr3935"); break;
                    case 3936: result = History.GetGlobalizedString("HistoryTRX.GammaErr3936"); break;
                    case 3937: result = History.GetGlobalizedString("HistoryTRX.GammaErr3937"); break;
                    case 3938: result = History.GetGlobalizedString("HistoryTRX.GammaErr3938"); break;
                    case 3940: result = History.GetGlobalizedString("HistoryTRX.GammaErr3940"); break;
                    case 3941: result = History.GetGlobalizedString("HistoryTRX.GammaErr3941"); break;
                    case 3942: result = History.GetGlobalizedString("HistoryTRX.GammaErr3942"); break;
                    // 53199 is the same id the Brooktrout path assigns for expiry, but here it
                    // comes straight from GammaErr and uses the Gamma expiry key.
                    case 53199:
                        result = History.GetGlobalizedString("HistoryTRX.GammaErrExpired");
                        break;

                    // The raw nullable GammaErr is passed to the format, so for a null value the
                    // unknown text shows an empty code rather than -1.
                    default: result = string.Format(History.GetGlobalizedString("HistoryTRX.GammaErrUnknown"), GammaErr); break;
                }
                return result;
            }

            // term2manager is indexed by the Brooktrout termination status and gives the shared id
            // used by the final switch. An entry of 0 means no specific text, as for indices 7 and
            // 10.
            if (BoardType == 3)
            {
                //Brooktrout error codes
                int[] term2manager = { 0, 1, 2, 3, 4, 5, 6, 0, 7, 8, 0, 0, 0, 0, 0, 0, 9, 10, 11, 15, 19, 39, 44, 29, 25, 13, 14, 0, 16, 0, 0, 0, 31, 26, 12, 0 };
                // A null TermStat is treated as 0.
                id = TermStat ?? default(int);
                // Values 0 to 35 go through the table; larger values pass through unchanged. For
                // example, TermStat 19 reads term2manager[19] = 15 and gives BTHUSTAT015, while a
                // TermStat of 40 reaches BTHUSTAT040 directly and 100 reaches the unknown text.
                if (id < term2manager.Length)
                {
                    id = term2manager[id];
                }

                //Workaround for Brooktrout returning TermStat=0 on an incomplete reception
                if (fax.IsReceived && id == 0)
                {
                    // Runs after the table lookup, so it also applies to any status whose table
                    // entry is 0, such as TermStat 7 on a received fax.
                    id = 31; // ERROR_TRANSMISSION_OTHER
                }

                //Vision boards do not pass up expiration, so a call result status of 207 is reported as expired
                if ((this.BTCallResult_Status ?? default(short?)) == 207)
                {
                    // Checked last, so it wins over both the table result and the received-fax
                    // adjustment.
                    id = 53199;
                }
            }
            #endregion
            #region Vision/Brooktout Agnostic Result Code (Hangup)
            else if (HangupStatus != null)
            {
                // Reached for any board type other than 2 or 3. When HangupStatus is null, or its
                // value is not listed below, id stays 0 and ends in the unknown text.
                switch ((int)HangupStatus)
                {
                    // Hangup 0 maps to the same id 31 that the Brooktrout path uses for an
                    // incomplete reception.
                    case 0: id = 31; break;
                    case 11: id = 32; break;
                    // These eleven hangup codes all collapse onto one id. Codes 31 and 32 are not
                    // listed, so they leave id at 0.
                    case 20: case 21: case 22: case 23: case 24: case 25: case 26: case 28: case 29: case 30: case 34:
                        id = 33;
                        break;
                    case 27: id = 34; break;
                    case 33: id = 35; break;
                    case 35: id = 36; break;
                    case 36: id = 37; break;
                    // This spans 40-44, 51-57 and 60-68. Codes 45-50, 58 and 59 are not listed and
                    // fall to the unknown text.
                    case 40: case 41: case 42: case 43: case 44:
                    case 51: case 52: case 53: case 54: case 55: case 56: case 57:
                    case 60: case 61: case 62: case 63: case 64: case 65: case 66: case 67: case 68:
                        id = 38;
                        break;
                    case 70: case 71: case 72: case 73: case 74: case 75: case 76: case 77: case 78:
                        id = 39;
                        break;
                    case 79: id = 40; break;
                    case 101: case 102: case 103: case 104: case 105: case 106: case 107: case 108: // IVR errors
                        id = 41;
                        break;
                    // Maps 1, 2 and 3 onto ids 42, 43 and 44, the top of the BTHUSTAT range.
                    case 1: case 2: case 3:
                        id = (int)HangupStatus + 41;
                        break;

                    case 258: //T37HangupStatusRefused
                    case 259: //T37HangupStatusDisconnected
                    case 260: //T37HangupStatusTimeout
                    case 261: //T37HangupStatusAborted
                        // Maps 258 to 261 onto ids 24 to 27. For example, 260 gives 260 - 258 + 24
                        // = 26.
                        id = (int)HangupStatus - 258 + 24;
                        break;

                    case 265: case 266: case 267:
                        // This maps hangup 265..267 onto ids 28..30. For example, 265 gives 28.
                        id = (int)HangupStatus - 265 + 28;
                        break;

                    case 301: // T38HangupStatusRefused - L_GAMMA_T38_REMOTE_HANGUP2
                    case 302: // T38HangupStatusDisconnected - L_GAMMA_T38_LINEDROP
                    case 303: // T38HangupStatusBusy - L_GAMMA_T38_BUSY
                    case 304: // T38HangupStatusTimeout - L_GAMMA_T38_RESPONSE_TIMEOUT
                    case 305: // T38HangupStatusAborted -L_GAMMA_T38_REMOTE_HANGUP1
                    case 306: // T38HangupStatusAborted -L_GAMMA_T38_REMOTE_HANGUP3
                        // Maps 301 to 306 onto ids 1 to 6. For example, 303 gives 3.
                        id = (int)HangupStatus - 301 + 1;
                        break;

                    case 308: // T38HangupStatusDisconnected with gammaErr=2051
                    case 309: // T38HangupStatusTimeout with gammaErr=2051
                        // Maps 308 and 309 onto ids 7 and 8. 307 has no case and leaves id at 0.
                        id = (int)HangupStatus - 308 + 7;
                        break;

                    case 316: //LinedropTooManyDigits - L_GAMMA_USERINPUT_FAILED - L_GAMMA_SIG_TOOMANYDIGITS
                    case 317: //LinedropInvalidDigit - L_GAMMA_USERINPUT_FAILED - L_GAMMA_SIG_INVALIDDIGITS
                    case 318: //LinedropInvalidDigit - L_GAMMA_USERINPUT_FAILED - L_GAMMA_SIG_INVALIDLINESTATUS
                        // Maps 316 to 318 onto ids 9 to 11. For example, 317 gives 10.
                        id = (int)HangupStatus - 316 + 9;
                        break;

                    case 324: case 325: case 326: case 327: case 328: case 329: case 330: case 331: case 332: case 333: case 334:
                        // Maps 324 to 334 onto ids 12 to 22. For example, 330 gives 330 - 324 + 12
                        // = 18.
                        id = (int)HangupStatus - 324 + 12;
                        break;

                    // 339 fills id 23, between the 324 range ending at 22 and the 258 range
                    // starting at 24.
                    case 339:
                        id = 23;
                        break;
                }
            }
            #endregion

            // Shared by board type 3 and the hangup path. Ids 1 to 44 each have their own key, and
            // 53199 means expired.
            switch (id)
            {
                case 00001: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT001"); break;
                case 00002: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT002"); break;
                case 00003: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT003"); break;
                case 00004: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT004"); break;
                case 00005: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT005"); break;
                case 00006: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT006"); break;
                case 00007: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT007"); break;
                case 00008: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT008"); break;
                case 00009: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT009"); break;
                case 00010: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT010"); break;
                case 00011: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT011"); break;
                case 00012: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT012"); break;
                case 00013: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT013"); break;
                case 00014: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT014"); break;
                case 00015: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT015"); break;
                case 00016: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT016"); break;
                case 00017: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT017"); break;
                case 00018: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT018"); break;
                case 00019: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT019"); break;
                case 00020: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT020"); break;
                case 00021: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT021"); break;
                case 00022: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT022"); break;
                case 00023: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT023"); break;
                case 00024: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT024"); break;
                case 00025: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT025"); break;
                case 00026: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT026"); break;
                case 00027: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT027"); break;
                case 00028: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT028"); break;
                case 00029: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT029"); break;
                case 00030: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT030"); break;
                case 00031: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT031"); break;
                case 00032: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT032"); break;
                case 00033: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT033"); break;
                case 00034: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT034"); break;
                case 00035: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT035"); break;
                case 00036: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT036"); break;
                case 00037: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT037"); break;
                case 00038: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT038"); break;
                case 00039: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT039"); break;
                case 00040: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT040"); break;
                case 00041: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT041"); break;
                case 00042: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT042"); break;
                case 00043: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT043"); break;
                case 00044: result = History.GetGlobalizedString("HistoryTRX.BTHUSTAT044"); break;
                case 53199:
                    result = History.GetGlobalizedString("HistoryTRX.BTHUSTATEXPIRED");
                    break;

                // Reached for id 0 and for any id outside 1 to 44 or 53199. It formats TermStat,
                // not the id, even when the id came from HangupStatus, so a null TermStat prints
                // as an empty field.
                default: result = string.Format(History.GetGlobalizedString("HistoryTRX.BTHUSTATUKN"), TermStat); break;
            }
            return result;
        }

        /// <summary>
        /// Produces the multi-line report: a title, then direction-specific lines, then ids,
        /// timing, channel, ANI, AOC, result, message, pages and delegate. Each line after the
        /// title uses the tab-prefixed resource variant.
        /// </summary>
        public string ToString(Document fax)
        {
            var sb = new StringBuilder(); //StringBuilder initialized for the string version of the object

            sb.AppendLine(History.GetGlobalizedString("HistoryTRX.Title"));

            // Direction is read from the Document's FAX_IS_RECEIVED_BIT, not from this record. A
            // received fax gets only the remote id line; a sent fax gets four lines.
            if ((fax.Flags & DocumentFlags.FAX_IS_RECEIVED_BIT) > 0) //Received
                sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("HistoryTRX.ReceivedFrom"), RemoteID));
            else
            {
                sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("HistoryTRX.SentTo"), fax.ToName));
                // The number recorded on this transmission takes precedence. The document's
                // contact number is used only when FaxNumber is null.
                sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("HistoryTRX.SentToPhone"), FaxNumber ?? fax.ToContactNum));
                sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("HistoryTRX.SentToBilling"), fax.BillInfo1, fax.BillInfo2));
                sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("HistoryTRX.SentToRemoteId"), RemoteID));
            }

            sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("History.UniqueID"), fax.UniqueID));
            // Splits the elapsed seconds into minutes and remainder; for example, 125 gives 2 and
            // 5. A null ElapsedTime makes both values null, so they print empty.
            sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("History.ElapsedTime"), ElapsedTime / 60, ElapsedTime % 60));

            // A remote channel also prints RemoteServer. Otherwise only the channel number is
            // shown.
            if ((Flags & 0x00000002) > 0) //Remote Channel
                sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("HistoryTRX.RemoteChannel"), ChannelUsed, RemoteServer));
            else
                sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("HistoryTRX.LocalChannel"), ChannelUsed));

            // ANI is printed only when bit 0x4 is set; without it, a fixed no-ANI line is written
            // even if ANI holds a value.
            if ((Flags & 0x00000004) > 0) //ANI
                sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("HistoryTRX.ANI"), ANI));
            else
                sb.AppendLine(History.GetGlobalizedStringWithTabStart("HistoryTRX.ANINONE"));

            // Prints the first three AOC bytes when bit 0x8 is set, which relies on AOCData having
            // at least three elements.
            if ((Flags & 0x00000008) > 0) //AOCData
                sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("HistoryTRX.AOC"), AOCData[0], AOCData[1], AOCData[2]));
            else
                sb.AppendLine(History.GetGlobalizedStringWithTabStart("HistoryTRX.AOCNONE"));

            // A null BoardType becomes 0 and takes the default branch, the same as any unknown
            // board.
            switch (BoardType ?? default(int))
            {
                case 2: //Vision
                    // The Gamma result line shows both the raw GammaErr and its translated text.
                    sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("HistoryTRX.RESULT"), GammaErr, TransmissionStatus(fax)));
                    break;

                case 3: //Brooktrout
                    // The Brooktrout line shows all four call and fax status values plus the
                    // translated text, which comes from TermStat and BTCallResult_Status.
                    sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("HistoryTRX.ResultBrook"), BTCallResult_Status, BTCallResult_LineStatus, BTFaxResult_Status, BTFaxResult_LineStatus, TransmissionStatus(fax)));
                    break;

                default:
                    // For other boards, the raw value shown is HangupStatus, matching the hangup
                    // mapping used by TransmissionStatus.
                    sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("HistoryTRX.RESULT"), HangupStatus, TransmissionStatus(fax)));
                    break;
            }

            // The transport message line is skipped entirely when the message is null or empty.
            if (!string.IsNullOrEmpty(MsgFromTransport))
                sb.AppendLine(string.Format(History.GetGlobalizedStringWithTabStart("History.Message"), MsgFromTransport));

            // Only an exact 0 gives the no-pages line. A null GoodPageCount goes to the else
            // branch and prints an empty count. The resumed wording needs both bit 0x1 in this
            // record's Flags and bit 0x400000 in the document's Flags.
            if (GoodPageCount == 0)
                sb.AppendLine(History.GetGlobalizedStringWithTabStart("HistoryTRX.PagesSentNone"));
            else
                sb.AppendLine(string.Format((Flags & 0x00000001) > 0 && (fax.Flags & 0x400000L) != 0 ? History.GetGlobalizedStringWithTabStart("History.PagesSentResumed") : History.GetGlobalizedStringWithTabStart("History.PagesSent"), GoodPageCount));

            // Uses Append rather than AppendLine, so the report has no trailing newline. The
            // delegate id shown is taken from the document.
            sb.Append(string.Format(History.GetGlobalizedStringWithTabStart("HistoryTRX.DelegateID"), fax.DelegateID));
            return sb.ToString();

        }

    }
}
