/*
 * Defines the data contracts that the Grapple WCF services exchange: users, document pages,
 * imports, logins, recipients, send jobs, tags, templates and tag definitions, plus enums for
 * sorting, filtering, status and condition. In the DataContract types, DataContractSerializer
 * sends only members marked DataMember or EnumMember, and sends them by name, so renaming one
 * changes the wire format for every client. Some classes fill collections or strings in their
 * constructors. The serializer does not run those constructors when it deserializes, so a received
 * object holds only what the sender included.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Grappler
{
    #region helper classes

    /// <summary>
    /// IGrappleAccountService.Create takes one of these with a GrappleLoginInfo. Every member is a
    /// string, and with no constructor they all start null.
    /// </summary>
    [DataContract]
    public class GrappleUser
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public string Username { get; set; }
        [DataMember] public string FaxNumber { get; set; }
        [DataMember] public string EmailAddress { get; set; }
        [DataMember] public string Group { get; set; }
    }

    /// <summary>
    /// Pairs a GrappleUserUsage with a UsageId string; a new instance has Usage None and UsageId
    /// null.
    /// </summary>
    [DataContract]
    public class GrappleUsersWhere
    {
        [DataMember] public GrappleUserUsage Usage { get; set; }
        [DataMember] public string UsageId { get; set; }
    }

    [DataContract]
    public class GrappleUserOrder
    {
        /// <summary>
        /// A public field rather than a property, named after its enum type; DataMember works on
        /// fields too, and it starts as GrappleUserOrderBy.None.
        /// </summary>
        [DataMember] public GrappleUserOrderBy GrappleUserOrderBy;
        [DataMember] public bool Ascending { get; set; }
    }

    [DataContract]
    public enum GrappleUserOrderBy
    {
        [EnumMember] None,
        [EnumMember] DisplayName
    }

    /// <summary>
    /// Item type of IGrappleDocumentService.GetPages and result of GetPage; Page is a plain int
    /// with no range checked here.
    /// </summary>
    [DataContract]
    public class GrappleDocumentPage
    {
        [DataMember] public string DocumentId { get; set; }
        [DataMember] public int Width { get; set; }
        [DataMember] public int Height { get; set; }
        [DataMember] public int HorizontalResolution { get; set; }
        [DataMember] public int VerticalResolution { get; set; }
        [DataMember] public int Page { get; set; }
    }

    /// <summary>
    /// Argument of IGrappleDocumentService.Import. If the sender leaves members out, IsReceived
    /// reads false, the two DateTime members read DateTime.MinValue, and Tags stays null because no
    /// constructor fills it.
    /// </summary>
    [DataContract]
    public class GalagaImportDocument
    {
        [DataMember] public string ExternalId { get; set; }
        [DataMember] public string UserId { get; set; }
        [DataMember] public string FileName { get; set; }
        [DataMember] public bool IsReceived { get; set; }
        [DataMember] public string Csid { get; set; }
        [DataMember] public string Destination { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public DateTime CreationTime { get; set; }
        [DataMember] public DateTime TransmissionTime { get; set; }
        [DataMember] public List<GrappleTag> Tags { get; set; }
    }

    /// <summary>
    /// Passed to Authenticate, Create and ChangePassword in IGrappleAccountService; all four
    /// members are DataMembers, and Roles is a plain array that can be null.
    /// </summary>
    [DataContract]
    public class GrappleLoginInfo
    {
        [DataMember] public string Username { get; set; }

        [DataMember] public string Password { get; set; }

        [DataMember] public string Connect { get; set; }

        [DataMember] public string[] Roles { get; set; }
    }

    /// <summary>
    /// Its Tags are a list of GrappleTag objects, unlike GrappleSendJob, which uses a string
    /// dictionary; they stay null unless set.
    /// </summary>
    [DataContract]
    public class GrappleRecipient
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Company { get; set; }
        [DataMember] public string FaxNumber { get; set; }
        [DataMember] public string PhoneNumber { get; set; }
        [DataMember] public List<GrappleTag> Tags { get; set; }
		[DataMember] public string ContactId { get; set; }
    }

    [DataContract]
    public class GrappleSendJob
    {
        /// <summary>
        /// Fills three collections so that a job built in code can be added to at once.
        /// AttachmentUrls is not among them and stays null, so new
        /// GrappleSendJob().Recipients.Add(r) works but AttachmentUrls.Add(u) throws
        /// NullReferenceException.
        /// </summary>
        public GrappleSendJob()
        {
            Recipients = new List<GrappleRecipient>();
            Tags = new Dictionary<string, string>();
            IncludedDocumentIds = new List<string>();
        }

        [DataMember] public string Id { get; set; }
        [DataMember] public string UserId { get; set; }
        [DataMember] public List<GrappleRecipient> Recipients { get; set; }
        [DataMember] public List<string> AttachmentUrls { get; set; }
        /// <summary>
        /// Nullable, so null marks the send time and the resolution as unset, which is distinct
        /// from DateTime.MinValue or GrappleFaxResolution.Default.
        /// </summary>
        [DataMember] public DateTime? DelaySendTime { get; set; }
        [DataMember] public GrappleFaxResolution? Resolution { get; set; }
        [DataMember] public string CoversheetId { get; set; }
        /// <summary>
        /// Keys are unique, so a tag name occurs once per job: assigning through the indexer
        /// replaces the value, while Add with an existing key throws ArgumentException.
        /// </summary>
        [DataMember] public Dictionary<string, string> Tags { get; set; }
        [DataMember] public GrappleDocumentStatus Status { get; set; }
        /// <summary>
        /// Typed as GrappleDocumentCondition, not GrappleSendJobCondition. The two enums share
        /// names but not numbers: Succeeded is 6 here and 2 in GrappleSendJobCondition, so casting
        /// by number between them changes the state.
        /// </summary>
        [DataMember] public GrappleDocumentCondition Condition { get; set; }
        [DataMember] public List<string> IncludedDocumentIds { get; set; }
        [DataMember] public int DocumentCount { get; set; }
        [DataMember] public DateTime CreateTime { get; set; }
        [DataMember] public bool HoldForPreview { get; set; }
    }

    [DataContract]
    public class GrappleSendJobSettings
    {
        /// <summary>
        /// Starts with empty arrays and an empty dictionary so a settings object built in code can
        /// be enumerated without null checks; CoversheetId and Resolution start null.
        /// </summary>
        public GrappleSendJobSettings()
    {
            AvailableGrappleCoversheetTemplates = new GrappleCoversheetTemplateReference[0];
            AvailableTags = new Dictionary<string, string>();
            AllowedAttachmentExtensions = new string[0];
        }

        [DataMember] public bool CanChangeCoversheet { get; set; }
        [DataMember] public GrappleCoversheetTemplateReference[] AvailableGrappleCoversheetTemplates { get; set; }
        [DataMember] public string CoversheetId { get; set; }
        /// <summary>
        /// A string here, whereas GrappleSendJob.Resolution is a nullable GrappleFaxResolution.
        /// </summary>
        [DataMember] public string Resolution { get; set; }
        [DataMember] public Dictionary<string, string> AvailableTags { get; set; }
        [DataMember] public string[] AllowedAttachmentExtensions { get; set; }
    }

    /// <summary>
    /// Pairs a GrappleSendJob with a list of attachments; Attachments starts empty while Id and Job
    /// start null, and nothing in this class ties Id to Job.Id.
    /// </summary>
    [DataContract]
    public class GrappleServerSendJob
    {
        public GrappleServerSendJob()
        {
            Attachments = new List<GrappleAttachment>();
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public GrappleSendJob Job { get; set; }

        [DataMember]
        public List<GrappleAttachment> Attachments { get; set; }
    }

    [DataContract]
    public class GrappleSendJobOrder
    {
        /// <summary>
        /// Same pattern as GrappleUserOrder: a public field named after its enum, starting at None,
        /// with Ascending false.
        /// </summary>
        [DataMember]
        public GrappleSendJobOrderBy GrappleSendJobOrderBy;

        [DataMember]
        public bool Ascending { get; set; }
    }

    [DataContract]
    public class GrappleTag
    {
        /// <summary>
        /// Name and Value start as empty strings, so a new tag can be compared or joined without a
        /// null check; Id, RelatedId and ETag start null.
        /// </summary>
        public GrappleTag()
        {
            Name = "";
            Value = "";
        }

        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Value { get; set; }
        [DataMember]
        public TagType RelatedType { get; set; }
        [DataMember]
        public string RelatedId { get; set; }
        [DataMember]
        public string ETag { get; set; }
    }

    /// <summary>
    /// A new instance has ContentType String, the enum's first member and value 0, empty Name and
    /// Description, and null Id, TemplateType and ContentUrl.
    /// </summary>
    [DataContract]
    public class GrappleTemplate
    {
        public GrappleTemplate()
        {
            Name = string.Empty;
            Description = string.Empty;
        }
        
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public ContentTypes ContentType { get; set; }

        [DataMember]
        public string TemplateType { get; set; }

        [DataMember]
        public string ContentUrl { get; set; }

        /// <summary>
        /// Nested, so code outside refers to it as GrappleTemplate.ContentTypes.
        /// </summary>
        [DataContract]
        public enum ContentTypes
        {
            [EnumMember]
            String,
            [EnumMember]
            Html,
            [EnumMember]
            Mhtml
        }
    }

    [DataContract]
    public class GrappleTagDefinition
    {
        /// <summary>
        /// Strings start empty rather than null; Visible and Required start false.
        /// </summary>
        public GrappleTagDefinition()
        {
            Name = "";
            DisplayName = "";
            PreferredControlType = "";
            Category = "";
        }

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public bool Visible { get; set; }
        [DataMember]
        public bool Required { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string PreferredControlType { get; set; }
        [DataMember]
        public string Category { get; set; }
    }
    #endregion

    #region enumerations

    [DataContract]
    public enum GrappleContactOrderBy
    {
        [EnumMember]
        None,
        [EnumMember]
        Name,
        [EnumMember]
        Company,
        [EnumMember]
        FaxNumber,
        [EnumMember]
        PhoneNumber,
        [EnumMember]
        NameAndCompany
    }

    [DataContract]
    public enum GrappleDocumentActivityOrderBy
    {
        [EnumMember]
        None,
        [EnumMember]
        Timestamp
    }

    /// <summary>
    /// GrappleDocumentFilter repeats several of these names as separate members with other numbers:
    /// Inbox is 2 here and 4 there, so convert between the two by name, not by value.
    /// </summary>
    [DataContract]
    public enum GrappleDocumentBox
    {
        [EnumMember]
        None,
        [EnumMember]
        All,
        [EnumMember]
        Inbox,
        [EnumMember]
        Outbox,
        [EnumMember]
        Sent,
        [EnumMember]
        Trash,
        [EnumMember]
        Dump,
        [EnumMember]
        SystemInbox
    }

    /// <summary>
    /// None, its first member, is what a new GrappleSendJob.Condition holds.
    /// </summary>
    [DataContract]
    public enum GrappleDocumentCondition
    {
        [EnumMember]
        None,
        [EnumMember]
        Processing,
        [EnumMember]
        Waiting,
        [EnumMember]
        Warning,
        [EnumMember]
        Failed,
        [EnumMember]
        Cancelled,
        [EnumMember]
        Succeeded,
        [EnumMember]
        Standby,
        [EnumMember]
        Hold
    }

    [DataContract]
    public enum GrappleDocumentDirection
    {
        [EnumMember]
        None,
        [EnumMember]
        Inbound,
        [EnumMember]
        Outbound
    }

    /// <summary>
    /// Has no None member, so an unset field of this type is Tiff;
    /// IGrappleDocumentService.GetDocument takes it as its format argument.
    /// </summary>
    [DataContract]
    public enum GrappleDocumentFileFormat
    {
        [EnumMember]
        Tiff,
        [EnumMember]
        Pdf
    }

    /// <summary>
    /// Also has no None member, so an unset filter reads as AllSendJobs, the first member.
    /// </summary>
    [DataContract]
    public enum GrappleDocumentFilter
    {
        [EnumMember]
        AllSendJobs,

        [EnumMember]
        InProgressSendJobs,

        [EnumMember]
        DeliverySuccessSendJobs,

        [EnumMember]
        DeliveryFailureSendJobs,

        [EnumMember]
        Inbox,

        [EnumMember]
        Outbox,

        [EnumMember]
        SystemInbox,

        [EnumMember]
        Trash,

        [EnumMember]
        Sent,

        [EnumMember]
        All,

        [EnumMember]
        Dump,

        [EnumMember]
        Received,
        [EnumMember]
        Successful,
        [EnumMember]
        Partial,
        [EnumMember]
        Unread,
        [EnumMember]
        MonitorFaxReceived,
        [EnumMember]
        Pending,
        [EnumMember]
        MonitorFaxSuccessful,
        [EnumMember]
        MonitorFaxPartial
    }

    /// <summary>
    /// None, as the first member with value 0, is the default sort key.
    /// </summary>
    public enum GrappleDocumentOrderBy
    {
        [EnumMember]
        None,
        [EnumMember]
        To,
        [EnumMember]
        Destination,
        [EnumMember]
        From,
        [EnumMember]
        Company,
        [EnumMember]
        Status,
        [EnumMember]
        Condition,
        [EnumMember]
        CreateTime,
        [EnumMember]
        TransmitCompleteTime,
        [EnumMember]
        PageCount,
        [EnumMember]
        FolderId,
        [EnumMember]
        BillingCode1,
        [EnumMember]
        BillingCode2
    }

    /// <summary>
    /// Stages grouped by prefix: SendJob, Outbound and Inbound steps, then general states from
    /// Preparing to Unknown. Unknown is last, not the default; an unset status is None. A stored
    /// number such as 15 for OutboundPending would point to another stage if members were
    /// reordered.
    /// </summary>
    [DataContract]
    public enum GrappleDocumentStatus
    {
        [EnumMember]
        None,
        [EnumMember]
        SendJobInitiation,
        [EnumMember]
        SendJobValidation,
        [EnumMember]
        SendJobConversion,
        [EnumMember]
        SendJobCollation,
        [EnumMember]
        SendJobOverlay,
        [EnumMember]
        SendJobExpansion,
        [EnumMember]
        SendJobCancellation,
        [EnumMember]
        SendJobCompletion,
        [EnumMember]
        OutboundInitiation,
        [EnumMember]
        OutboundCoversheet,
        [EnumMember]
        OutboundHolding,
        [EnumMember]
        OutboundHoldForPreview,
        [EnumMember]
        OutboundRetrying,
        [EnumMember]
        OutboundResuming,
        [EnumMember]
        OutboundPending,
        [EnumMember]
        OutboundTransmission,
        [EnumMember]
        OutboundCancellation,
        [EnumMember]
        OutboundCompletion,
        [EnumMember]
        InboundInitiation,
        [EnumMember]
        InboundRoute,
        [EnumMember]
        InboundCompletion,
        [EnumMember]
        Preparing,
        [EnumMember]
        Queued,
        [EnumMember]
        Waiting,
        [EnumMember]
        Converting,
        [EnumMember]
        Repeating,
        [EnumMember]
        Sending,
        [EnumMember]
        Received,
        [EnumMember]
        Completed,
        [EnumMember]
        SendingDisabled,
        [EnumMember]
        Held,
        [EnumMember]
        Pending,
        [EnumMember]
        Unknown
    }

    /// <summary>
    /// An unset non-nullable field reads Default; GrappleSendJob.Resolution is nullable, so there
    /// an unset value is null instead.
    /// </summary>
    [DataContract]
    public enum GrappleFaxResolution
    {
        [EnumMember]
        Default,
        [EnumMember]
        Standard,
        [EnumMember]
        Fine
    }

    /// <summary>
    /// Never is the first member and so the default.
    /// </summary>
    [DataContract]
    public enum GrappleNotificationScope
    {
        [EnumMember]
        Never,
        [EnumMember]
        Always,
        [EnumMember]
        SuccessOnly,
        [EnumMember]
        FailOnly,
        [EnumMember]
        SuccessOrFailOnly
    }

    /// <summary>
    /// Lacks Standby and Hold from GrappleDocumentCondition, which GrappleSendJob.Condition uses
    /// instead.
    /// </summary>
    [DataContract]
    public enum GrappleSendJobCondition
    {
        [EnumMember]
        None,
        [EnumMember]
        Processing,
        [EnumMember]
        Succeeded,
        [EnumMember]
        Failed,
        [EnumMember]
        Cancelled,
        [EnumMember]
        Waiting,
        [EnumMember]
        Warning
    }

    [DataContract]
    public enum GrappleSendJobOrderBy
    {
        [EnumMember]
        None,
        [EnumMember]
        CreationTime,
        [EnumMember]
        Condition
    }

    /// <summary>
    /// Used by GrappleUsersWhere.Usage; None, the first member, is what an unset filter holds.
    /// </summary>
    [DataContract]
    public enum GrappleUserUsage
    {
        [EnumMember]
        None,
        [EnumMember]
        RouteTo,
        [EnumMember]
        ForwardTo,
        [EnumMember]
        DefaultAdmin,
        [EnumMember]
        DefaultRoutee,
        [EnumMember]
        Peer,
        [EnumMember]
        Sender,
        [EnumMember]
        Recipient,
        [EnumMember]
        Administrator,
        [EnumMember]
        Port
    }
    #endregion
}
