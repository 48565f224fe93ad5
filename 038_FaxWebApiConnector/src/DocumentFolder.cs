/*
 * Data-contract description of a document folder identified through IId. It has an optional
 * ParentId, a DocumentFilter, an owning UserId and a display name. Flags mark it as built-in,
 * default or trash, and others state which document actions are allowed. Sort options come with a
 * default sort id and direction.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
    [DataContract]
    public class DocumentFolder : IId
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string ParentId { get; set; }

        [DataMember]
        public DocumentFilter Filter { get; set; }

        [DataMember]
        public bool IsBuiltIn { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public bool IsTrash { get; set; }

        /// <summary>
        /// Every Can flag is a plain settable boolean. Nothing in this type links them to IsTrash
        /// or IsBuiltIn, so the code that fills a folder must set them consistently.
        /// </summary>
        [DataMember]
        public bool CanPrint { get; set; }

        [DataMember]
        public bool CanSave { get; set; }

        [DataMember]
        public bool CanUndelete { get; set; }

        [DataMember]
        public bool CanDelete { get; set; }

        [DataMember]
        public bool CanEmpty { get; set; }

        [DataMember]
        public bool CanRetry { get; set; }

        [DataMember]
        public bool CanForwardInternally { get; set; }

        [DataMember]
        public bool CanForwardExternally { get; set; }

        [DataMember]
        public bool CanRoute { get; set; }

        [DataMember]
        public bool CanSendNow { get; set; }

        [DataMember]
        public bool CanCancel { get; set; }

        [DataMember]
        public bool CanResend { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// The default sort is given by DefaultSortId and DefaultSortDescending. Nothing in this
        /// type checks that the id matches one of these options.
        /// </summary>
        [DataMember]
        public ItemDescriptor[] SortOptions { get; set; }

        [DataMember]
        public bool DefaultSortDescending { get; set; }

        [DataMember]
        public string DefaultSortId { get; set; }
    }
}
