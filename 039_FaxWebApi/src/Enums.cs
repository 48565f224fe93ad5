/*
 * Defines the integer-backed option sets the fax API uses for account, document, contact-import,
 * notification, template and page choices. Every member has an explicit value, so the integer a
 * name converts to stays fixed whatever the declaration order, and editing a number changes what
 * any existing integer maps to. An uninitialized field of one of these enums holds zero. That zero
 * is None or Never where such a member exists, and Rectangle, Inbound, Unknown, Default or
 * InboundNotifyEmail otherwise.
 */
namespace Fax.WebApi
{
    public enum AccountAction
    {
        None = 0,
        SignOut = 1,
        CreateUserDefinedAccount = 2,
        CreateAccount = 3,
        ChangePassword = 4,
        ChangeProvider = 5,
        InitiatePasswordReset = 6,
        CompletePasswordReset = 7,
    }

    public enum AnnotationShape
    {
        Rectangle = 0,
        Ellipse = 1,
        Text = 2,
    }

    public enum ContactsImportColumn
    {
        None = 0,
        Name = 1,
        NamePrefix = 2,
        NameFirst = 3,
        NameMiddle = 4,
        NameLast = 5,
        NameSuffix = 6,
        Company = 7,
        FaxNumber = 8,
        PhoneNumber = 9,
        Group = 10,
    }

    public enum DocumentAction
    {
        None = 0,
        Retry = 1,
        SendNow = 2,
        Cancel = 3,
        Route = 4,
        Forward = 5,
        Print = 6,
        EmptyTrash = 7,
        Undelete = 8,
        EmptyFolder = 9,
        ReleaseHold = 10,
    }

    /// <summary>
    /// Marked obsolete, so any use compiles with a warning. Its values match DocumentFilter only up
    /// to 7. GlobalInbox is 8 here but 13 there, so casting through the integer turns
    /// DocumentBox.GlobalInbox into DocumentFilter.Received.
    /// </summary>
    [System.Obsolete("Use folder IDs instead")]
    public enum DocumentBox
    {
        None = 0,
        All = 1,
        Inbox = 2,
        Outbox = 3,
        Sent = 4,
        Trash = 5,
        Dump = 6,
        SystemInbox = 7,
        GlobalInbox = 8,
        GlobalOutbox = 9,
    }

    public enum DocumentCondition
    {
        None = 0,
        Processing = 1,
        Waiting = 2,
        Warning = 3,
        Failed = 4,
        Cancelled = 5,
        Succeeded = 6,
    }

    public enum DocumentDirection
    {
        Inbound = 0,
        Outbound = 1,
    }

    public enum DocumentFilter
    {
        None = 0,
        All = 1,
        Inbox = 2,
        Outbox = 3,
        Sent = 4,
        Trash = 5,
        Dump = 6,
        SystemInbox = 7,
        Received = 8,
        Job = 9,
        JobProcessing = 10,
        JobSucceeded = 11,
        JobFailed = 12,
        GlobalInbox = 13,
        GlobalOutbox = 14,
    }

    public enum DocumentStatus
    {
        None = 0,
        /// <summary>
        /// Send job phases occupy 1 to 8, outbound transmission phases 9 to 18 and inbound phases
        /// 19 to 21, each block contiguous with no gaps.
        /// </summary>
        SendJobInitiation = 1,
        SendJobValidation = 2,
        SendJobConversion = 3,
        SendJobCollation = 4,
        SendJobOverlay = 5,
        SendJobExpansion = 6,
        SendJobCancellation = 7,
        SendJobCompletion = 8,

        OutboundInitiation = 9,
        OutboundCoversheet = 10,
        OutboundHolding = 11,
        OutboundHoldForPreview = 12,
        OutboundRetrying = 13,
        OutboundResuming = 14,
        OutboundPending = 15,
        OutboundTransmission = 16,
        OutboundCancellation = 17,
        OutboundCompletion = 18,

        InboundInitiation = 19,
        InboundRoute = 20,
        InboundCompletion = 21,
    }

    public enum FaxResolution
    {
        Default = 0,
        Standard = 1,
        Fine = 2,
    }

    public enum LocalizationIssue
    {
        None = 0,
        Missing = 1,
        Changed = 2,
    }

    public enum NotificationScope
    {
        /// <summary>
        /// Uses the same names and the same values, 0 to 4, as UserActionCondition, so an integer
        /// cast between the two keeps the name.
        /// </summary>
        Never = 0,
        Always = 1,
        SuccessOnly = 2,
        FailOnly = 3,
        SuccessOrFailOnly = 4
    }

    public enum PageLoadReason
    {
        Unknown = 0,
        Print = 1,
        View = 2,
        Save = 3,
    }

    public enum TagType
    {
        None = 0,
        Document = 1,
        User = 2,
        Contact = 3,
    }

    public enum TemplateUsage
    {
        None = 0,
        Coversheet = 1,
        PrintNotification = 2,
        EmailNotification = 3,
    }

    public enum UserAction
    {
        /// <summary>
        /// Inbound actions take 0 to 5 and outbound actions take 6 and 7, so zero here is an
        /// inbound email notification rather than no action.
        /// </summary>
        InboundNotifyEmail = 0,
        InboundNotifyPrint = 1,
        InboundRouteEmail = 2,
        InboundRoutePrint = 3,
        InboundRouteFile = 4,
        InboundRouteFax = 5,
        OutboundNotifyEmail = 6,
        OutboundNotifyPrint = 7,
    }

    public enum UserActionCondition
    {
        Never = 0,
        Always = 1,
        SuccessOnly = 2,
        FailOnly = 3,
        SuccessOrFailOnly = 4,
    }
}
