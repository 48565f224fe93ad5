/*
 * Entity type mapped by the context's NewDocs set. Each instance is one row of scalar columns plus
 * virtual links to its attachments, its recipients and the User it references.
 */
using System;
using System.Collections.Generic;

namespace GrapplerService
{
    public class NewDoc
    {
        public NewDoc()
        {
            // Both collections start as empty sets, so attachments and recipients can be added
            // before the first save. NewDocAttachment and NewDocRecipient do not override Equals,
            // so adding the same instance twice still leaves one entry.
            this.NewDocAttachments = new HashSet<NewDocAttachment>();
            this.NewDocRecipients = new HashSet<NewDocRecipient>();
        }

        public long handle { get; set; }
        /// <summary>
        /// Non-nullable, so a new instance carries 0 here until it is set, and 0 is the value that
        /// gets stored.
        /// </summary>
        public int UserHandle { get; set; }
        public Nullable<int> DocumentHandle { get; set; }
        public Nullable<bool> Ready { get; set; }
        public string Notes { get; set; }
        public string Subject { get; set; }
        public Nullable<bool> BodyCoverPDF { get; set; }
        public Nullable<bool> NotesTXT { get; set; }
        public Nullable<bool> HoldForPreview { get; set; }
        public Nullable<bool> FineBody { get; set; }
        public Nullable<bool> FineCover { get; set; }
        public Nullable<bool> SmartResume { get; set; }
        public Nullable<bool> Forward { get; set; }
        public Nullable<int> FolderIndex { get; set; }
        public Nullable<System.DateTime> CreationTime { get; set; }
        public string CoverTemplate { get; set; }
        public string Comment { get; set; }
        public Nullable<System.Guid> ServerGUID { get; set; }
        public string FromOperatorNum { get; set; }
        public string FromGeneralFaxNum { get; set; }
        public Nullable<System.Guid> ObjectGuid { get; set; }
        public string FormID { get; set; }
        public Nullable<bool> NeedsApproval { get; set; }
        public Nullable<System.DateTime> ProcessTime { get; set; }
        public string DelegateID { get; set; }
        public Nullable<int> PDFAttachType { get; set; }
        public string Status { get; set; }
        public Nullable<bool> IsProcessed { get; set; }
    
        /// <summary>
        /// Virtual navigation properties let Entity Framework proxies load the related rows on
        /// first access.
        /// </summary>
        public virtual ICollection<NewDocAttachment> NewDocAttachments { get; set; }
        public virtual ICollection<NewDocRecipient> NewDocRecipients { get; set; }
        public virtual User User { get; set; }
    }
}
