/*
 * Wraps one attachment row of a new document, mapping each property onto a NewDocAttachments
 * column through the base row's get and set helpers, and adds calls that move file content to and
 * from the remote server. Reading goes through GetImageBytes, which checks privacy and view
 * permission before fetching, while SavePage and SaveImage demand annotate rights on the owning
 * document before writing. The attachment kind lives in a field rather than a column and is sent
 * with every content request, so it must be set before any fetch or save.
 */
namespace WelleTec.Api.Client
{
	using System;
    using System.Data;
	using System.IO;
    using System.Web;
    using WelleTec.Api.Common;
	
    public class Attachment : ApiBaseRow
    {
        /// <summary>
        /// Held outside the row, so attachments built from a DataRow keep the enum's default value
        /// until the AttachmentType setter is used.
        /// </summary>
        private AttachmentType m_Type;

        internal Attachment(Server ServerConnection, object Parent)
            : base(ServerConnection, Parent)
        {
        }

        // for reading attachments
        public Attachment(Server ServerConnection, object Parent, DataRow row)
            : base(ServerConnection, Parent, row)
        {
        }


        // For when we need an archived Attachment
        internal Attachment(Server ServerConnection, object Parent, int iDocumentHandle, AttachmentType AttachmentType)
            : base(ServerConnection, Parent)
        {
            // The handle goes into the row's NewDocHandle column, which the content calls later
            // read to address the document.
            this.NewDocHandle = iDocumentHandle;
            m_Type = AttachmentType;
        }

        public int NewDocHandle
        {
            get
            {
                return get_intProp(Column.NewDocAttachments.NewDocHandle);
            }
            set
            {
                set_Prop(Column.NewDocAttachments.NewDocHandle, value);
            }
        }
        public string FileName
        {
            get
            {
                return get_strProp(Column.NewDocAttachments.FileName);
            }
            set
            {
                set_Prop(Column.NewDocAttachments.FileName, value);
            }
        }

        public string Password
        {
            get
            {
                // The column holds the encrypted text, and the getter decrypts it on each read.
                return RFApi32.strDecrypt(get_strProp(Column.NewDocAttachments.Password), RFApi32.GetEncryptionKey());
            }
            set
            {
                // The value is encrypted to a fixed length of 256 before it is stored, so the
                // column never holds the plain value.
                set_Prop(Column.NewDocAttachments.Password, RFApi32.strEncryptFixedLen(value, RFApi32.GetEncryptionKey(), 256));
            }
        }

        public bool Native
        {
            get
            {
                return get_boolProp(Column.NewDocAttachments.Native);
            }
            set
            {
                set_Prop(Column.NewDocAttachments.Native, value);
            }
        }
        public string NativeFileName
        {
            get
            {
                return get_strProp(Column.NewDocAttachments.NativeFileName);
            }
            set
            {
                set_Prop(Column.NewDocAttachments.NativeFileName, value);
            }
        }
        public bool AltBody
        {
            get
            {
                return get_boolProp(Column.NewDocAttachments.AltBody);
            }
            set
            {
                set_Prop(Column.NewDocAttachments.AltBody, value);
            }
        }
        /// <summary>
        /// Backed by the DeleteSource column, so setting this marks the source file as temporary.
        /// </summary>
        public bool DeleteSource
        {
            get
            {
                return get_boolProp(Column.NewDocAttachments.DeleteSource);
            }
            set
            {
                set_Prop(Column.NewDocAttachments.DeleteSource, value);
            }
        }
        public String Dir
        {
            get
            {
                return get_strProp(Column.NewDocAttachments.Dir);
            }
            set
            {
                set_Prop(Column.NewDocAttachments.Dir, value);
            }
        }
        public String Usage
        {
            get
            {
                return get_strProp(Column.NewDocAttachments.Usage);
            }
            set
            {
                set_Prop(Column.NewDocAttachments.Usage, value);
            }
        }
        public bool Lib
        {
            get
            {
                return get_boolProp(Column.NewDocAttachments.Lib);
            }
            set
            {
                set_Prop(Column.NewDocAttachments.Lib, value);
            }
        }

        // This is the type of attachment (TIFF, EnhancedTIFF, or Document
        public AttachmentType AttachmentType
        {
            get
            {
                return m_Type;
            }
            set { m_Type = value; }
        }

        public bool Upload
        {
            get
            {
                // Upload has no column of its own and is only the inverse of Lib, so setting
                // Upload true stores Lib false.
                return !Lib;
            }

            set
            {
                Lib = !value;
            }
        }

