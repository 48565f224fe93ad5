///////////////////////////////////////////////////////////////////////////
//
//	Column.cs
//
//	Description:
//		These enums define available DB columns between the Transport and SL - 
//			SpoolLibrary.dll; namespaced WelleTec.Api.Common
//
///////////////////////////////////////////////////////////////////////////

using System;

namespace WelleTec.Api.Common
{
    /// <summary>
    /// converted from c-struct COLUMN_NUMBERS in Tables.h
    /// </summary>
    public class Column
    {

        #region public enums

        /// <summary>
        /// Table: BillingCodes
        /// </summary>
        public enum BillCodes
        {
            /// <summary>
            /// No member sets a value, so each takes its zero-based position: handle is 0 and
            /// Description is 4, which the index comments mirror. Inserting or reordering a member
            /// shifts every later value.
            /// </summary>
            handle,			// 0
            Flags,			// 1
            BillInfo1,		// 2
            BillInfo2,		// 3
            Description 	// 4
        }

        /// Table: Configuration
        //  Single-row table with program configuration information.

        public enum Configuration
        {
            /// <summary>
            /// The values stay 0 to 3 even for the two members marked deprecated; removing
            /// BillDesc1 and BillDesc2 would renumber ClusterGUID from 3 to 1.
            /// </summary>
            ServerGUID,		// 0 - Server's unique GUID - Typically same as ClusterGuid
            BillDesc1,		// 1 - DEPRECATED
            BillDesc2,		// 2 - DEPRECATED
            ClusterGUID		// 3 - Cluster GUID- Same as ServerGuid unless cluster is configured
        }

        /// Table: Contacts
        //  Fax machine directory.

        public enum Contacts
        {
            /// <summary>
            /// Values run 0 to 18 in declaration order. Contacts shares names such as handle, Flags
            /// and BillInfo1 with other enums here, but each nested enum is its own type, so
            /// Contacts.BillInfo1 is 12 while BillCodes.BillInfo1 is 2.
            /// </summary>
            handle,					// 0
            Flags,					// 1
            OwnerHandle,			// 2  - handle of owning user
            ID,						// 3  - object is polymorphic and may be an enum from ContactType
            Name,					// 4
            Company,				// 5
            Address1,				// 6
            City,					// 7
            PrimaryFax,				// 8	(Address if ContactType is a fax contact)
            SecondaryFax,			// 9
            EmailAddress,			// 10
            MobilePhone,			// 11
            BillInfo1,				// 12
            BillInfo2,				// 13
            PrimaryVoice,			// 14
            SecondaryVoice,			// 15
            Notes,					// 16
            SecureCSID,				// 17
            ContactType				// 18 - type of contact (ie. Fax, EMail, SMS etc.)
        }

        /// Table: Delegates
        //  Permissions

        public enum Delegates
        {
            handle,					// 0
            Flags,					// 1
            /// <summary>
            /// Delegator and Delegatee are 2 and 3; swapping their order in the declaration would
            /// swap the values stored or read through these names without any compile error.
            /// </summary>
            Delegator,				// 2 - FK to UserHandle:Handle of delegator
            Delegatee,				// 3 - FK to UserHandle:Handle of delegatee
            /// <summary>
            /// The four permission members take 4 through 7 in the order read, write, delete, misc;
            /// the uneven alignment of their index comments does not affect the values.
            /// </summary>
            ReadPermissions,	// 4
            WritePermissions,	// 5
            DeletePermissions,// 6
            MiscPermissions		// 7
        }

        /// Table: DistributionListContents
        /// Contains ContactHandle and UserHandle members.

        public enum DistributionListContents
        {
            /// <summary>
            /// Unlike Contacts, this enum has no Flags member, so ID is 1 here while Contacts.ID is
            /// 3.
            /// </summary>
            handle,					// 0
            ID,						// 1 - obect is polymorphic and may be an enum from ContactType
            Name,					// 2
            ContactType,			// 3 - type of contact (ie. Fax, EMail, SMS etc.)
            Destination				// 4 - fax number, email, sms for contact, formatted user id for the user
            // IsGroup is insured to be FALSE since groups are not permitted in a DL
        }

        /// Table: DistributionLists
        //  Distribution list info => Contacts in those lists.

