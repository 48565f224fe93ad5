/*
 * Entity type mapped by the database context's LibraryDocuments set. Plain properties carry column
 * values, with Nullable types where a column may hold no value, and GroupLibDocs links the related
 * GroupLibDoc rows.
 */
using System;
using System.Collections.Generic;

namespace GrapplerService
{
    public class LibraryDocument
    {
        public LibraryDocument()
        {
            // An empty set lets code add GroupLibDoc links to a newly created document without
            // first checking for null.
            this.GroupLibDocs = new HashSet<GroupLibDoc>();
        }

        public int handle { get; set; }
        public Nullable<long> Flags { get; set; }
        public string ObjectID { get; set; }
        public string Filename { get; set; }
        public string Description { get; set; }
        public Nullable<int> NumPages { get; set; }
        public Nullable<long> TimesRequestedFOD { get; set; }
        public Nullable<long> TimesUsedLAN { get; set; }
        public Nullable<System.DateTime> EmbargoDate { get; set; }
        public Nullable<System.DateTime> ExpireDate { get; set; }
        public Nullable<long> ParentFolder { get; set; }
        public Nullable<long> FolderID { get; set; }
        public Nullable<long> TimesRequestedWEB { get; set; }
        public Nullable<System.DateTime> LastUsed { get; set; }
        public string FodPassword { get; set; }
        public string reserved { get; set; }
        public Nullable<System.Guid> ServerGUID { get; set; }
        public Nullable<System.Guid> ObjectGuid { get; set; }
    
        /// <summary>
        /// Virtual so Entity Framework can override it in a proxy and load the links on first
        /// access.
        /// </summary>
        public virtual ICollection<GroupLibDoc> GroupLibDocs { get; set; }
    }
}
