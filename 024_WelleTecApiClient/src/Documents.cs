/*
 * Builds SQL queries over the documents table and wraps each returned row as a Document. Every
 * selecting constructor joins users and DocFiles and left-joins delegates, so each row carries the
 * owner's user ID, the docfile flags and page count, and the delegate permissions next to the
 * document columns. GetSelectionFields supplies that column list, including computed flag columns,
 * and varies it by server version. The Filter-based constructor turns the nested Filter's fields
 * into a list of WHERE fragments, using the static GetFlagParams, GetFlagParams2 and
 * GetStatusParams helpers for flag and status tests, then either counts or selects. Values quoted
 * into the SQL text pass through EscapeSqlLiteral, and times pass through DBDate.
 */
using System;
using System.Collections;
using System.Diagnostics;

using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;


namespace WelleTec.Api.Client
{
    public class Documents : ApiBaseTable
    {
        /// <summary>
        /// Holds the selection criteria read by the Filter-based Documents constructor; null
        /// arrays, null times and empty strings are skipped there, while folder's All default can
        /// still add a condition that hides the trash folder.
        /// </summary>
        public class Filter
        {
            /// <summary>
            /// Every bit in AndFlags must be set and every bit in AndNotFlags must be clear; the
            /// pair becomes one WHERE fragment that must hold on its own.
            /// </summary>
            public FAXFLAG AndFlags = 0;
            public FAXFLAG AndNotFlags = 0;
            /// <summary>
            /// Same pairing as AndFlags/AndNotFlags, applied to the FRFlags2 column through
            /// GetFlagParams2.
            /// </summary>
            public FAXFLAG2 AndFlags2 = 0;
            public FAXFLAG2 AndNotFlags2 = 0;
            /// <summary>
            /// The Or masks are built like the And masks, but their fragment, the FRFlags2 Or
            /// fragment and the status condition are joined with OR, so a row matching any one of
            /// them passes.
            /// </summary>
            public FAXFLAG OrFlags = 0;
            public FAXFLAG OrNotFlags = 0;
            public FAXFLAG2 OrFlags2 = 0;
            public FAXFLAG2 OrNotFlags2 = 0;
            /// <summary>
            /// Statuses to include and to exclude; they produce "IN" and "NOT IN" conditions that
            /// are joined with OR.
            /// </summary>
            public FAXSTAT[] aStatuses = null;
            public FAXSTAT[] aNotStatuses = null;
            /// <summary>
            /// Bit values follow the order of the mask table built in the constructor, so a new
            /// member needs a mask at the matching position in that table.
            /// </summary>
            [FlagsAttribute]
            public enum DocumentTypes : int { None = 0, Fax = 1, Email = 2, Certified = 4, SMS = 8 }
            public Documents.Filter.DocumentTypes DocTypes = DocumentTypes.None;
            /// <summary>
            /// StartTime is inclusive and EndTime exclusive against CreationTime; both go through
            /// Documents.DBDate.
            /// </summary>
            public DateTime? StartTime = null;
            public DateTime? EndTime = null;
            /// <summary>
            /// User IDs and group IDs end up in one parenthesised OR condition, so a document
            /// passes if its owner matches either list.
            /// </summary>
            public string[] astrUserIDs = null;
            public string[] astrGroupIDs = null;
            /// <summary>
            /// Raw SQL conditions, inserted as written and joined with AND.
            /// </summary>
            public string[] astrGeneral = null;
            /// <summary>
            /// AllPlusTrash adds no folder condition; All hides folder index 65534 unless the
            /// server shows trash in the All view; any other value requires an exact FolderIndex
            /// match.
            /// </summary>
            public Folders.ID folder = Folders.ID.All;
            /// <summary>
            /// Only the first 32 characters are matched, through a server function.
            /// </summary>
            public string AniData = null;
            /// <summary>
            /// Only the first space-separated word is inspected to map computed columns to server
            /// functions; the whole string is still passed on.
            /// </summary>
            public string strOrderBy = string.Empty;
            /// <summary>
            /// Paging values are handed unchanged to ExecSelect or ExecCount.
            /// </summary>
            public int iStartRecord = 0;
            public int iMaxRecords = 0;
            public int iMaxRecordCount = 0;
            /// <summary>
            /// When true the constructor calls ExecCount instead of ExecSelect, and the delegates
            /// join is not built.
            /// </summary>
            public bool bJustCount = false;
            /// <summary>
            /// Chooses which delegates row is joined; see the join built at the end of the Filter
            /// constructor.
            /// </summary>
            public int iDelegateHandle = 0;
            /// <summary>
            /// Keeps only documents whose UsnCreated is strictly greater than this value.
            /// </summary>
            public long? UsnCreatedAfter = null;