        public enum DistributionLists
        {
            /// <summary>
            /// Numbering starts at ListHandle rather than at a handle member, so ListHandle is 0
            /// and ContactType is 3.
            /// </summary>
            ListHandle,		// 0
            ItemHandle,		// 1
            Extension,		// 2
            ContactType		// 3
        }

        /// Table: DocFiles
        //  Approximation of document disk files.

        public enum DocFiles
        {
            /// <summary>
            /// Values run from handle at 0 to ImageBytes at 14. NumPages is 7 here but 5 in
            /// LibraryDocuments, since each enum numbers only its own members.
            /// </summary>
            handle,					// 0
            Flags,					// 1
            Links,					// 2
            JobID,					// 3
            DocType,				// 4
            BodyFilename,			// 5
            InputFilename,			// 6
            NumPages,				// 7
            PaperNum,				// 8
            PrintJobType,			// 9
            FineMode,				// 10
            BFTFile,				// 11
            BFTBytes,				// 12
            OrigBFTName,			// 13
            ImageBytes				// 14
        }

        /// Table: Documents
        //  Approximation of transmitted "documents" -  base of the tables they
        //	  which they are the base.

        public enum Documents
        {
            // for use by History as well (notable exception - some columns)
            handle,					// 0
            /// <summary>
            /// handle takes 0 above this, and every later member counts on by one up to UsnCreated
            /// at 66, so the enum has 67 members.
            /// </summary>
            OwnerID,				// 1
            Flags,					// 2
            Destination,			// 3
            ToContactNum,			// 4
            ToName,					// 5
            ToCompany,				// 6
            ToCityState,			// 7
            FromName,				// 8
            FromPhoneNum,			// 9
            BillInfo1,				// 10
            BillInfo2,				// 11
            FaxDIDNum,				// 12
            OperatorNum,			// 13
            GeneralFaxNum,			// 14
            CallBack,				// 15
            CreationTime,			// 16
            ElapsedSendTime,		// 17
            Status,					// 18
            ErrorCode,				// 19
            Disposition,			// 20
            TermStat,				// 21
            RemoteID,				// 22
            DocFileDBA,				// 23
            NoteDBA,				// 24
            FCSFile,				// 25
            FCSText,				// 26
            FaxID,					// 27
            NotifyChannel,	// 28
            PhoneUserID,			// 29
            PhoneEntryID,	// 30
            DelaySendUntilTime, // 31
            UniqueID,				// 32
            fcstype,	// 33
            EmailType,	// 34
            Priority,	// 35
            SendChannel,		// 36
            Custom1,	// 37
            BoardSrv,			// 38
            OldStatus,	// 39
            OldErrorCode,	// 40
            PagesInFront, // 41
            MaxTries,	// 42
            TryInterval,// 43
            FolderIndex,// 44
            SendNotify,	// 45
            SecureCSID,	// 46
            FromNameCont, // 47
            AutoFwdCount, // 48
            HistChgDateTime, // 49
            TUIFaxDBA,	// 50
            FRFlags2, // 51
            CCListDBA, // 52
            CmdData,                // 53
            AltDestination,			// 54
            FCSBytes,// 55
            Comment, // 56
            ExpiresIn, // 57
            RecNotType, // 58
            RecNotAddr, // 59
            PrefContType,           // 60
            /// <summary>
            /// ServerGUID (61) and ServerGuid (63) differ only in letter case; C# names are
            /// case-sensitive, so both compile as separate members with separate values.
            /// </summary>
            ServerGUID,             // 61
            MsgFromTransport,       // 62
            ServerGuid,             // 63
            DelegateID,             // 64
            FaxGUID,                // 65
            UsnCreated              // 66
        }

        /// Table: ExpandedContacts
        //  Reunion of Contacts and DistributionLists tables.
        //	  NOTE: contact's "ID" field is usually what follows "Name" but this
        //			is destination list's name so it makes no sense on
        //			destination lists compound views, hence it is omitted from
        //			this view
        public enum ExpandedContacts
        {
            /// <summary>
            /// Numbering starts at Name = 0 with no contact ID after it, so Company is 1 here but 5
            /// in Contacts, and values from the two enums do not line up.
            /// </summary>
            Name,					// 0
            Company,				// 1
            City,					// 2
            ContactType,			// 3
            Destination,			// 4
            Voice,					// 5
            SecondaryVoice,			// 6
            ContactHandle,			// 7
            OwnerHandle,			// 8
            ContactID,				// 9
            Flags					// 10
        }


