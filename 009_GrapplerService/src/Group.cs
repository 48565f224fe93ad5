/*
 * Holds one group row: its numeric handle, its identifier and admin names, its age and concurrency
 * settings, and collections of related delegates, users and library document links.
 * GrappleUserService reads handle, Admin and AltAdmin to work out which groups a caller who is not
 * a super user administers. It then keeps only the users whose GroupID matches one of those
 * handles.
 */
using System;
using System.Collections.Generic;

namespace GrapplerService
{
    public class Group
    {
        /// <summary>
        /// Starts every collection as an empty HashSet, so a new Group can be iterated or have
        /// related rows added without a null check. A setter can still replace any of them.
        /// </summary>
        public Group()
        {
            this.Delegates = new HashSet<Delegate>();
            this.Users = new HashSet<User>();
            this.Users1 = new HashSet<User>();
            this.GroupLibDocs = new HashSet<GroupLibDoc>();
        }

        /// <summary>
        /// A user's GroupID is matched against this key when listing the users of the groups a
        /// caller administers.
        /// </summary>
        public int handle { get; set; }
        public Nullable<long> Flags { get; set; }
        public string GroupID { get; set; }
        /// <summary>
        /// Admin and AltAdmin are each compared upper-cased with the requesting user's UserID in
        /// GrappleUserService. A match on either one, in any letter case, puts this group's users
        /// in that caller's result.
        /// </summary>
        public string Admin { get; set; }
        public string AltAdmin { get; set; }
        public string GroupFCS { get; set; }
        public Nullable<int> NotifyType { get; set; }
        public Nullable<int> RecvDocAge { get; set; }
        public Nullable<int> SentDocAge { get; set; }
        public Nullable<int> DelDocAge { get; set; }
        public string GroupRoutingCode { get; set; }
        public Nullable<int> SFDType { get; set; }
        public Nullable<int> SFDFlags { get; set; }
        public Nullable<long> ChangeTag { get; set; }
        public Nullable<int> MaxConcurrentPages { get; set; }
        public Nullable<int> MaxConcurrentDocs { get; set; }
        public Nullable<System.DateTime> ConcurrentDelayTime { get; set; }
        public Nullable<System.DateTime> ConcurrentStartTime { get; set; }
        public Nullable<System.DateTime> ConcurrentEndTime { get; set; }
        public Nullable<int> NewDocAge { get; set; }
        public Nullable<int> FailedDocAge { get; set; }
        public Nullable<int> INCSentDocAge { get; set; }
        public Nullable<long> FCSDlgCtrl1 { get; set; }
        public Nullable<long> FCSDlgCtrl2 { get; set; }
        public Nullable<int> HotLinkDocAge { get; set; }
        public Nullable<System.Guid> ObjectGuid { get; set; }
        public Nullable<long> UsnCreated { get; set; }
        public Nullable<long> UsnUpdated { get; set; }
        public Nullable<long> ArchiveFlags { get; set; }
        public string ArchivePath { get; set; }
        public Nullable<int> EndErrorAge { get; set; }
        public Nullable<int> EndProbAge { get; set; }
    
        public virtual ICollection<Delegate> Delegates { get; set; }
        public virtual ICollection<User> Users { get; set; }
        public virtual ICollection<User> Users1 { get; set; }
        public virtual ICollection<GroupLibDoc> GroupLibDocs { get; set; }
    }
}