            public Filter()
            {
                Empty();
            }
            /// <summary>Creates a Clone of this class.</summary>
            /// <returns>Copy of this filter.</returns>
            public Filter Clone()
            {
                // Shallow copy: the status and ID arrays are shared by reference, so changing an
                // element in one filter changes it in the clone as well.
                return new Filter
                {
                    DocTypes = this.DocTypes,
                    AndFlags = this.AndFlags,
                    AndNotFlags = this.AndNotFlags,
                    OrFlags = this.OrFlags,
                    OrNotFlags = this.OrNotFlags,
                    AndFlags2 = this.AndFlags2,
                    AndNotFlags2 = this.AndNotFlags2,
                    OrFlags2 = this.OrFlags2,
                    OrNotFlags2 = this.OrNotFlags2,
                    aStatuses = this.aStatuses,
                    aNotStatuses = this.aNotStatuses,
                    StartTime = this.StartTime,
                    EndTime = this.EndTime,
                    astrUserIDs = this.astrUserIDs,
                    astrGroupIDs = this.astrGroupIDs,
                    astrGeneral = this.astrGeneral,
                    folder = this.folder,
                    AniData = this.AniData,
                    strOrderBy = this.strOrderBy,
                    iStartRecord = this.iStartRecord,
                    iMaxRecords = this.iMaxRecords,
                    iMaxRecordCount = this.iMaxRecordCount,
                    bJustCount = this.bJustCount,
                    iDelegateHandle = this.iDelegateHandle,
                    UsnCreatedAfter = this.UsnCreatedAfter
                };
            }

            /// <summary>
            /// Formats dt as a CONVERT expression with style 120 (year-month-day
            /// hour:minute:second), without the time-zone conversion or range clamp that
            /// Documents.DBDate applies; the constructor uses Documents.DBDate. Parts are not
            /// zero-padded, so month 3 and day 7 appear as "-3-7".
            /// </summary>
            public string DBDate(DateTime dt)
            {
                return string.Format("CONVERT(DATETIME, '{0}-{1}-{2} {3}:{4}:{5}', 120)",
                    dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
            }

            /// <summary>
            /// Returns every criterion except UsnCreatedAfter to its default, so one instance can
            /// be reused for a new query.
            /// </summary>
            public void Empty()
            {
                DocTypes = DocumentTypes.None;
                AndFlags = 0;
                AndNotFlags = 0;
                OrFlags = 0;
                OrNotFlags = 0;
                AndFlags2 = 0;
                AndNotFlags2 = 0;
                OrFlags2 = 0;
                OrNotFlags2 = 0;
                aStatuses = null;
                aNotStatuses = null;
                StartTime = null;
                EndTime = null;
                astrUserIDs = null;
                astrGroupIDs = null;
                astrGeneral = null;
                AniData = null;
                folder = Folders.ID.All;
                strOrderBy = string.Empty;
                iStartRecord = 0;
                iMaxRecords = 0;
                iMaxRecordCount = 0;
                bJustCount = false;
                iDelegateHandle = 0;
            }
        }
        /// <summary>Creates a new Documents table based on the documents visible in a given account.</summary>
        /// <param name="ServerConnection">Pointer back to the server object that owns this.</param>
        /// <param name="Parent">Parent object that owns this.</param>
        internal Documents(Server ServerConnection, object Parent) : base(ServerConnection, Parent)
        {
            // Only the schema call runs and no select is issued, so no rows are fetched here.
            GetSchema(SqlTable.Documents);
        }

        /// <summary>Creates a new Documents table filled with the documents associated with the array of document handles.</summary>
        /// <param name="ServerConnection">Pointer back to the server object that owns this.</param>
        /// <param name="Parent">Parent object that owns this.</param>
        /// <param name="DocumentHandles">Zero or more document handles of the document to fill this with.</param>
        internal Documents(Server ServerConnection, object Parent, params int[] DocumentHandles)
            : base(ServerConnection, Parent)
        {
            // The inner joins drop documents that lack a matching user or docfile row. The left
            // join on delegatee 0 keeps every document; where no such delegate row exists, the
            // isNull defaults in GetSelectionFields fill the delegate columns.
            string strFROM = @"join users on documents.OwnerID = users.handle join DocFiles on documents.docFileDBA = DocFiles.handle ";
            strFROM += @"left join delegates on documents.ownerID = delegates.delegator and delegates.delegatee = 0";
            // The handles become an IN list qualified with the "documents" table name.
            ExecSelect(SqlTable.Documents, FormatParamIn(Column.Documents.handle, DocumentHandles, "documents"), strFROM, true);
        }