        /// <summary>
        /// table FILESTAT
        ///	  ( FILENAME TEXT, REMOTENAME TEXT, REMOTELOGDIR TEXT, SHORTNAME TEXT );
        /// </summary>
        public enum Files
        {
            /// <summary>
            /// The members follow the column order in the summary, FILENAME as FullPath at 0
            /// through SHORTNAME as ShortName at 3, with Key taking 4 after them.
            /// </summary>
            FullPath,		// 0
            RemoteName,		// 1
            RemoteLogDir,	// 2
            ShortName,		// 3
            Key				// 4
        }

        /// Table: Forms
        //	Cover page forms.

        public enum Forms
        {
            handle,						// 0
            FTFlags,					// 1
            FTNum,						// 2
            FTCode,						// 3
            FTName,						// 4
            FTFilename,					// 5
            FTStartPage,				// 6
            FTNumPages,					// 7
            FTNextType,					// 8
            FTSecurityID,				// 9
            /// <summary>
            /// ServerGUID has no index comment but takes the next value after FTSecurityID (9), so
            /// it is 10.
            /// </summary>
            ServerGUID
        }

        /// Table: Globalization
        //	localization resources

        public enum Globalization
        {
            /// <summary>
            /// The four members are 0 to 3. IsoLanguageName is 2 here but 0 in UserFoldersLoc, as
            /// each enum counts from its own first member.
            /// </summary>
            Namespace,                  // 0
            LocKey,                     // 1
            IsoLanguageName,            // 2
            Data                        // 3
        }

        /// Table: Groups
        //	User Group information.

        public enum Groups
        {
            /// <summary>
            /// Values run from handle at 0 to HotLinkDocAge at 24. The age members are not grouped,
            /// so NewDocAge (19) and FailedDocAge (20) sit after the concurrency settings rather
            /// than beside RecvDocAge (7).
            /// </summary>
            handle,							// 0
            Flags,							// 1
            GroupID,						// 2
            Admin,							// 3
            AltAdmin,						// 4
            GroupFCS,						// 5
            NotifyType,						// 6
            RecvDocAge,						// 7
            SentDocAge,						// 8
            DelDocAge,						// 9
            GroupRoutingCode,				// 10
            SFDType,						// 11
            SFDFlags,						// 12
            ChangeTag,						// 13
            MaxConcurrentPages,		// 14
            MaxConcurrentDocs,		// 15
            ConcurrentDelayTime,	// 16
            ConcurrentStartTime,	// 17
            ConcurrentEndTime,		// 18
            NewDocAge,						// 19
            FailedDocAge,					// 20
            INCSentDocAge,					// 21
            FCSDlgCtrl1,					// 22
            FCSDlgCtrl2,					// 23
            HotLinkDocAge					// 24
        }

        /// <summary>
        /// Table: History
        /// </summary>
        public enum History
        {
            /// <summary>
            /// History has four members, 0 to 3. Each History enum that follows restarts at 0
            /// rather than continuing from TRRecType.
            /// </summary>
            handle,					// 0
            Owner,					// 1
            TRDateTime,				// 2
            TRRecType				// 3
        }

        /// <summary>
        /// HistoryApproved and HistoryDisapproved declare the same three names at the same values
        /// (Flags 0, ApproverID 1, Notes 2). As separate types, a value of one converts to the
        /// other only with an explicit cast.
        /// </summary>
        public enum HistoryApproved
        {
            Flags,						// 0
            ApproverID,					// 1
            Notes						// 2
        }

        /// <summary>
        /// ConvType is 0 and ErrorMsg is 3. Error1 and Error2 are 1 and 2 here, while in
        /// HistoryPrint the same names are 2 and 3.
        /// </summary>
        public enum HistoryConversionError
        {
            ConvType,				// 0
            Error1,			// 1
            Error2,			// 2
            ErrorMsg				// 3
        }

        /// Table: HistoryDisapproved
        //  History of disapproved document.

