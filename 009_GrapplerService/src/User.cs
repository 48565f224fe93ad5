/*
 * Entity type mapped by the context's Users set. It holds a user row of settings columns,
 * navigation properties to documents, new documents, tokens, contacts, delegations, folders and
 * two Group references, plus read-only checks over two flag words. UserFlags and UserFlags2 are
 * read through the private Flags and Flags2, which treat null as no bits set, and IsAdministrator,
 * CanDeleteFaxes and CanCreateEditPhonebook each test a single bit on them. The copy constructor
 * builds a new user from a template user's settings, while the parameterless constructor prepares
 * empty collections for a fresh row.
 */
using System;
using System.Collections.Generic;
using static WelleTec.Api.Common.RFApi32;

namespace GrapplerService
{
    public class User
    {
        /// <summary>
        /// Copies every settings column from defaultUser but leaves handle, ObjectGuid,
        /// UserDescription, AutoforwardGroupID and all navigation properties unset. This
        /// constructor does not run the parameterless one, so the seven collections stay null until
        /// assigned. A null defaultUser throws NullReferenceException at the first read.
        /// </summary>
        public User(User defaultUser)
        {
            this.GroupID = defaultUser.GroupID;
            // Copying UserFlags here and UserFlags2 below carries over the template's admin and
            // permission bits, so IsAdministrator and the Can checks give the same answers for the
            // copy.
            this.UserFlags = defaultUser.UserFlags;
            this.UserID = defaultUser.UserID;
            this.UserName = defaultUser.UserName;
            this.Password = defaultUser.Password;
            this.UserDIDNumber = defaultUser.UserDIDNumber;
            this.FCSModelName = defaultUser.FCSModelName;
            this.NotifyType = defaultUser.NotifyType;
            this.STDIDNum = defaultUser.STDIDNum;
            this.STGenFaxNum = defaultUser.STGenFaxNum;
            this.STCallback = defaultUser.STCallback;
            this.STOperNum = defaultUser.STOperNum;
            this.STFromName = defaultUser.STFromName;
            this.STFromPhone = defaultUser.STFromPhone;
            this.STToFaxNum = defaultUser.STToFaxNum;
            this.STToContactNum = defaultUser.STToContactNum;
            this.STToName = defaultUser.STToName;
            this.STToCompany = defaultUser.STToCompany;
            this.STToCityState = defaultUser.STToCityState;
            this.AutoPrintNetPrintID = defaultUser.AutoPrintNetPrintID;
            this.DefaultPrinter = defaultUser.DefaultPrinter;
            this.WebImageFormat = defaultUser.WebImageFormat;
            this.LastUpgradedFolderID = defaultUser.LastUpgradedFolderID;
            this.AutoSentPrinter = defaultUser.AutoSentPrinter;
            this.AutoPrintFlags = defaultUser.AutoPrintFlags;
            this.SubscriberID = defaultUser.SubscriberID;
            this.UserFlags2 = defaultUser.UserFlags2;
            this.HighestPriority = defaultUser.HighestPriority;
            this.DefaultPriority = defaultUser.DefaultPriority;
            this.NewDocNotifyUser = defaultUser.NewDocNotifyUser;
            this.RouteType = defaultUser.RouteType;
            this.RouteFmt = defaultUser.RouteFmt;
            this.AFPhone = defaultUser.AFPhone;
            this.SendNotify = defaultUser.SendNotify;
            this.ReceiveNotify = defaultUser.ReceiveNotify;
            this.UpdateInterval = defaultUser.UpdateInterval;
            this.AutoDelete = defaultUser.AutoDelete;
            this.DefaultViewScale = defaultUser.DefaultViewScale;
            this.AutoOCRFlags = defaultUser.AutoOCRFlags;
            this.AutoOCRLayout = defaultUser.AutoOCRLayout;
            this.AutoOCRFormat = defaultUser.AutoOCRFormat;
            this.AutoOCRExt = defaultUser.AutoOCRExt;
            this.AFUser = defaultUser.AFUser;
            this.RouteDeleteAfter = defaultUser.RouteDeleteAfter;
            this.ChangeTag = defaultUser.ChangeTag;
            this.RouteInfo = defaultUser.RouteInfo;
            this.NWDSName = defaultUser.NWDSName;
            this.Folders = defaultUser.Folders;
            // OtherPBID and OtherPBPass come in four numbered slots, 0 to 3, and each slot is
            // copied separately.
            this.OtherPBID_0 = defaultUser.OtherPBID_0;
            this.OtherPBID_1 = defaultUser.OtherPBID_1;
            this.OtherPBID_2 = defaultUser.OtherPBID_2;
            this.OtherPBID_3 = defaultUser.OtherPBID_3;
            this.OtherPBPass_0 = defaultUser.OtherPBPass_0;
            this.OtherPBPass_1 = defaultUser.OtherPBPass_1;
            this.OtherPBPass_2 = defaultUser.OtherPBPass_2;
            this.OtherPBPass_3 = defaultUser.OtherPBPass_3;
            this.RPOStartPage = defaultUser.RPOStartPage;
            this.RPOEndPage = defaultUser.RPOEndPage;
            this.RPOFlags = defaultUser.RPOFlags;
            this.RPORes = defaultUser.RPORes;
            this.RPOSize = defaultUser.RPOSize;
            this.RPOSource = defaultUser.RPOSource;
            this.RPOOutputBin = defaultUser.RPOOutputBin;
            this.RPODuplex = defaultUser.RPODuplex;
            this.RPOSecurityCode = defaultUser.RPOSecurityCode;
            this.RPOCopies = defaultUser.RPOCopies;
            this.EmailRouteForm = defaultUser.EmailRouteForm;
            // RPOAcctCode is a byte array, so the copy shares the same array instance with the
            // template, and changing its bytes in place changes both users.
            this.RPOAcctCode = defaultUser.RPOAcctCode;
            this.RPOPriority = defaultUser.RPOPriority;
            this.RPOOther = defaultUser.RPOOther;
            this.DefaultBI1 = defaultUser.DefaultBI1;
            this.DefaultBI2 = defaultUser.DefaultBI2;
            this.SID = defaultUser.SID;
            this.EmailAddr = defaultUser.EmailAddr;
            this.SMSServiceID = defaultUser.SMSServiceID;
            this.MobileAddr = defaultUser.MobileAddr;
            this.NotifyInfo = defaultUser.NotifyInfo;
            // The Usn and sync columns are copied as they are, so the copy starts with the
            // template's values rather than values of its own.
            this.UsnCreated = defaultUser.UsnCreated;
            this.UsnUpdated = defaultUser.UsnUpdated;
            this.SyncGuid = defaultUser.SyncGuid;
            this.SyncSource = defaultUser.SyncSource;
            this.SyncUSN = defaultUser.SyncUSN;
            this.SfdUsn = defaultUser.SfdUsn;
            this.IncludeThumbnail = defaultUser.IncludeThumbnail;
            this.ThumbnailFileType = defaultUser.ThumbnailFileType;
            this.ThumbnailPages = defaultUser.ThumbnailPages;
        }