        /// <summary>Creates a new Documents table based on the documents visible in a given account.</summary>
        /// <param name="ServerConnection">Pointer back to the server object that owns this.</param>
        /// <param name="Parent">Parent object that owns this.</param>
        /// <param name="UserID">Numeric ID of the account which is to own the documents.</param>
        internal Documents(Server ServerConnection, object Parent, string UserID)
            : base(ServerConnection, Parent)
        {
            // Same joins as the handle constructor.
            string strFROM = @"join users on documents.OwnerID = users.handle join DocFiles on documents.docFileDBA = DocFiles.handle ";
            strFROM += @"left join delegates on documents.ownerID = delegates.delegator and delegates.delegatee = 0";
            // The second condition, ~(Flags | ~8) != 0, equals (~Flags & 8) != 0, so it keeps only
            // documents whose Flags bit of value 8 is clear. For example, Flags 0x0C yields 0 and
            // is excluded, while Flags 0x04 yields 8 and is kept.
            ExecSelect(SqlTable.Documents, FormatParamUserHandleFromID(Column.Documents.OwnerID, UserID)
                                         , string.Format("(~(Documents.{0} | ~{1}) != 0)", Column.Documents.Flags, 8ul)
                                         , strFROM, true);
        }

        /// <summary>Downloads the table by getting the documents with a given user ID and sorted by a certain column.</summary>
        /// <param name="ServerConnection">Same as the other Document constructor.</param>
        /// <param name="Parent">Same as the other Document constructor.</param>        
        /// <param name="UserID">Same as the other Document constructor.</param>
        /// <param name="OrderBy">SQL Column name followed by a possible 'DESC' for descending order.</param>
        /// <param name="startRecord">Where in the list to start (Index origin 0).</param>
        /// <param name="maxRecords">The maximum record count to download.</param>
        /// <param name="maxRecordCount">The maximum number of records to count.</param>
        internal Documents(Server ServerConnection, object Parent, string UserID, string OrderBy, int startRecord, int maxRecords, int maxRecordCount)
            : base(ServerConnection, Parent)
        {
            // Same joins as the constructors above.
            string strFROM = @"join users on documents.OwnerID = users.handle join DocFiles on documents.docFileDBA = DocFiles.handle ";
            strFROM += @"left join delegates on documents.ownerID = delegates.delegator and delegates.delegatee = 0";
            // Same two conditions as the previous constructor, passed as an array. OrderBy goes
            // through as given with an empty mapped expression, unlike the Filter constructor,
            // which can substitute a server function.
            ExecSelect(SqlTable.Documents, new string[]{FormatParamUserHandleFromID(Column.Documents.OwnerID, UserID)
                                         , string.Format("(~(Documents.{0} | ~{1}) != 0)", Column.Documents.Flags, 8ul)}
                                         , OrderBy, string.Empty, startRecord, maxRecords, maxRecordCount, strFROM);
        }

