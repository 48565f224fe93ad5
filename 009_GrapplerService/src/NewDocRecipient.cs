/*
 * Entity type mapped by the context's NewDocRecipients set. Each instance is one recipient row
 * with addressing, notification, permission and scheduling columns, plus a virtual NewDoc
 * reference.
 */
using System;

namespace GrapplerService
{
    public class NewDocRecipient
    {
        public long handle { get; set; }
        /// <summary>
        /// Nullable, so a recipient row can be stored with no value here, and it is typed to match
        /// NewDoc.handle (long).
        /// </summary>
        public Nullable<long> NewDocHandle { get; set; }
        public string Type { get; set; }
        public string BillInfo1 { get; set; }
        public string BillInfo2 { get; set; }
        public Nullable<System.DateTime> DelaySendUntil { get; set; }
        public string FromName { get; set; }
        public string FromDestination { get; set; }
        public string FromPhoneNum { get; set; }
        public string ToDestination { get; set; }
        public string ToAltDestination { get; set; }
        public string ToCityState { get; set; }
        public string ToCompany { get; set; }
        public string ToContactNum { get; set; }
        public string ToName { get; set; }
        public string SecureCSID { get; set; }
        /// <summary>
        /// Stored as a nullable byte, so a set value must fit in 0 to 255, and null means no value
        /// was given.
        /// </summary>
        public Nullable<byte> Priority { get; set; }
        public string JobID { get; set; }
        public Nullable<bool> CompletionEvent { get; set; }
        public Nullable<bool> CoverSheet { get; set; }
        public Nullable<bool> AutoDeleteSuccess { get; set; }
        public Nullable<bool> AutoDeleteFailure { get; set; }
        public string RecipientNotifyType { get; set; }
        public string RecipientNotifyDestination { get; set; }
        public string PreferredContentType { get; set; }
        public string OwnerPassword { get; set; }
        public string UserPassword { get; set; }
        /// <summary>
        /// Each PermAllow flag is a separate nullable bool, so null stays distinct from false, and
        /// code that reads it must decide how to treat null.
        /// </summary>
        public Nullable<bool> PermAllowPrinting { get; set; }
        public Nullable<bool> PermAllowModification { get; set; }
        public Nullable<bool> PermAllowExtraction { get; set; }
        public Nullable<bool> PermAllowAnnotation { get; set; }
        public Nullable<bool> PermAllowSaveAs { get; set; }
        public Nullable<bool> CC { get; set; }
        public Nullable<bool> Certified { get; set; }
        public Nullable<System.Guid> ObjectGuid { get; set; }
    
        /// <summary>
        /// Virtual so a lazy-loading proxy can fetch the related NewDoc when it is first read.
        /// </summary>
        public virtual NewDoc NewDoc { get; set; }
    }
}
