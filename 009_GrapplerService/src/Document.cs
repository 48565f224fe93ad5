/*
 * Represents one fax record with its routing, sender, status, scheduling and billing columns, and
 * derives display state from the raw stored values. Private properties cast Flags and FRFlags2
 * into the native flag enums. Public checks then combine those flags with Status and FolderIndex
 * to answer questions such as sent, failed, deleted, viewed or in trash. GetFaxStatusString passes
 * the same decoded values to the native status formatter. HasPages reads through the DocFile
 * navigation, so it needs that link loaded when no cover applies.
 */
using System;
using System.Collections.Generic;
using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;

namespace GrapplerService
{
    /// <summary>
    /// Fax record. Flags, FRFlags2, Status and FolderIndex are raw values decoded through the
    /// WelleTec API enums below.
    /// </summary>
    public class Document
    {
        /// <summary>
        /// Only the two collections are created, so Histories and DocumentTags can be added to at
        /// once. All scalars keep their CLR defaults, which makes strings and nullable numbers
        /// null.
        /// </summary>
        public Document()
        {
            this.Histories = new HashSet<History>();
            this.DocumentTags = new HashSet<DocumentTag>();
        }

        public int handle { get; set; }
        public int OwnerID { get; set; }
        public System.Nullable<long> Flags { get; set; }
        public string Destination { get; set; }
        public string ToContactNum { get; set; }
        public string ToName { get; set; }
        public string ToCompany { get; set; }
        public string ToCityState { get; set; }
        public string FromName { get; set; }
        public string FromPhoneNum { get; set; }
        public string BillInfo1 { get; set; }
        public string BillInfo2 { get; set; }
        public string FaxDIDNum { get; set; }
        public string OperatorNum { get; set; }
        public string GeneralFaxNum { get; set; }
        public System.Nullable<short> CallBack { get; set; }
        public System.Nullable<System.DateTime> CreationTime { get; set; }
        public System.Nullable<long> ElapsedSendTime { get; set; }
        public System.Nullable<int> Status { get; set; }
        public System.Nullable<int> ErrorCode { get; set; }
        public System.Nullable<int> Disposition { get; set; }
        public System.Nullable<int> TermStat { get; set; }
        public string RemoteID { get; set; }
        public System.Nullable<int> DocFileDBA { get; set; }
        public System.Nullable<int> NoteDBA { get; set; }
        public string FCSFile { get; set; }
        public string FCSText { get; set; }
        public System.Nullable<int> FaxID { get; set; }
        public System.Nullable<int> NotifyChannel { get; set; }
        public string PhoneUserID { get; set; }
        public string PhoneEntryID { get; set; }
        public System.Nullable<System.DateTime> DelaySendUntilTime { get; set; }
        public string UniqueID { get; set; }
        public System.Nullable<int> fcstype { get; set; }
        public System.Nullable<short> EmailType { get; set; }
        public System.Nullable<short> Priority { get; set; }
        public System.Nullable<int> SendChannel { get; set; }
        public System.Nullable<int> Custom1 { get; set; }
        public System.Nullable<int> BoardSrv { get; set; }
        public System.Nullable<int> OldStatus { get; set; }
        public System.Nullable<int> OldErrorCode { get; set; }
        public System.Nullable<int> PagesInFront { get; set; }
        public System.Nullable<short> MaxTries { get; set; }
        public System.Nullable<short> TryInterval { get; set; }
        public System.Nullable<int> FolderIndex { get; set; }
        public System.Nullable<int> SendNotify { get; set; }
        public string SecureCSID { get; set; }
        public string FromNameCont { get; set; }
        public System.Nullable<short> AutoFwdCount { get; set; }
        public System.Nullable<System.DateTime> HistChgDateTime { get; set; }
        public System.Nullable<long> TUIFaxDBA { get; set; }
        public System.Nullable<long> FRFlags2 { get; set; }
        public System.Nullable<long> CCListDBA { get; set; }
        public string CmdData { get; set; }
        public string AltDestination { get; set; }
        public System.Nullable<long> FCSBytes { get; set; }
        public string Comment { get; set; }
        public System.Nullable<int> ExpiresIn { get; set; }
        public System.Nullable<short> RecNotType { get; set; }
        public string RecNotAddr { get; set; }
        public System.Nullable<short> PrefContType { get; set; }
        public string FRReserved2 { get; set; }
        public System.Nullable<System.Guid> ServerGUID { get; set; }
        public string MsgFromTransport { get; set; }
        public System.Nullable<System.Guid> ObjectGuid { get; set; }
        public System.Nullable<long> UsnCreated { get; set; }
        public System.Nullable<long> UsnUpdated { get; set; }
        public string DelegateID { get; set; }
        public string FaxGUID { get; set; }
        public System.Nullable<System.DateTime> CompletionTime { get; set; }
    