        /// <summary>Creates a new Documents table based on the documents visible in a given account.</summary>
        /// <param name="ServerConnection">Pointer back to the server object that owns this.</param>
        /// <param name="Parent">Parent object that owns this.</param>
        /// <param name="filter">Filter describing which documents to select.</param>
        internal Documents(Server ServerConnection, object Parent, Filter filter)
            : base(ServerConnection, Parent)
        {
            // Collects independent WHERE fragments; each non-empty one is added and the whole list
            // is handed to ExecSelect or ExecCount.
            ArrayList alWhere = new ArrayList();

            // Within each pair, the set-bits test and the clear-bits test are joined with AND.
            string strFagFlagParams = GetFlagParams((ulong)filter.OrFlags, "AND", (ulong)filter.OrNotFlags);
            string strFagFlagParamsAnd = GetFlagParams((ulong)filter.AndFlags, "AND", (ulong)filter.AndNotFlags);

            // The FRFlags2 versions of the same two fragments.
            string strFagFlagParams2 = GetFlagParams2((ulong)filter.OrFlags2, "AND", (ulong)filter.OrNotFlags2);
            string strFagFlagParamsAnd2 = GetFlagParams2((ulong)filter.AndFlags2, "AND", (ulong)filter.AndNotFlags2);

            // An IN list, a NOT IN list, or both joined with OR.
            string strStatusParams = GetStatusParams(filter.aStatuses, filter.aNotStatuses);

            // The first-column Or flags, the status condition and the second-column Or flags are
            // chained with OR into one fragment, so any of them alone can admit a row.
            string strFlagStatuses = CombineSelectConditions(strFagFlagParams, "OR", strStatusParams);
            strFlagStatuses = CombineSelectConditions(strFagFlagParams2, "OR", strFlagStatuses);

            // Added only when at least one of the Or inputs produced text.
            if (strFlagStatuses.Length > 0)
            {
                alWhere.Add(strFlagStatuses);
            }

            // The And fragments are added as separate list entries, so each must hold
            // independently.
            if (strFagFlagParamsAnd.Length > 0)
            {
                alWhere.Add(strFagFlagParamsAnd);
            }

            if (strFagFlagParamsAnd2.Length > 0)
            {
                alWhere.Add(strFagFlagParamsAnd2);
            }

            //<Document Type Filter>

            if (filter.DocTypes != Filter.DocumentTypes.None)
            {

                //Logic taken from SQL Function fnFlagsDerivedTypeNum
                string[] DocumentTypesMasks = new string[] { 
                    string.Format("({0} & 0x{1:x}) = 0",         Column.Documents.FRFlags2, (int)(FAXFLAG2.EMAIL    | FAXFLAG2.SMS_FCS | FAXFLAG2.TOPAGER)) ,
                    string.Format("({0} & 0x{1:x}) = 0x{1:x}",   Column.Documents.FRFlags2, (int)FAXFLAG2.EMAIL) ,
                    string.Format("({0} & 0x{1:x}) = 0x{1:x}",   Column.Documents.FRFlags2, (int)FAXFLAG2.SMS_FCS) ,
                    string.Format("({0} & 0x{1:x}) = 0x{1:x}",   Column.Documents.FRFlags2, (int)FAXFLAG2.TOPAGER) 
                };

                // Gathers one mask test per requested type; they are later wrapped in parentheses
                // and joined with OR.
                ArrayList DocTypesWhereConditions = new ArrayList();

                //Add each requested type 
                int i = 0;
                // Enum.GetValues yields None (0) first, so the member at position i uses mask i-1.
                // None never passes the test below, so index -1 is never read. For example,
                // Fax|Email adds masks 0 and 1.
                foreach (Filter.DocumentTypes type in Enum.GetValues(typeof(Filter.DocumentTypes)))
                {
                    if ((filter.DocTypes & type) != 0)
                        DocTypesWhereConditions.Add(DocumentTypesMasks[i - 1]);
                    // i advances for every member, matched or not, so the position stays in step
                    // with the mask table.
                    ++i;
                }

                //Use parenthesis and OR for the set of requested types
                alWhere.Add("(" + string.Join(" OR ", (string[])DocTypesWhereConditions.ToArray(typeof(string))) + ")");
            }
            //</Document Type Filter>            

            if (filter.StartTime != null)
            {
                alWhere.Add(string.Format("({0} >= {1})"
                                         , Column.Documents.CreationTime
                                         , DBDate((DateTime)filter.StartTime)
                                         )
                           );
            }

            // Exclusive upper bound, so back-to-back ranges that share a boundary never both
            // include the same document.
            if (filter.EndTime != null)
            {
                alWhere.Add(string.Format("({0} < {1})"
                                         , Column.Documents.CreationTime
                                         , DBDate((DateTime)filter.EndTime)
                                         )
                           );
            }

            if (filter.UsnCreatedAfter != null)
            {
                // The long value is written as a plain number, without quotes.
                alWhere.Add(string.Format("(Documents.{0} > {1})"
                                         , Column.Documents.UsnCreated, filter.UsnCreatedAfter)
                           );
            }

            // User and group conditions gather here so they can be joined with OR rather than AND.
            ArrayList alUserWhere = new ArrayList();

            // An empty array is treated like null and adds no condition.
            if (filter.astrUserIDs != null && filter.astrUserIDs.Length > 0)
            {
                string[] astrStrings = new string[filter.astrUserIDs.Length];
                for (int i = 0; i < filter.astrUserIDs.Length; i++)
                {
                    // Each ID is escaped and quoted; for example a'b becomes 'a''b'.
                    astrStrings[i] = "'" + EscapeSqlLiteral(filter.astrUserIDs[i]) + "'";
                }
                // The user IDs are turned into owner handles by a subquery on users.
                alUserWhere.Add(string.Format(
                    "( {0} IN(select handle from users where UserID in({1})) )", Column.Documents.OwnerID.ToString(), string.Join(",", astrStrings))
                );
            }
            // Each group adds its own membership test; all of them sit in the same OR list as the
            // user condition.
            if (filter.astrGroupIDs != null && filter.astrGroupIDs.Length > 0)
            {
                for (int i = 0; i < filter.astrGroupIDs.Length; i++)
                {
                    alUserWhere.Add(string.Format(
                        "{0} IN (SELECT {1} FROM dbo.fnGroupMembersFromID('{2}') )", Column.Documents.OwnerID.ToString(), Column.Documents.handle.ToString(), EscapeSqlLiteral(filter.astrGroupIDs[i]))
                    );
                }
            }

            if (alUserWhere.Count > 0)
            {
                // The parentheses keep this OR list from mixing with the AND-joined fragments
                // around it.
                alWhere.Add("(" + string.Join(" OR ", (string[])alUserWhere.ToArray(typeof(string))) + ")");
            }

            if (filter.astrGeneral != null && filter.astrGeneral.Length > 0)
            {
                // All general conditions form one fragment joined with AND.
                alWhere.Add(string.Join(" AND ", filter.astrGeneral));
            }

            // AllPlusTrash skips this whole block, so trashed documents are included.
            if (filter.folder != Folders.ID.AllPlusTrash)
            {
                if (filter.folder != Folders.ID.All)
                {
                    // Any specific folder becomes an exact FolderIndex match.
                    alWhere.Add(FormatParamEqual(Column.Documents.FolderIndex, (int)filter.folder));
                }
                else // If All view is requested and the display trash setting is false, trashed faxes are left out.
                    if (!m_server.RemoteServer.ShowTrashInAllView)
                    {
                        alWhere.Add(FormatParam(Column.Documents.FolderIndex, "!=", "'{0}'", 65534));
                    }
            }

            // A null or empty ANI string adds no condition.
            if (!string.IsNullOrEmpty(filter.AniData))
            {
                // Truncation happens before escaping, so doubled quotes can make the literal
                // longer than 32 characters.
                string strAniFilter = string.Format("dbo.fnDocumentCountMatchingANIRecords(documents.handle, '{0}') > 0",
                EscapeSqlLiteral(
                    //ANI max length is 32 - use only the first 32 chars if caller requested more than this
                    filter.AniData.Length < 32
                    ? filter.AniData
                    : filter.AniData.Substring(0, 32)
                )
                );
                alWhere.Add(strAniFilter);
            }

            string strOrderByColumnName;
            string strOrderBy = string.Empty;

            // The assert fires only in debug builds; the check below handles null in every build
            // by treating it as no column.
            Debug.Assert(filter.strOrderBy != null);
            if (filter.strOrderBy != null)
            {
                // For example, "flagViewed DESC" yields "flagViewed", which maps to
                // fnDocumentViewedStatus below.
                strOrderByColumnName = filter.strOrderBy.Split(' ')[0];
            }
            else
            {
                strOrderByColumnName = string.Empty;
            }

            // The case labels are the computed-column aliases from GetSelectionFields; each is
            // replaced by a server function keyed on Documents.handle or OwnerID.
            switch (strOrderByColumnName)
            {
                case "OwnerIDStr":
                    strOrderBy = "dbo.fnUserIDFromHandle(Documents.OwnerID)"; //Use User ID instead of user handle
                    break;
                case "flagSentReceived":
                    strOrderBy = "dbo.fnDocumentSentReceivedStatus(Documents.handle)"; //Use Documents.frflags2 and Documents.flags
                    break;
                case "flagViewed":
                    strOrderBy = "dbo.fnDocumentViewedStatus(Documents.handle)";  //Use Documents.frflags2 and documents.flags
                    break;
                case "flagPrinted":
                    strOrderBy = "dbo.fnDocumentPrintedStatus(Documents.handle)";  //Use Documents.frflags2 and docfiles.flags
                    break;
                case "flagAttachment":
                    strOrderBy = "dbo.fnDocumentAttachmentStatus(Documents.handle)";  //Use docfiles.flags
                    break;
                case "flagPDF":
                    strOrderBy = "dbo.fnDocumentPDFStatus(Documents.handle)";   //Use Documents.frflags2 and Documents.flags2 and DocFile.flags
                    break;
                case "flagType":
                    strOrderBy = "dbo.fnDocumentType(Documents.handle)";     //Use Documents.frflags2 and Documents.flags
                    break;
                case "fileFlags":
                    strOrderBy = "dbo.fnGetFileFlagsFromDocumentHandle(Documents.handle)";   //Use Documents.DocFileDBA and DocFiles.Flags
                    break;
                case "filePageCount":
                    strOrderBy = "dbo.fnDocumentPageCount(Documents.handle)";   //Use Documents.DocFileDBA and DocFiles.NumPages;
                    break;
                // Ordinary column names produce an empty expression.
                default:
                    strOrderBy = string.Empty;
                    break;
            }

            if (filter.bJustCount)
            {
                // Counting uses the same WHERE list and paging arguments but builds no join text.
                ExecCount(SqlTable.Documents, alWhere, filter.strOrderBy, strOrderBy, filter.iStartRecord, filter.iMaxRecords, filter.iMaxRecordCount);
            }
            else
            {
                string strFROM = @"join users on documents.OwnerID = users.handle join DocFiles on documents.docFileDBA = DocFiles.handle left join ";
                // The delegatee is 0 when the owner is the delegate handle itself, and the
                // delegate handle otherwise. For example, iDelegateHandle 7 with owner 7 joins
                // delegatee 0, and with owner 5 joins delegatee 7; with iDelegateHandle 0 it
                // always joins 0.
                strFROM += @"delegates on documents.ownerID = delegates.delegator and delegates.delegatee = " + @"(case (documents.ownerID - " + filter.iDelegateHandle + @") when 0 then 0 else " + filter.iDelegateHandle + @" end)";
                ExecSelect(SqlTable.Documents, alWhere, filter.strOrderBy, strOrderBy, filter.iStartRecord, filter.iMaxRecords, filter.iMaxRecordCount, strFROM);
            }
        }