        public enum HistoryDisapproved
        {
            Flags,					// 0
            ApproverID,				// 1
            Notes					// 2
        }

        /// <summary>
        /// Flags is 0, Error is 1 and RoutePath is 2.
        /// </summary>
        public enum HistoryFileRouted
        {
            Flags,							// 0
            Error,				// 1
            RoutePath				// 2
        }

        /// <summary>
        /// The eight numeric slots take 3 to 10 and the six string slots take 11 to 16, so adding a
        /// Number9 before String1 would shift every String member up by one.
        /// </summary>
        public enum HistoryGeneric
        {
            GenType,		// 0
            ErrCode,		// 1
            UserID,			// 2
            Number1,		// 3
            Number2,		// 4
            Number3,		// 5
            Number4,		// 6
            Number5,		// 7
            Number6,		// 8
            Number7,		// 9
            Number8,		// 10
            String1,		// 11
            String2,		// 12
            String3,		// 13
            String4,		// 14
            String5,		// 15
            String6			// 16
        }

        //  History Transfer record.

        public enum HistoryInterConnect
        {
            Flags,					// 0
            FromServer,				// 1
            Msg,					// 2
            ErrCode					// 3
        }

        /// <summary>
        /// PrevOwnerID is 1 here, as in HistoryRoute, but Notes is 3 here against 2 there, because
        /// UsersForwardedTo sits between them.
        /// </summary>
        public enum HistoryNetForward
        {
            Flags,						// 0
            PrevOwnerID,					// 1
            UsersForwardedTo,	// 2
            Notes						// 3
        }

        /// <summary>
        /// Only three members: TimeToOCR 0, Error1 1, Msg 2. Error1 here and Error1 in HistoryPrint
        /// (2) are different values.
        /// </summary>
        public enum HistoryOCR
        {
            TimeToOCR,				// 0
            Error1,		// 1
            Msg					// 2
        }

        /// Table: HistoryPrint
        //	History of attempts to print.

        public enum HistoryPrint
        {
            Flags,					// 0
            TimeToPrint,			// 1
            Error1,	// 2
            Error2,	// 3
            PagesPrinted,			// 4
            CopiesPrinted,			// 5
            NetPrintID,				// 6
            Msg						// 7
        }

        /// Table: HistoryRoute
        public enum HistoryRoute
        {
            Flags,						// 0
            PrevOwnerID,					// 1
            Notes						// 2
        }

        /// Table: HistorySecureDocs
        public enum HistorySecureDocs
        {
            /// <summary>
            /// Values run from Flags at 0 to ExtendStatus at 7. TermStat is 6 here, 5 in HistoryTRX
            /// and 21 in Documents.
            /// </summary>
            Flags,						// 0
            SMTPSender,					// 1
            SMTPHost,					// 2
            RemoteIP,					// 3
            UserAgent,					// 4
            CurrentStatus,				// 5
            TermStat,					// 6
            ExtendStatus				// 7
        }

        /// Table: HistoryTRX
        //  Transmission error history.

        public enum HistoryTRX
        {
            /// <summary>
            /// Flags sits at 16 here, not at 0 as in most History enums, because it is declared
            /// after the transmission fields.
            /// </summary>
            ElapsedTime,				// 0
            HangupStatus,				// 1
            BadPageCount,				// 2
            ChannelUsed,				// 3
            Disposition,				// 4
            TermStat,					// 5
            RemoteID,					// 6
            BoardType,					// 7
            GoodPageCount,				// 8
            CXMessageID,				// 9
            FaxNumber,					// 10
            MsgFromTransport,	// 11
            RemoteServer,		// 12
            ANI,				// 13
            AOCData,		// 14
            ISDNCauseVal,	// 15
            Flags,						// 16
            GammaErr,					// 17
            /// <summary>
            /// The four BT result members take 18 to 21 as the last values of the enum; the
            /// semicolon after the closing brace is permitted by C# and changes nothing.
            /// </summary>
            BTCallResult_Status,					// 18
            BTCallResult_LineStatus,				// 19
            BTFaxResult_Status,						// 20
            BTFaxResult_LineStatus					// 21
        };

        /// Table: LibraryDocuments
        //  Approximation of Library documents.