        /// <summary>
        /// Null UserFlags reads as 0, so every USERFLAGS bit tests as clear: for a user with no
        /// flags, IsAdministrator is false and CanDeleteFaxes is true.
        /// </summary>
        private USERFLAGS Flags => this.UserFlags.HasValue ? (USERFLAGS) this.UserFlags.Value : 0;
        /// <summary>
        /// The same null-to-0 rule applies to UserFlags2, so a null value makes
        /// CanCreateEditPhonebook true.
        /// </summary>
        private USERFLAGS2 Flags2 => this.UserFlags2.HasValue ? (USERFLAGS2) this.UserFlags2.Value : 0;
        /// <summary>UserFlags bit of the administrator account (the same bit as USERFLAGS.USER_ADMIN).</summary>
        public enum UserFlagType : long
        {
            /// <summary>
            /// Defined by casting USERFLAGS.USER_ADMIN, so it follows that constant if the
            /// constant's value changes.
            /// </summary>
            UF_SUPER_USER = (long)USERFLAGS.USER_ADMIN
        }

        /// <summary>Group level held in UserFlags2: a plain user has no group-admin bit.</summary>
        public enum GroupLevelType
        {
            /// <summary>
            /// GLT_USER is 0, so it stands for the absence of the group-admin bit rather than a bit
            /// to test; checking for it means checking that the bit is clear.
            /// </summary>
            GLT_USER = 0,
            GLT_GROUPADMIN = 0x00000004
        }