        /// <summary>Gets the Document object at the given row index. (Index origin 0)</summary>
        /// <param name="Index">Index of the document to get.</param>
        public new Document this[int Index]
        {
            get
            {
                // Returns null when Index is at or past the row count; a negative index still
                // reaches Rows and fails there.
                return (Index < m_data.Rows.Count) ? new Document(m_server, this, m_data.Rows[Index]) : null;
            }
        }

        new public Document New()
        {
            // Creates a Document that is not built on any loaded row.
            return new Document(m_server, this);
        }

        internal string DBDate(DateTime dt)
        {
            // Converts through the server's LocalTimeToDBTime before formatting, unlike
            // Filter.DBDate.
            DateTime dtDB = m_server.LocalTimeToDBTime(dt);

            DateTime dtFirst = new DateTime(1753, 1, 1, 0, 0, 0, 0);
            // Earlier values are raised to the earliest date SQL Server DATETIME accepts, so that
            // CONVERT does not fail; DateTime.MinValue, for example, is clamped.
            if (dtDB < dtFirst)
            {
                dtDB = dtFirst;
            }

            return string.Format("CONVERT(DATETIME, '{0}-{1}-{2} {3}:{4}:{5}', 120)",
                dtDB.Year, dtDB.Month, dtDB.Day, dtDB.Hour, dtDB.Minute, dtDB.Second);
        }

