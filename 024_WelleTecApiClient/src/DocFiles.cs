using System;
using System.Data;

using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;

namespace WelleTec.Api.Client
{
    public class DocFile : ApiBaseRow
    {
        public enum FileFlags : ulong
        {
            NeedsPrescan = 1,
            NeedsBodyConvert = 2,
            NeedsPaperConvert = 4,
            NeedsSignatureConvert = 8,
            NeedsAttachment = 16,
            LibDoc = 32,
            HasBFT = 64,
            NewLib = 128,
            BodyHasAutoPrinted = 256,
            FoundCoverCode = 512,
            DeleteLastPage = 1024,
            CoverOnlyCode = 2048,
            FaxJobImage = 4096,
            DeleteFirstPage = 8192,
            NeedsPDF = 16384,
            NeedsNotesFile = 32768,
        };

        private int m_OwnerHandle;

        internal DocFile(Server ServerConnection, object Parent, int DocFileOwnerHandle) : base(ServerConnection, Parent)
        {
            m_OwnerHandle = DocFileOwnerHandle;
        }

        internal DocFile(Server ServerConnection, object Parent, int DocFileOwnerHandle, DataRow DocumentRow) : base(ServerConnection, Parent, DocumentRow)
        {
            m_OwnerHandle = DocFileOwnerHandle;
        }

        /// <summary>Gets the handle of the user who owns the document of this docfile.</summary>
        public int OwnerHandle
        {
            get
            {
                return m_OwnerHandle;
            }
        }

        /// <summary>Gets or sets the number of other items that share this docfile.</summary>
        public int Links
        {
            get
            {
                return get_intProp(Column.DocFiles.Links);
            }
            set
            {
                set_Prop(Column.DocFiles.Links, value);
            }
        }

        /// <summary>Gets or sets the FAX500 document fine mode to specify when to use
        /// vertical resolution of 3.85 lines/mm instead of 7.7 lines/mm.</summary>
        public int FineMode
        {
            get
            {
                return get_intProp(Column.DocFiles.FineMode);
            }
            set
            {
                set_Prop(Column.DocFiles.FineMode, value);
            }
        }

        /// <summary>Gets or sets the table flags.</summary>
        public FileFlags Flags
        {
            get
            {
                return (FileFlags)get_ulongProp(Column.DocFiles.Flags);
            }
            set
            {
                set_Prop(Column.DocFiles.Flags, (ulong)value);
            }
        }

        /// <summary>True if all of the pages in the document will require conversion before sending.
        /// This must be set true for any prescan documents.
        /// </summary>
        public bool NeedsPrescan
        {
            get
            {
                return (Flags & DocFile.FileFlags.NeedsPrescan) != 0;
            }
            set
            {
                if (value)
                {
                    Flags |= DocFile.FileFlags.NeedsPrescan;
                }
                else
                {
                    Flags &= ~DocFile.FileFlags.NeedsPrescan;
                }
            }
        }

        /// <summary>True if there is an attached BFT.</summary>
        public bool HasAttachment
        {
            get
            {
                return (Flags & DocFile.FileFlags.HasBFT) != 0;
            }
            set
            {
                if (value)
                {
                    Flags |= DocFile.FileFlags.HasBFT;
                }
                else
                {
                    Flags &= ~DocFile.FileFlags.HasBFT;
                }
            }
        }

        /// <summary>True if this document needs a message file. Indicates that the body docfile contains all of the data that will be sent.
        /// This flag will never be true for documents with bodies that are of any of the following types: .GIF, .TIF or .TXT. This flag is only for 'note only' documents of all other body types.
        /// </summary>
        public bool NeedsNotesFile
        {
            get
            {
                return (Flags & DocFile.FileFlags.NeedsNotesFile) != 0;
            }
            set
            {
                if (value)
                {
                    Flags |= DocFile.FileFlags.NeedsNotesFile;
                }
                else
                {
                    Flags &= ~DocFile.FileFlags.NeedsNotesFile;
                }
            }
        }

        /// <summary>Gets or sets the attachment filename root of this file.</summary>
        public string BFTFilename
        {
            get
            {
                return get_strProp(Column.DocFiles.BFTFile);
            }
            set
            {
                set_Prop(Column.DocFiles.BFTFile, value);
            }
        }

        /// <summary>Gets or sets the body filename root of this file.</summary>
        public string BodyFileBaseName
        {
            get
            {
                return get_strProp(Column.DocFiles.BodyFilename);
            }
            set
            {
                set_Prop(Column.DocFiles.BodyFilename, value);
            }
        }