        public enum LibraryDocuments
        {
            handle,					// 0
            Flags,					// 1
            ObjectID,				// 2
            FileName,				// 3
            Description,			// 4
            NumPages,				// 5
            TimesRequestedFOD,		// 6
            TimesUsedLAN,			// 7
            EmbargoDate,			// 8
            ExpireDate,				// 9
            ParentFolder,			// 10
            FolderID,				// 11
            TimesRequestedWEB,		// 12
            LastUsed,				// 13
            FodPassword,			// 14
            /// <summary>
            /// ServerGUID has no index comment and follows FodPassword (14), so it is 15.
            /// </summary>
            ServerGUID
        }

        /// <summary>
        /// ObjectGUID and ServerGUID have no index comments and take 6 and 7, after FDRecognized at
        /// 5.
        /// </summary>
        public enum Locks
        {
            UserID,							// 0
            Module,							// 1
            BlockReads,						// 2
            BlockWrites,					// 3
            FSRecognized,					// 4
            FDRecognized,             // 5
            ObjectGUID,
            ServerGUID
        }

        /// Table: NewDocAttachments
        //  Document pages (graphics, application, etc.).

        public enum NewDocAttachments
        {
            handle,					// 0
            NewDocHandle,			// 1 - Points to the owning recipeint (NewDocRecipients:handle)
            Dir,					// 2
            FileName,				// 3
            Password,				// 4
            Native,					// 5
            NativeFileName,			// 6
            AltBody,				// 7
            DeleteSource,			// 8
            Lib,					// 9
            Usage					// 10 - NEW FOR TASKSPECIFICATION
        }

        /// Table: NewDocRecipients
        //  Pending job destinations.

        public enum NewDocRecipients
        {
            handle,							// 0
            NewDocHandle,				// 1
            Type,								// 2
            BillInfo1,					// 3
            BillInfo2,					// 4
            DelaySendUntil,			// 5
            FromName,						// 6
            FromDestination,	// 7
            FromPhoneNum,				// 8
            ToDestination,			// 9
            ToAltDestination,		// 10
            ToCityState,				// 11
            ToCompany,					// 12
            ToContactNum,				// 13
            ToName,							// 14
            SecureCSID,					// 15
            Priority,						// 16
            JobID,							// 17
            CompletionEvent,		// 18
            CoverSheet,					// 19
            AutoDeleteSuccess,	// 20
            AutoDeleteFailure,	// 21
            RecipientNotifyType,		// 22
            RecipientNotifyDestination,	// 23
            PreferredContentType,	// 24
            OwnerPassword,				// 25
            UserPassword,		// 26
            PermAllowPrinting,			// 27
            PermAllowModification,	// 28
            PermAllowExtraction,		// 29
            PermAllowAnnotation,		// 30
            PermAllowSaveAs,				// 31
            CC,			// 32
            ContactHandle,				// 33
            ContactID,						// 34
            /// <summary>
            /// Certified and ObjectGUID have no index comments and follow ContactID (34), so they
            /// are 35 and 36.
            /// </summary>
            Certified,
            ObjectGUID
        }

        /// Table: NewDocs
        //  Pending jobs.

        public enum NewDocs
        {
            handle,					// 0
            UserHandle,				// 1
            Ready,					// 2
            Notes,					// 3
            Subject,				// 4
            /// <summary>
            /// The explicit 5 equals the value BodyCoverPDF would get anyway after Subject (4), so
            /// numbering is unchanged and later members count on from it. Inserting a member before
            /// it would give that member and BodyCoverPDF both 5, which C# accepts without error.
            /// </summary>
            BodyCoverPDF = 5,          // 5
            NotesTXT,				// 6
            HoldForPreview,			// 7
            FineBody,				// 8
            FineCover,				// 9
            SmartResume,			// 10
            FolderIndex,			// 11
            CreationTime,			// 12
            CoverTemplate,			// 13
            Comment,				// 14
            FromGeneralFaxNum, // 15
            FromOperatorNum, // 16
            Forward,				// 17
            DocumentHandle, // 18
            FormID,	// 19
            ServerGUID, // 20
            NeedsApproval, // 21
            /// <summary>
            /// With no explicit values after BodyCoverPDF, DelegateID is 22 and PDFAttachType is
            /// 23.
            /// </summary>
            DelegateID,
            PDFAttachType
        }