        /// <summary>Doubles single quotes so that a value can be placed inside a quoted SQL string.</summary>
        private static string EscapeSqlLiteral(string strValue)
        {
            // Null passes through unchanged; only single quotes are doubled.
            return (strValue == null) ? strValue : strValue.Replace("'", "''");
        }

        /// <summary>Creates a Filter "Where" statement by combining a bitmask value list into a string. (ex. 0x103 = "(flags & 0x103) = 0x103"</summary>
        /// <param name="ulFlags">Flags with a 1 for every term in the comparison.</param>
        /// <param name="strConj">How to combine the comparison with notflags, usually either "AND" or "OR".</param>
        /// <param name="ulNotFlags">Flags with a 1 for every term in the comparison, but all results must be 0. Usually "AND".</param>
        /// <returns>Returns the new where statements such as "(flags & 0x103) = 0x103 AND (flags & 1) = 0"</returns>
        internal static string GetFlagParams(ulong ulFlags, string strConj, ulong ulNotFlags)
        {
            // Both parts start empty, so a zero mask contributes no text.
            string strFlagParams = "";
            string strNotParams = "";

            if (ulFlags != 0)
            {
                // For example, ulFlags 0x14 gives "(Documents.<Flags> & 0x14) = 0x14", which is
                // true only when bits 0x10 and 0x04 are both set.
                strFlagParams = string.Format("(Documents.{0} & 0x{1:x}) = 0x{1:x}", Column.Documents.Flags, ulFlags);
            }
            if (ulNotFlags != 0)
            {
                // For example, ulNotFlags 0x2 gives "... & 0x2) = 0", which is true only when that
                // bit is clear.
                strNotParams = string.Format("(Documents.{0} & 0x{1:x}) = 0", Column.Documents.Flags, ulNotFlags);
            }
            // strConj joins the two parts.
            return CombineSelectConditions(strFlagParams, strConj, strNotParams);
        }

        /// <summary>Same as GetFlagParams, but tests the second flags column.</summary>
        private static string GetFlagParams2(ulong ulFlags, string strConj, ulong ulNotFlags)
        {
            string strFlagParams = "";
            string strNotParams = "";

            if (ulFlags != 0)
            {
                // Same formats as GetFlagParams, but against FRFlags2.
                strFlagParams = string.Format("(Documents.{0} & 0x{1:x}) = 0x{1:x}", Column.Documents.FRFlags2, ulFlags);
            }
            if (ulNotFlags != 0)
            {
                strNotParams = string.Format("(Documents.{0} & 0x{1:x}) = 0", Column.Documents.FRFlags2, ulNotFlags);
            }
            return CombineSelectConditions(strFlagParams, strConj, strNotParams);
        }

