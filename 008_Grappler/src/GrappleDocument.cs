/*
 * Serializable record of one document. It holds ids for the document, its root and its owner, the
 * folder box it sits in, and its direction, page count, status and condition. It also carries
 * addressing, billing and company strings, timestamps, state flags, a set of Can* permission flags
 * and tags.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Grappler
{
    [DataContract()]
    public class GrappleDocument
    {
        /// <summary>
        /// Starts Tags as an empty list so tags can be added to a new document without a null
        /// check; the setter can still replace it.
        /// </summary>
        public GrappleDocument()
        {
            Tags = new List<GrappleTag>();
        }

        [DataMember()]
        public string Id { get; set; }

        [DataMember()]
        public string RootId { get; set; }

        [DataMember()]
        public string OwnerId { get; set; }

        /// <summary>
        /// Despite the Id suffix, FolderId is typed as GrappleDocumentBox rather than a string.
        /// </summary>
        [DataMember()]
        public GrappleDocumentBox FolderId { get; set; }

        [DataMember()]
        public GrappleDocumentDirection Direction { get; set; }

        [DataMember()]
        public int PageCount { get; set; }

        [DataMember()]
        public GrappleDocumentStatus Status { get; set; }

        [DataMember()]
        public GrappleDocumentCondition Condition { get; set; }

        [DataMember()]
        public string From { get; set; }

        [DataMember()]
        public string To { get; set; }

        [DataMember()]
        public string Destination { get; set; }

        [DataMember()]
        public string BillingCode1 { get; set; }

        [DataMember()]
        public string BillingCode2 { get; set; }

        [DataMember()]
        public string Company { get; set; }

        [DataMember()]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Nullable, unlike CreateTime, so a missing completion time is null; an unset CreateTime
        /// reads as DateTime.MinValue instead.
        /// </summary>
        [DataMember()]
        public DateTime? TransmitCompleteTime { get; set; }

        /// <summary>
        /// IsContentDeleted, IsArchived and IsDeleted are separate flags; nothing here keeps them
        /// consistent with each other or with Status.
        /// </summary>
        [DataMember()]
        public bool IsContentDeleted { get; set; }

        [DataMember()]
        public bool IsArchived { get; set; }

        [DataMember()]
        public bool IsDeleted { get; set; }

        [DataMember()]
        public bool IsHeldForPreview { get; set; }

        [DataMember()]
        public bool HasCoversheet { get; set; }

        [DataMember()]
        public bool Viewed { get; set; }

        /// <summary>
        /// The Can* flags are stored values that this class never computes, so whoever fills the
        /// object decides which actions are offered.
        /// </summary>
        [DataMember()]
        public bool CanDelete { get; set; }

        [DataMember()]
        public bool CanRetry { get; set; }

        [DataMember()]
        public bool CanRetryToAltDestination { get; set; }

        [DataMember()]
        public bool CanSendNow { get; set; }

        [DataMember()]
        public bool CanCancelSend { get; set; }

        [DataMember()]
        public bool CanPrint { get; set; }

        [DataMember()]
        public bool CanSave { get; set; }

        [DataMember()]
        public bool CanUndelete { get; set; }

        [DataMember()]
        public bool CanView { get; set; }

        [DataMember()]
        public bool CanRoute { get; set; }

        [DataMember()]
        public bool CanResend { get; set; }

        [DataMember()]
        public bool CanForwardInternally { get; set; }

        [DataMember()]
        public bool CanForwardExternally { get; set; }

        [DataMember()]
        public List<GrappleTag> Tags { get; set; }
    }
}