        /// <summary>
        /// Two members, handle 0 and Text 1. This nested enum is the type Column.Notes, separate
        /// from the Notes members inside NewDocs or HistoryApproved.
        /// </summary>
        public enum Notes
        {
            handle,					// 0
            Text					// 1
        }

        /// <summary>
        /// Table: Printers
        /// </summary>
        public enum Printers
        {
            /// <summary>
            /// Values run from handle at 0 to ServerGUID at 11. NetPrintID is 2 here and 6 in
            /// HistoryPrint.
            /// </summary>
            handle,				// 0
            Flags,				// 1
            NetPrintID,			// 2
            Description,		// 3
            ServerName,			// 4
            QueueName,			// 5
            PrinterType,		// 6
            Spooled,			// 7
            NovellFormType,		// 8
            DefSize,			// 9
            DefSource,			// 10
            ServerGUID			// 11
        }

        /// <summary>
        /// The member names keep their underscores and capitals as written, and run from WM_EMail
        /// at 0 to Admin at 4.
        /// </summary>
        public enum SecureDocsContacts
        {
            WM_EMail,						// 0
            WM_Password,					// 1
            WM_Date,						// 2
            REMOTE_ADDR,					// 3
            Admin							// 4
        }

        /// <summary>
        /// Recipient (0) and TimeStmp (1) are the only members.
        /// </summary>
        public enum SecureDocsRecipients
        {
            Recipient,						// 0
            TimeStmp						// 1
        }
        /// <summary>
        /// signusers_0 to signusers_2 are three separate members taking 6 to 8, and ServerGUID
        /// follows at 9.
        /// </summary>
        public enum Signatures
        {
            handle,							// 0
            Flags,							// 1
            SignID,							// 2
            SignOwner,						// 3
            SignFile,						// 4
            SignDesc,						// 5
            signusers_0,					// 6
            signusers_1,					// 7
            signusers_2,					// 8
            ServerGUID						// 9
        }

        /// Table: SyncSchedule
        //  Single-row table with synchronization process’ scheduling information.
        //  V9.5.8
        public enum SyncSchedule
        {
            /// <summary>
            /// SyncId is 0 in both SyncSchedule and SyncSetting. Their other members share no
            /// names, and each enum ends at 5.
            /// </summary>
            SyncId,                 // 0
            TimeMarkStart,          // 1
            TimeLastStarted,        // 2
            TimeLastFinished,       // 3
            TimeNextStartSaved,     // 4
            WorkerId                // 5
        }

        /// Table: SyncSetting
        //  Single-row table with synchronization process’ settings (from Sync CPL applet).
        //  V9.5.8
        public enum SyncSetting
        {
            SyncId,                 // 0
            ScheduleCheckInterval,  // 1
            HourlyInterval,         // 2
            DailyHour,              // 3
            Frequency,              // 4
            ForceAsap               // 5
        }

        /// <summary>
        /// UserFolders starts at Owner with no handle member, so Owner is 0 and ParentID is 5.
        /// </summary>
        public enum UserFolders
        {
            Owner,			// 0
            Flags,			// 1
            Type,			// 2
            FolderName,		// 3
            ID,				// 4
            ParentID		// 5
        }

        /// <summary>
        /// FolderName is 2 here but 3 in UserFolders, since the two enums are numbered separately.
        /// </summary>
        public enum UserFoldersLoc
        {
            IsoLanguageName, // 0
            FolderID,        // 1
            FolderName       // 2
        }

        /// <summary>
        /// UserOwner is 0, UserTarget 1 and Type 2. Type is also 2 in UserFolders and
        /// NewDocRecipients, but each belongs to its own enum type.
        /// </summary>
        public enum UserUsers
        {
            UserOwner,              // 0
            UserTarget,             // 1
            Type                    // 2
        }

        /// Table: UserViews
        //	Document views.