        /// <summary>Generates a where clause to filter documents by their current status</summary>
        /// <param name="aStatuses">Filter array of all statuses to include.</param>
        internal static string GetStatusParams(FAXSTAT[] aStatuses, bool bNot)
        {
            string strStatusParams = "";
            // A null or empty array returns an empty string.
            if (aStatuses != null && aStatuses.Length > 0)
            {
                ArrayList alStats = new ArrayList();
                foreach (FAXSTAT Stat in aStatuses)
                {
                    // Each status is cast through UInt16 and written in decimal.
                    ulong ulStat = (UInt16)Stat;
                    alStats.Add(ulStat.ToString());
                }
                // For example, statuses 3 and 5 give "Status  IN (3, 5) " (two spaces) or, with
                // bNot, "Status NOT IN (3, 5) ".
                strStatusParams = string.Format("{0} {1} IN ({2}) ", 
                    Column.Documents.Status, (bNot) ? "NOT" : "", string.Join(", ", (string[])alStats.ToArray(typeof(string))));
            }

            return strStatusParams;
        }

        /// <summary>Returns an SQL formatted statement using Status IN ( LIST OF NUMBERS SEPARATED BY COMMAS )</summary>
        internal static string GetStatusParams(FAXSTAT[] aStatuses, FAXSTAT[] aNotStatuses)
        {
            string strOnStatuses = GetStatusParams(aStatuses, false);
            string strOffStatuses = GetStatusParams(aNotStatuses, true);
            // Either list may be empty; the two conditions are joined with OR.
            return CombineSelectConditions(strOnStatuses, "OR", strOffStatuses);
        }

        public override Type GetContentType()
        {
            return typeof(Document);
        }