        /// <summary>Gets the PDF conversion filename root of this file.</summary>
        public string PDFBodyFileName
        {
            get
            {
                return BodyFileBaseName + ".PDF";
            }
        }

        /// <summary>True if there needs to be a PDF conversion. </summary>
        public bool NeedsPDF
        {
            get
            {
                return (Flags & DocFile.FileFlags.NeedsPDF) != 0;
            }
            set
            {
                if (value)
                {
                    Flags |= DocFile.FileFlags.NeedsPDF;
                }
                else
                {
                    Flags &= ~DocFile.FileFlags.NeedsPDF;
                }
            }
        }

        /// <summary>Gets the SMS conversion filename root of this file.</summary>
        public string SMSBodyFileName
        {
            get
            {
                return BodyFileBaseName + ".TXT";
            }
        }

        /// <summary>Gets or sets the file to use as the document body BEFORE conversion to BodyFileName.</summary>
        public string InputFilename
        {
            get
            {
                return get_strProp(Column.DocFiles.InputFilename);
            }
            set
            {
                set_Prop(Column.DocFiles.InputFilename, value);
            }
        }

        /// <summary>Gets or sets how many pages long the document is.</summary>
        public int NumPages
        {
            get
            {
                return get_intProp(Column.DocFiles.NumPages);
            }
            set
            {
                set_Prop(Column.DocFiles.NumPages, value);
            }
        }

        /// <summary>Gets or sets how to convert a paper document into a machine readable document.</summary>
        public Form Form
        {
            get
            {
                Form frm = null;
                if ((Flags & DocFile.FileFlags.NeedsPaperConvert) != 0)
                {
                    int nFormNum = get_intProp(Column.DocFiles.PaperNum);
                    if (nFormNum >= 0)
                    {
                        frm = Server.LoadForm(nFormNum);
                    }
                }

                return frm;
            }
            set
            {
                int nFormNum = -1;
                if (value != null)
                {
                    nFormNum = value.Num;
                }
                set_Prop(Column.DocFiles.PaperNum, nFormNum);
                if (nFormNum != -1)
                {
                    Flags |= DocFile.FileFlags.NeedsPaperConvert;
                }
            }
        }

        public LocalFiles GetBFTFiles(string strDir)
        {
            RemoteFiles filesToGet = new RemoteFiles(Server, this, LogicalDirectory.BFT, BFTFilename);
            return filesToGet.Download(strDir);
        }

        public LocalFiles GetSMSFiles(string strDir)
        {
            User owner = m_server.LoadUser(OwnerHandle);
            m_server.DemandPrivacy(owner.UserID);
            m_server.DemandReadPermission(DLGPERM_R.DLGP_VIEWDOCUMENT);
            RemoteFiles filesToGet = new RemoteFiles(Server, this, LogicalDirectory.Image, SMSBodyFileName);
            return filesToGet.Download(strDir);

        }

        /// <summary>Gets the numbered body file with a given printed page number.</summary>
        /// <param name="iPage">Zero-based page number of the body file to retrieve.</param>
        /// <returns>A file name such as {docfilename}.301</returns>
        public string GetBodyFileName(int iPage)
        {
            return string.Format("{0}.{1}", BodyFileBaseName, (301 + iPage) % 1000);
        }
    }

    public class DocFiles : ApiBaseTable
    {
        int m_OwnerHandle;

        internal DocFiles(Server ServerConnection, object Parent, int DocFileOwnerHandle) : base(ServerConnection, Parent)
        {
            GetSchema(SqlTable.DocFiles);
            m_OwnerHandle = DocFileOwnerHandle;            
        }

        internal DocFiles(Server ServerConnection, object Parent, int DocFileOwnerHandle, int DocFileHandle) : this(ServerConnection, Parent, DocFileOwnerHandle)
        {
            ExecSelect(SqlTable.DocFiles, FormatParamEqual(Column.DocFiles.handle, DocFileHandle));
        }

        internal DocFiles(Server ServerConnection, object Parent, string strWhere) : base(ServerConnection, Parent)
        {
            ExecSelect(SqlTable.DocFiles, strWhere);
        }

        /// <summary>Gets the DocFile at the given row index. (Index origin 0)</summary>
        /// <param name="Index">Index of the DocFile to return.</param>
        public new DocFile this[int Index]
        {
            get
            {
                return new DocFile(m_server, this, OwnerHandle, m_data.Rows[Index]);
            }
        }

        /// <summary>Gets the handle of the user who owns the document of this docfile.</summary>
        public int OwnerHandle
        {
            get
            {
                return m_OwnerHandle;
            }
        }

        new public DocFile New()
        {
            return new DocFile(m_server, this, OwnerHandle);
        }
    }
}
