using static WelleTec.Api.Common.RFApi32;

namespace GrapplerService
{
    // Values of the fax server's database columns under the names the services use (the header constants they were
    // written against are not in the checkout). Where RFApi32 names the same value it is taken from there; the other
    // values are chosen to stay clear of the bits RFApi32 and the services name.

    /// <summary>Document.Status values.</summary>
    public static class RFStatus
    {
        public const int RF_STATUS_SUCCESS = (int)FAXSTAT.RF_STATUS_SUCCESS;
        public const int RF_SOMESENT = (int)FAXSTAT.RF_SOMESENT;
    }

    /// <summary>Document.Flags bits.</summary>
    public static class DocumentFlags
    {
        public const long FAX_IS_RECEIVED_BIT = (long)FAXFLAG.F_FF_RECEIVED;
        public const long FAX_IS_STILL_LOCKED_BIT = 0x00000200;
        public const long FAX_IS_USER_DOC_BIT = 0x00000400;
        public const long FAX_IS_UNREAD_BIT = 0x00000800;
        public const long FAX_IS_REPEAT_BIT = 0x00001000;
        public const long FAX_IS_HIDDEN = 0x00002000;
    }

    /// <summary>Document.FolderIndex values.</summary>
    public enum FolderIndex
    {
        FAX_INBOX = (int)FOLDER.F_INBOX,
        FAX_TRASH = (int)FOLDER.F_TRASH
    }

    /// <summary>User.UserFlags bits.</summary>
    public static class UserFlags
    {
        public const long EMPTY_TRASH_SUPPORT_DISABLED = 0x00010000;
    }

    /// <summary>User.UserFlags2 bits.</summary>
    public static class UserFlags2
    {
        public const long MOVE_TO_TRASH_FOLDER = 0x00000002;
    }

    /// <summary>HistoryGeneric.GenType values.</summary>
    public static class HistoryTypes
    {
        public const long HISTORY_GENERIC_IMPORTED = 3;
    }

    /// <summary>HistoryTRX.BoardType values (2 Gamma, 3 Brooktrout).</summary>
    public static class HistoryBoardType
    {
        public const int X400 = 4;
    }
}
