/*
 * Holds the NewDocAttachments rows of one document and hands out Attachment wrappers for them. One
 * constructor loads only the schema, for building a new document's list; the other selects the
 * rows whose NewDocHandle matches a given handle. The TIFF properties build archived attachments
 * from the stored handle without touching the rows. FromLibDoc prepares an attachment that points
 * at an existing library document.
 */
namespace WelleTec.Api.Client
{
	using System;
	using Api.Common;
	
    public class Attachments : ApiBaseTable
    {
        private int m_iDocumentHandle;

        // for submiting new documents
        public Attachments(Server ServerConnection, object Parent)
            : base(ServerConnection, Parent)
        {
            this.GetSchema(SqlTable.NewDocAttachments);
            // Lets added rows leave NewDocHandle empty, since the schema alone supplies no handle.
            m_data.Columns[Api.Common.Column.NewDocAttachments.NewDocHandle.ToString()].AllowDBNull = true;
        }


        // for reading new documents
        internal Attachments(Server ServerConnection, object Parent, int iDocumentHandle)
            : base(ServerConnection, Parent)
        {
            DocumentHandle = iDocumentHandle;
            // Only rows whose NewDocHandle equals the given handle are loaded.
            ExecSelect(SqlTable.NewDocAttachments, FormatParamEqual(Api.Common.Column.NewDocAttachments.NewDocHandle, DocumentHandle));
        }

        public int DocumentHandle
        {
            get
            {
                return m_iDocumentHandle;
            }
            set
            {
                m_iDocumentHandle = value;
            }
        }
        public Attachment TiffAttachment
        {
            get
            {
                // A fresh Attachment is built on every read, and it carries only the handle and
                // the type, not row data.
                return new Attachment(this.Server, this, this.DocumentHandle, Api.Common.AttachmentType.TIFF);
            }
        }
        public Attachment EnhancedTiffAttachment
        {
            get
            {
                return new Attachment(this.Server, this, this.DocumentHandle, Api.Common.AttachmentType.ENHTIFF);
            }
        }
        public Attachment New()
        {
            return new Attachment(m_server, this);
        }

        public Attachment this[int iIndex]
        {
            get
            {
                // Each access wraps the row again. An out-of-range index is left to the row
                // collection to reject.
                return new Attachment(this.Server, this, Rows[iIndex]);
            }
        }
        public Attachment FromLibDoc(LibraryDocument libdoc)
        {
            Attachment a = this.New();

            a.FileName = libdoc.FileName;
            a.NativeFileName = libdoc.ID; // this will be the name of the library document
            a.Dir = LogicalDirectory.libdoc.ToString();
            a.DeleteSource = false;
            a.Native = false;
            // Setting Upload false already sets Lib true, so the next line leaves the same state.
            a.Upload = false; // this document already exists in the library
            a.Lib = true;

            return a;
        }

        public override Type GetContentType()
        {
            return typeof(Attachment);
        }

    }

}