        internal override string[] GetSelectionFields()
        {
            string[] aFields;

            // A version of 0 means not yet known; SetServerVersion obtains and returns it.
            uint currentVersion = this.Server.UiServerVersion;

            if (currentVersion == 0)
            {
                currentVersion = Server.SetServerVersion();
            }

            //The CompletionTime column is not selected for older server versions
            if (currentVersion < 2658)
            {
                // This list omits CompletionTime. flagSentReceived is 0 to 3: frFlags2 bit 1024
                // chooses 0/1 or 2/3, and Flags bit 16 chooses within that pair, so bit 1024 set
                // with bit 16 clear gives 2. flagPDF is 2 for docfile bit 16384, otherwise 1 for
                // frflags2 bit 128, otherwise 0. flagType takes the first matching frFlags2 bit in
                // the order 256, 16384, 4096, 32 and gives 4, 3, 2 or 1, else 0. With no delegate
                // row, the delegate IDs default to 0 and the permissions to 65535.
                aFields = new string[] {
                    "documents.handle", "documents.OwnerID", "documents.Flags", "documents.Destination", "documents.ToContactNum", "documents.ToName", "documents.ToCompany", "documents.ToCityState"
                    , "documents.FromName", "documents.FromPhoneNum", "documents.BillInfo1", "documents.BillInfo2", "documents.FaxDIDNum", "documents.OperatorNum"
                    , "documents.GeneralFaxNum", "documents.CallBack", "documents.CreationTime", "documents.ElapsedSendTime", "documents.Status", "documents.ErrorCode"
                    , "documents.Disposition", "documents.TermStat", "documents.RemoteID", "documents.DocFileDBA", "documents.NoteDBA", "documents.FCSFile"
                    , "documents.FCSText", "documents.FaxID", "documents.NotifyChannel", "documents.PhoneUserID", "documents.PhoneEntryID", "documents.DelaySendUntilTime"
                    , "documents.UniqueID", "documents.fcstype", "documents.EmailType", "documents.Priority", "documents.SendChannel", "documents.Custom1"
                    , "documents.BoardSrv", "documents.OldStatus", "documents.OldErrorCode", "documents.PagesInFront", "documents.MaxTries", "documents.TryInterval"
                    , "documents.FolderIndex", "documents.SendNotify", "documents.SecureCSID", "documents.FromNameCont", "documents.AutoFwdCount", "documents.HistChgDateTime"
                    , "documents.TUIFaxDBA", "documents.FRFlags2", "documents.CCListDBA", "documents.CmdData", "documents.AltDestination", "documents.FCSBytes"
                    , "documents.Comment", "documents.ExpiresIn", "documents.RecNotType", "documents.RecNotAddr", "documents.PrefContType", "documents.FRReserved2"
                    , "documents.ServerGUID", "documents.MsgFromTransport", "documents.ObjectGuid", "documents.UsnCreated", "documents.UsnUpdated", "documents.DelegateID" 
                    , "documents.FaxGUID"
                    , "users.UserID AS OwnerIDStr", "case documents.frFlags2 & 1024 when 0 then case documents.flags & 16 when 0 then 0 else 1 end else case documents.flags & 16 when 0 then 2 else 3 end end as flagSentReceived"
                    , "case documents.flags & 4 when 0 then 0 else 1 end as flagViewed", "case documents.flags & 8192 when 0 then 0 else 1 end as flagPrinted"
                    , "case docfiles.flags & 64 when 0 then 0 else 1 end as flagAttachment"
                    , "case docfiles.flags & 16384 when 0 then case documents.frflags2 & 128 when 0 then 0 else 1 end else 2 end as flagPDF"
                    , "case documents.frFlags2 & 256 when 256 then 4 else case documents.frFlags2 & 16384 when 16384 then 3 else case documents.frFlags2 & 4096 when 4096 then 2 else case documents.frFlags2 & 32 when 32 then 1 else 0 end end end end as flagType"
                    , "docfiles.flags As fileFlags", "docfiles.NumPages As filePageCount", "isNull(delegates.Delegator, 0) as Delegator", "isNull(delegates.Delegatee, 0) as Delegatee"
                    , "isNull(delegates.ReadPermissions, 65535) as ReadPermissions", "isNull(delegates.WritePermissions, 65535) as WritePermissions", "isNull(delegates.DeletePermissions, 65535) as DeletePermissions"};
            }
            else
            {
                // Identical to the older list except for the added CompletionTime, so the two
                // lists must be changed together.
                aFields = new string[] {
                    "documents.handle", "documents.OwnerID", "documents.Flags", "documents.Destination", "documents.ToContactNum", "documents.ToName", "documents.ToCompany", "documents.ToCityState"
                    , "documents.FromName", "documents.FromPhoneNum", "documents.BillInfo1", "documents.BillInfo2", "documents.FaxDIDNum", "documents.OperatorNum"
                    , "documents.GeneralFaxNum", "documents.CallBack", "documents.CreationTime", "documents.ElapsedSendTime", "documents.Status", "documents.ErrorCode"
                    , "documents.Disposition", "documents.TermStat", "documents.RemoteID", "documents.DocFileDBA", "documents.NoteDBA", "documents.FCSFile"
                    , "documents.FCSText", "documents.FaxID", "documents.NotifyChannel", "documents.PhoneUserID", "documents.PhoneEntryID", "documents.DelaySendUntilTime"
                    , "documents.UniqueID", "documents.fcstype", "documents.EmailType", "documents.Priority", "documents.SendChannel", "documents.Custom1"
                    , "documents.BoardSrv", "documents.OldStatus", "documents.OldErrorCode", "documents.PagesInFront", "documents.MaxTries", "documents.TryInterval"
                    , "documents.FolderIndex", "documents.SendNotify", "documents.SecureCSID", "documents.FromNameCont", "documents.AutoFwdCount", "documents.HistChgDateTime"
                    , "documents.TUIFaxDBA", "documents.FRFlags2", "documents.CCListDBA", "documents.CmdData", "documents.AltDestination", "documents.FCSBytes"
                    , "documents.Comment", "documents.ExpiresIn", "documents.RecNotType", "documents.RecNotAddr", "documents.PrefContType", "documents.FRReserved2"
                    , "documents.ServerGUID", "documents.MsgFromTransport", "documents.ObjectGuid", "documents.UsnCreated", "documents.UsnUpdated", "documents.DelegateID" 
                    , "documents.FaxGUID", "documents.CompletionTime"
                    , "users.UserID AS OwnerIDStr", "case documents.frFlags2 & 1024 when 0 then case documents.flags & 16 when 0 then 0 else 1 end else case documents.flags & 16 when 0 then 2 else 3 end end as flagSentReceived"
                    , "case documents.flags & 4 when 0 then 0 else 1 end as flagViewed", "case documents.flags & 8192 when 0 then 0 else 1 end as flagPrinted"
                    , "case docfiles.flags & 64 when 0 then 0 else 1 end as flagAttachment"
                    , "case docfiles.flags & 16384 when 0 then case documents.frflags2 & 128 when 0 then 0 else 1 end else 2 end as flagPDF"
                    , "case documents.frFlags2 & 256 when 256 then 4 else case documents.frFlags2 & 16384 when 16384 then 3 else case documents.frFlags2 & 4096 when 4096 then 2 else case documents.frFlags2 & 32 when 32 then 1 else 0 end end end end as flagType"
                    , "docfiles.flags As fileFlags", "docfiles.NumPages As filePageCount", "isNull(delegates.Delegator, 0) as Delegator", "isNull(delegates.Delegatee, 0) as Delegatee"
                    , "isNull(delegates.ReadPermissions, 65535) as ReadPermissions", "isNull(delegates.WritePermissions, 65535) as WritePermissions", "isNull(delegates.DeletePermissions, 65535) as DeletePermissions"};

            }

            return aFields;
        }
    }
}
