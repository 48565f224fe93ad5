using WelleTec.Api.Common;

namespace GrapplerService
{
    /// <summary>
    /// Delegate row granting one user (or a group through GroupDelegatee) permissions on another
    /// user's faxes.
    /// </summary>
    public class Delegate
    {
        public int handle { get; set; }
        public System.Nullable<long> Flags { get; set; }
        public System.Nullable<int> Delegator { get; set; }
        public System.Nullable<int> Delegatee { get; set; }
        public System.Nullable<long> ReadPermissions { get; set; }
        public System.Nullable<long> WritePermissions { get; set; }
        public System.Nullable<long> DeletePermissions { get; set; }
        public System.Nullable<long> MiscPermissions { get; set; }
        public System.Nullable<System.Guid> ObjectGuid { get; set; }
        public System.Nullable<int> GroupDelegatee { get; set; }
        public virtual User User { get; set; }
        public virtual User User1 { get; set; }
        public virtual Group Group { get; set; }

        /// <summary>
        /// Each Can* property tests one bit of a permission mask. A null mask lifts the comparison
        /// to false, so a missing mask grants nothing.
        /// </summary>
        public bool CanDeleteFaxes => (DeletePermissions & 0x0000000001) > 0;

        public bool CanCreateFaxes => (WritePermissions & 0x0000000001) > 0;

        public bool CanRouteOrForwardFaxes => (WritePermissions & 0x0000000008) > 0;

        /// <summary>
        /// 0x400 is bit 10 of the write mask, e.g. a WritePermissions value of 0x401 allows both
        /// create and move.
        /// </summary>
        public bool CanMoveFaxes => (WritePermissions & 0x0000000400) > 0;

        public bool CanPrintFaxes => (ReadPermissions & 0x0000000004) > 0;
    }
}