        /// <summary>
        /// True whenever the USER_ADMIN bit is set, whatever the other bits are. For example,
        /// UserFlags holding only that bit gives true, and null gives false.
        /// </summary>
        public bool IsAdministrator => (this.Flags & USERFLAGS.USER_ADMIN) != 0;
        /// <summary>
        /// Inverted test: this is true only while the USER_DELETEFAXES bit is clear, so setting
        /// that bit takes the permission away.
        /// </summary>
        public bool CanDeleteFaxes => (this.Flags & USERFLAGS.USER_DELETEFAXES) == 0;
        /// <summary>
        /// True unless the USER2_DISABLEPHONEBOOKCREATEEDIT bit is set in UserFlags2.
        /// </summary>
        public bool CanCreateEditPhonebook => (this.Flags2 & USERFLAGS2.USER2_DISABLEPHONEBOOKCREATEEDIT) == 0;

        /// <summary>
        /// Used for new rows and by Entity Framework when it materializes rows. All seven
        /// collections start empty, while Group and Group1 stay null.
        /// </summary>
        public User()
        {
            this.Documents = new HashSet<Document>();
            this.NewDocs = new HashSet<NewDoc>();
            this.AuthTokens = new HashSet<AuthToken>();
            this.Contacts = new HashSet<Contact>();
            this.Delegatees = new HashSet<Delegate>();
            this.Delegators = new HashSet<Delegate>();
            this.UserFolders = new HashSet<UserFolder>();
        }
    