        public void SaveTo(string LocalFile, FileMode mode, AttachmentType attachType)
        {
            // Uses the row's handle and passes both the requested attachType and the stored
            // AttachmentType. The whole content comes back as one byte array before the file is
            // opened.
            byte[] b = m_server.RemoteServer.GetDocument(m_server.ConnectionInfo.CallerInfo, handle, attachType, AttachmentType, false);

            // The caller's FileMode decides what happens to an existing file: for example, Create
            // overwrites it and CreateNew throws.
            FileStream fStream = new FileStream(LocalFile, mode);
            BinaryWriter writer = new BinaryWriter(fStream);
            writer.Write(b);
            writer.Close();
            fStream.Close();
        }

       
        public byte[] GetImageBytes()
        {
            // The owner's user ID is HTML-decoded before it is compared, so an ID stored as
            // a&amp;b is compared as a&b.
            string UserId = HttpUtility.HtmlDecode(Server.LoadDocument(NewDocHandle).Owner.UserID);

            try
            {
                Server.DemandPrivacy(UserId);
            }
            catch (PrivacyViolationException)
            {
                //ok this is a delegator and we don't have privacy rights
                //let's see if we should have permissions anyway
                bool bHasDeleg = false;
                // Reached only when the privacy demand fails. The owner must appear in the login
                // user's delegator list by an exact, case-sensitive match, or the original
                // exception is rethrown.
                foreach (string u in Server.ConnectionInfo.LoginUser.Delegators)
                {
                    if (u.Equals(UserId))
                    {
                        bHasDeleg = true;
                        break;
                    }
                }
                if (!bHasDeleg)
                {
                    throw;
                }
            }

            // Becomes true only when the first view demand throws NoDelegateAuthorityException and
            // the repeated demand returns. GetDocument then receives it as its last argument.
            bool bReadOnlyOverride = false;
            try
            {
                Server.DemandReadPermission(RFApi32.DLGPERM_R.DLGP_VIEWDOCUMENT);
            }
            catch (NoDelegateAuthorityException)
            {
                Server.DemandReadPermission(RFApi32.DLGPERM_R.DLGP_VIEWDOCUMENT);
                bReadOnlyOverride = true;
            }

            return m_server.RemoteServer.GetDocument(m_server.ConnectionInfo.CallerInfo, NewDocHandle, AttachmentType, bReadOnlyOverride);
        }
        public void SavePage(byte[] byteImage, int pageNum, string solidAnnotationUsed)
        {
            // The annotate demand runs before the page is written, so a denied user changes
            // nothing and no history entry is made.
            Document document = m_server.LoadDocument(NewDocHandle);
            document.DemandAnnotate();
            m_server.RemoteServer.SaveDocumentPage(m_server.ConnectionInfo.CallerInfo, NewDocHandle, AttachmentType, byteImage, pageNum);

            //save generic history
            RFApi32.GENERICHISTORYELEMENT ghEntry = new RFApi32.GENERICHISTORYELEMENT();
            // Seconds from the Unix epoch to the local clock, converted to an int; a moment one
            // day after the epoch gives 86400.
            ghEntry.dateTime = Convert.ToInt32((DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds);
            ghEntry.HistoryType = (int)RFApi32.HISTTYPE.HIST_GENERIC;
            // Only the exact string "true" selects the historic type, so "True" or null records a
            // plain annotated page.
            ghEntry.GenHistType = (uint)(solidAnnotationUsed == "true" ? RFApi32.GENERICHISTORYTYPES.ANNOTATED_PAGE_HISTORIC : RFApi32.GENERICHISTORYTYPES.ANNOTATED_PAGE);
            ghEntry.UserID = m_server.ConnectionInfo.LoginUserID;
            ghEntry.handle = (uint)document.handle;
            ghEntry.iParms = new uint[8];
            // pageNum is zero-based here but is stored one-based, so page 0 is logged as 1. The
            // other seven slots stay 0.
            ghEntry.iParms[0] = (uint)(pageNum + 1);
            // History is written against the loaded document's handle, and only after the page
            // save has returned.
            m_server.RemoteServer.SaveGenericHistory(m_server.ConnectionInfo.CallerInfo, document.handle, ghEntry);
        }

        public void SaveImage(byte[] byteImage)
        {
            // Uses the same annotate demand as SavePage, but the whole image is replaced and no
            // history entry is written.
            m_server.LoadDocument(NewDocHandle).DemandAnnotate();
            m_server.RemoteServer.SaveDocument(m_server.ConnectionInfo.CallerInfo, NewDocHandle, AttachmentType, byteImage);
        }
        public string ImageID
        {
            get
            {
                // Joins the server's shared GUID and the handle, so handle 42 gives "<guid>::42".
                return string.Format("{0}::{1}", m_server.SharedGuid, NewDocHandle);
            }
        }
    }
}
