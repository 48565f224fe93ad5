/*
 * Holds one audit row: the action taken, the kind of object audited, when and by whom, the audited
 * value and its server GUID. Two nested enums list action and object-type codes with explicit
 * values.
 */
namespace GrapplerService
{
    public class Audit
    {
        public long ID { get; set; }
        /// <summary>
        /// Action and AuditedType are plain strings, and this class never converts them to or from
        /// the nested enums.
        /// </summary>
        public string Action { get; set; }
        public string AuditedType { get; set; }
        public System.Nullable<System.DateTime> CreationTime { get; set; }
        public string Creator { get; set; }
        public string AuditedValue { get; set; }
        public System.Nullable<System.Guid> ServerGUID { get; set; }
        public enum AuditActions
        {
            Added = 0,
            Modified = 1,
            Deleted = 2,
            Login = 3,
            LogOut = 4,
        }
        public enum AuditType
        {
            None = 0,
            Fax = 1,
            PhoneItem = 2,
            Form = 3,
            Printer = 4,
            User = 5,
            Group = 6,
            Delegate = 7,
            Service = 8,
            History = 9,
            Library = 10,
        }
    }
}