        /// <summary>
        /// Not set by the copy constructor, so a copied user holds 0 here until it is assigned.
        /// </summary>
        public int handle { get; set; }
        public Nullable<int> GroupID { get; set; }
        public Nullable<long> UserFlags { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string UserDIDNumber { get; set; }
        public string FCSModelName { get; set; }
        public Nullable<int> NotifyType { get; set; }
        public string STDIDNum { get; set; }
        public string STGenFaxNum { get; set; }
        public Nullable<short> STCallback { get; set; }
        public string STOperNum { get; set; }
        public string STFromName { get; set; }
        public string STFromPhone { get; set; }
        public string STToFaxNum { get; set; }
        public string STToContactNum { get; set; }
        public string STToName { get; set; }
        public string STToCompany { get; set; }
        public string STToCityState { get; set; }
        public string AutoPrintNetPrintID { get; set; }
        public string DefaultPrinter { get; set; }
        public Nullable<short> WebImageFormat { get; set; }
        public Nullable<short> LastUpgradedFolderID { get; set; }
        public string AutoSentPrinter { get; set; }
        public Nullable<int> AutoPrintFlags { get; set; }
        public Nullable<long> SubscriberID { get; set; }
        public Nullable<long> UserFlags2 { get; set; }
        public Nullable<short> HighestPriority { get; set; }
        public Nullable<short> DefaultPriority { get; set; }
        public string NewDocNotifyUser { get; set; }
        public Nullable<short> RouteType { get; set; }
        public Nullable<short> RouteFmt { get; set; }
        public string AFPhone { get; set; }
        public Nullable<int> SendNotify { get; set; }
        public Nullable<int> ReceiveNotify { get; set; }
        public Nullable<int> UpdateInterval { get; set; }
        public Nullable<int> AutoDelete { get; set; }
        public Nullable<int> DefaultViewScale { get; set; }
        public Nullable<int> AutoOCRFlags { get; set; }
        public Nullable<short> AutoOCRLayout { get; set; }
        public Nullable<short> AutoOCRFormat { get; set; }
        public string AutoOCRExt { get; set; }
        public Nullable<short> AFUser { get; set; }
        public Nullable<short> RouteDeleteAfter { get; set; }
        public Nullable<long> ChangeTag { get; set; }
        public string RouteInfo { get; set; }
        public string NWDSName { get; set; }
        public string Folders { get; set; }
        public string OtherPBID_0 { get; set; }
        public string OtherPBID_1 { get; set; }
        public string OtherPBID_2 { get; set; }
        public string OtherPBID_3 { get; set; }
        public string OtherPBPass_0 { get; set; }
        public string OtherPBPass_1 { get; set; }
        public string OtherPBPass_2 { get; set; }
        public string OtherPBPass_3 { get; set; }
        public Nullable<short> RPOStartPage { get; set; }
        public Nullable<short> RPOEndPage { get; set; }
        public Nullable<short> RPOFlags { get; set; }
        public Nullable<short> RPORes { get; set; }
        public Nullable<short> RPOSize { get; set; }
        public Nullable<short> RPOSource { get; set; }
        public Nullable<short> RPOOutputBin { get; set; }
        public Nullable<short> RPODuplex { get; set; }
        public Nullable<int> RPOSecurityCode { get; set; }
        public Nullable<short> RPOCopies { get; set; }
        public Nullable<short> EmailRouteForm { get; set; }
        public byte[] RPOAcctCode { get; set; }
        public Nullable<short> RPOPriority { get; set; }
        public Nullable<short> RPOOther { get; set; }
        public string DefaultBI1 { get; set; }
        public string DefaultBI2 { get; set; }
        public string SID { get; set; }
        public string EmailAddr { get; set; }
        public string SMSServiceID { get; set; }
        public string MobileAddr { get; set; }
        public string NotifyInfo { get; set; }
        public Nullable<System.Guid> ObjectGuid { get; set; }
        public Nullable<long> UsnCreated { get; set; }
        public Nullable<long> UsnUpdated { get; set; }
        public string SyncGuid { get; set; }
        public string SyncSource { get; set; }
        public Nullable<long> SyncUSN { get; set; }
        /// <summary>
        /// A plain long, so a user built with the parameterless constructor stores 0 here unless it
        /// is set.
        /// </summary>
        public long SfdUsn { get; set; }
        public Nullable<short> IncludeThumbnail { get; set; }
        public Nullable<short> ThumbnailFileType { get; set; }
        public Nullable<short> ThumbnailPages { get; set; }
        public string UserDescription { get; set; }
        public Nullable<int> AutoforwardGroupID { get; set; }

        /// <summary>
        /// Virtual so Entity Framework proxies can lazy-load each collection. The connection string
        /// built in WelleTecEntities enables multiple active result sets, which lets such loads run
        /// while another query's reader is still open.
        /// </summary>
        public virtual ICollection<Document> Documents { get; set; }
        public virtual ICollection<NewDoc> NewDocs { get; set; }
        public virtual ICollection<AuthToken> AuthTokens { get; set; }
        public virtual ICollection<Contact> Contacts { get; set; }
        /// <summary>
        /// Delegatees and Delegators share the Delegate type; the mapping model, not this class,
        /// decides which key feeds each.
        /// </summary>
        public virtual ICollection<Delegate> Delegatees { get; set; }
        public virtual ICollection<Delegate> Delegators { get; set; }
        /// <summary>
        /// Group and Group1 are both Group references resolved by the mapping model, and neither
        /// constructor sets them.
        /// </summary>
        public virtual Group Group { get; set; }
        public virtual ICollection<UserFolder> UserFolders { get; set; }
        public virtual Group Group1 { get; set; }
    }
}