        public enum UserViews
        {
            /// <summary>
            /// The first four flag members take 5 to 8 and the second set takes 9 to 12, so each
            /// pair stays four apart: AndFlags is 5 and AndFlags2 is 9.
            /// </summary>
            handle,						// 0
            Owner,						// 1
            ID,							// 2
            ViewName,					// 3
            Comment,					// 4
            AndFlags,					// 5
            AndNotFlags,				// 6
            OrFlags,					// 7
            OrNotFlags,					// 8
            AndFlags2,					// 9
            AndNotFlags2,				// 10
            OrFlags2,					// 11
            OrNotFlags2,				// 12
            StartTime,					// 13
            EndTime,					// 14
            StatusList,					// 15
            StatusNotList,				// 16
            DocTypes,					// 17
            UserIDList,					// 18
            GroupIDList,				// 19
            GeneralList,				// 20
            AniMatch					// 21
        }

        /// Table: Users
        //  Fax system users.

        public enum Users
        {
            /// <summary>
            /// Values run by position from handle at 0 to NotifyInfo at 77. SyncGuid, SyncSource
            /// and SyncUSN have no index comments and take 78, 79 and 80.
            /// </summary>
            handle,							// 0
            GroupID,						// 1
            UserFlags,						// 2
            UserID,							// 3
            UserName,						// 4
            Password,						// 5
            UserDIDNumber,					// 6
            FCSModelName,					// 7
            NotifyType,						// 8
            STDIDNum,						// 9
            STGenFaxNum,					// 10
            STCallback,						// 11
            STOperNum,						// 12
            STFromName,						// 13
            STFromPhone,					// 14
            STToFaxNum,						// 15
            STToContactNum,					// 16
            STToName,						// 17
            STToCompany,					// 18
            STToCityState,					// 19
            AutoPrintNetPrintID,			// 20
            DefaultPrinter,					// 21
            WebImageFormat,					// 22
            LastUpgradedFolderID,			// 23
            AutoSentPrinter,				// 24
            AutoPrintFlags,					// 25
            SubscriberID,					// 26
            UserFlags2,						// 27
            HighestPriority,				// 28
            DefaultPriority,				// 29
            NewDocNotifyUser,				// 30
            RouteType,						// 31
            RouteFmt,						// 32
            AFPhone,						// 33
            SendNotify,						// 34
            ReceiveNotify,					// 35
            UpdateInterval,					// 36
            AutoDelete,						// 37
            DefaultViewScale,				// 38
            AutoOCRFlags,					// 39
            AutoOCRLayout,					// 40
            AutoOCRFormat,					// 41
            AutoOCRExt,						// 42
            AFUser,							// 43
            RouteDeleteAfter,				// 44
            ChangeTag,						// 45
            RouteInfo,						// 46
            NWDSName,						// 47
            Folders,						// 48
            OtherPBID_0,					// 49
            OtherPBID_1,					// 50
            OtherPBID_2,					// 51
            OtherPBID_3,					// 52
            OtherPBPass_0,					// 53
            OtherPBPass_1,					// 54
            OtherPBPass_2,					// 55
            OtherPBPass_3,					// 56
            RPOStartPage,					// 57
            RPOEndPage,						// 58
            RPOFlags,						// 59
            RPORes,							// 60
            RPOSize,						// 61
            RPOSource,						// 62
            RPOOutputBin,					// 63
            RPODuplex,						// 64
            RPOSecurityCode,				// 65
            RPOCopies,						// 66
            EmailRouteForm,					// 67
            RPOAcctCode,					// 68
            RPOPriority,					// 69
            RPOOther,						// 70
            DefaultBI1,						// 71
            DefaultBI2,						// 72
            SID,							// 73 - Microsoft Security Identifier
            EmailAddr,						// 74
            SMSServiceID,					// 75
            MobileAddr,						// 76
            NotifyInfo,						// 77
            SyncGuid,
            SyncSource,
            SyncUSN,
            // The members below take the next free values.
            AutoForwardType = 81,
            /// <summary>
            /// AutoForwardType = 81 matches the value it would get after SyncUSN (80), so no gap
            /// opens. A member inserted after NotifyInfo would push SyncUSN to 81, sharing that
            /// value with AutoForwardType, and C# allows this without error.
            /// </summary>
            AutoForwardInfo = 82,
            RouteCode = 83
        }

        /// Table: Requests
        //  Work requests of the server's queue.

        public enum Requests
        {
            /// <summary>
            /// REQTYPE is the only member, so it is 0.
            /// </summary>
            REQTYPE                 // request type bits (RFApi32.REQUESTS)
        }

        #endregion
    };
}