        /// <summary>
        /// Builds a fully populated record: every nullable number is 0 and every string is "",
        /// while CreationTime, ServerGUID and ObjectGuid stay null. Histories and DocumentTags are
        /// not assigned here and remain null.
        /// </summary>
        public Document(bool makeCDataReady)
        {
            this.OwnerID = 0;
            this.Flags = 0;
            this.Destination = "";
            this.ToContactNum = "";
            this.ToName = "";
            this.ToCompany = "";
            this.ToCityState = "";
            this.FromName = "";
            this.FromPhoneNum = "";
            this.BillInfo1 = "";
            this.BillInfo2 = "";
            this.FaxDIDNum = "";
            this.OperatorNum = "";
            this.GeneralFaxNum = "";
            this.CallBack = 0;
            this.CreationTime = null;
            this.ElapsedSendTime = 0;
            this.Status = 0;
            this.ErrorCode = 0;
            this.Disposition = 0;
            this.TermStat = 0;
            this.RemoteID = "";
            this.DocFileDBA = 0;
            this.NoteDBA = 0;
            this.FCSFile = "";
            this.FCSText = "";
            this.FaxID = 0;
            this.NotifyChannel = 0;
            this.PhoneUserID = "";
            this.PhoneEntryID = "";
            // DelaySendUntilTime receives the current local time instead of null. Unless it is
            // cleared later, GetFaxStatusString reports delayed as true for a record built this
            // way.
            this.DelaySendUntilTime = DateTime.Now;
            this.UniqueID = "";
            this.fcstype = 0;
            this.EmailType = 0;
            this.Priority = 0;
            this.SendChannel = 0;
            this.Custom1 = 0;
            this.BoardSrv = 0;
            this.OldStatus = 0;
            this.OldErrorCode = 0;
            this.PagesInFront = 0;
            this.MaxTries = 0;
            this.TryInterval = 0;
            this.FolderIndex = 0;
            this.SendNotify = 0;
            this.SecureCSID = "";
            this.FromNameCont = "";
            this.AutoFwdCount = 0;
            this.HistChgDateTime = DateTime.Now;
            this.TUIFaxDBA = 0;
            this.FRFlags2 = 0;
            this.CCListDBA = 0;
            this.CmdData = "";
            this.AltDestination = "";
            this.FCSBytes = 0;
            this.Comment = "";
            this.ExpiresIn = 0;
            this.RecNotType = 0;
            this.RecNotAddr = "";
            this.PrefContType = 0;
            this.FRReserved2 = "";
            this.ServerGUID = null;
            this.MsgFromTransport = "";
            this.ObjectGuid = null;
            this.UsnCreated = 0;
            this.UsnUpdated = 0;
            this.DelegateID = "";
            this.FaxGUID = "";
        }
    
        public virtual DocFile DocFile { get; set; }
        public virtual Note Note { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<History> Histories { get; set; }
        public virtual ICollection<DocumentTag> DocumentTags { get; set; }

        /// <summary>
        /// A null Flags becomes the empty flag set, so every test built on FaxFlags reads the flag
        /// as not set. For example, when Flags is null, HasCover is true and IsDeleted is false.
        /// </summary>
        private FAXFLAG FaxFlags => Flags.HasValue ? (FAXFLAG) Flags.Value : 0;
        /// <summary>
        /// Applies the same null-to-empty rule to the second flag word, which is used only when
        /// calling the status formatter.
        /// </summary>
        private FAXFLAG2 FaxFlags2 => FRFlags2.HasValue ? (FAXFLAG2) FRFlags2.Value : 0;
        /// <summary>
        /// A cover is assumed unless one of two suppressing flags is set; both bits must be clear
        /// for the result to be true.
        /// </summary>
        public bool HasCover => (FaxFlags & FAXFLAG.F_FF_NOCOV) == 0 && (FaxFlags & FAXFLAG.F_FF_NOAUTOCOVER) ==0;
        public bool FineCover => (FaxFlags & FAXFLAG.F_FF_FINECVRPG) != 0;
        public bool IsDeleted => (FaxFlags & FAXFLAG.F_FF_DELETE) != 0;
        public bool IsReceived => (FaxFlags & FAXFLAG.F_FF_RECEIVED) != 0;
        /// <summary>
        /// For a record that is not received, exactly one of IsSent and IsFailedSend is true,
        /// decided by whether FaxStatus equals the completed status. Any other status value counts
        /// as failed. A received record gives false for both.
        /// </summary>
        public bool IsSent => !IsReceived && FaxStatus == FAXSTAT.FAXSTAT_COMPLETED;
        public bool IsFailedSend => !IsReceived && FaxStatus != FAXSTAT.FAXSTAT_COMPLETED;
        /// <summary>
        /// A null Status is read as 0 before the enum cast, so this property always returns a
        /// value.
        /// </summary>
        public FAXSTAT FaxStatus => (FAXSTAT) (Status ?? 0);

        /// <summary>
        /// Returns the text built by the native status routine and passes its status category out
        /// through statusType.
        /// </summary>
        public string GetFaxStatusString(out STATUS_TYPE statusType, out bool delayed)
        {
            // A null ErrorCode or PagesInFront is passed as 0. DelaySendUntilTime and ToName are
            // passed as they are, including null.
            RFApi32.GetFaxStatus(FaxStatus, ErrorCode ?? 0, FaxFlags, DelaySendUntilTime, PagesInFront ?? 0,
                FaxFlags2, ToName, out var sbStatus, out statusType);
            // delayed only reports whether a delay time is stored. It does not check whether that
            // time is still in the future.
            delayed = DelaySendUntilTime.HasValue;
            return sbStatus.ToString();
        }

        /// <summary>
        /// A record is viewable only when it is outside the trash folder and not flagged as
        /// deleted.
        /// </summary>
        public bool IsViewable => !IsInTrashFolder && !IsDeleted;
        /// <summary>
        /// A null FolderIndex compares unequal to the trash index, so such a record is never
        /// treated as being in the trash.
        /// </summary>
        public bool IsInTrashFolder => FolderIndex == (int) FOLDER.F_TRASH;
        /// <summary>
        /// Because this short-circuits on HasCover, DocFile is read only when there is no cover. In
        /// that case a null NumPages counts as 0 pages.
        /// </summary>
        public bool HasPages => HasCover || (DocFile.NumPages ?? 0) > 0;
        /// <summary>
        /// Masks Flags directly instead of going through FaxFlags. A null Flags makes the &amp;
        /// null, and null &gt; 0 is false, so such a record is not viewed.
        /// </summary>
        public bool IsViewed => (Flags & (long) FAXFLAG.F_FF_COFLAG) > 0;
    }
}
