/*
 * Builds a recipient's certified delivery inbox. CertifiedDeliveryDocuments selects the recipient
 * rows for a user name from CertDocsRecipientsView, newest first, and exposes each as a
 * CertifiedDeliveryDocumentRecord. GetInbox then loads the full Document for every row and keeps
 * only relayed, undeleted, certified documents that are not hidden from certified delivery. It
 * copies their details into detached CertifiedDeliveryDocument entries: the record supplies the
 * timestamp and handle, and the document supplies status, number, sender and subject.
 */
using System;
using System.Collections.Generic;

using System.Data;
using WelleTec.Api.Common;
namespace WelleTec.Api.Client
{
    /// <summary>
    /// Row wrapper over one recipient entry. Only the recipient and timestamp columns have typed
    /// properties, and GetInbox reads the handle through the base row.
    /// </summary>
    internal class CertifiedDeliveryDocumentRecord : ApiBaseRow
    {
        public CertifiedDeliveryDocumentRecord(
            Server ServerConnection, object Parent, DataRow DocumentRow)
            : base(ServerConnection, Parent, DocumentRow)
        {
        }

        internal CertifiedDeliveryDocumentRecord(Server ServerConnection, object Parent)
            : base(ServerConnection, Parent)
        {
        }

        public string Recipient
        {
            get
            {
                return get_strProp(Column.SecureDocsRecipients.Recipient);
            }
            set
            {
                set_Prop(Column.SecureDocsRecipients.Recipient, value);
            }
        }
        public DateTime TimeStamp
        {
            get
            {
                return get_datetimeProp(Column.SecureDocsRecipients.TimeStmp);
            }
            set
            {
                set_Prop(Column.SecureDocsRecipients.TimeStmp, value);
            }
        }
    }

    /// <summary>
    /// Defines a certified document received by a recipient.
    /// </summary>
    [Serializable]
    public class CertifiedDeliveryDocument
    {
        /// <summary>
        /// Callers can read Handle, but only this assembly can set it, and it is hidden from editor
        /// completion. The other fields are plain values that GetInbox fills.
        /// </summary>
        private int handle;
        /// <summary>
        /// Gets the handle of the document.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int Handle
        {
            get
            {
                return handle;
            }
            internal set
            {
                handle = value;
            }
        }

        private bool isRead;
        /// <summary>
        /// Gets or sets whether the document has been opened.
        /// </summary>
        public bool IsRead
        {
            get
            {
                return isRead;
            }
            set
            {
                isRead = value;
            }
        }

        private string documentNumber;
        /// <summary>
        /// Gets or sets the document number.
        /// </summary>
        public string DocumentNumber
        {
            get
            {
                return documentNumber;
            }
            set
            {
                documentNumber = value;
            }
        }

        private string sender;
        /// <summary>
        /// Gets or sets the sender of the document.
        /// </summary>
        public string Sender
        {
            get
            {
                return sender;
            }
            set
            {
                sender = value;
            }
        }

        private string subject;
        /// <summary>
        /// Gets or sets the subject of the document.
        /// </summary>
        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                subject = value;
            }
        }

        private DateTime transmissionTime;
        /// <summary>
        /// Gets or sets the transmission time of the document.
        /// </summary>
        public DateTime TransmissionTime
        {
            get
            {
                return transmissionTime;
            }
            set
            {
                transmissionTime = value;
            }
        }
    }

    internal class CertifiedDeliveryDocuments : ApiBaseTable
    {
        /// <summary>
        /// Creates a new CertifiedDocuments object.
        /// </summary>
        /// <param name="ServerConnection"></param>
        /// <param name="Parent"></param>
        internal CertifiedDeliveryDocuments(Server ServerConnection, object Parent)
            : base(ServerConnection, Parent)
        {
            GetSchema(SqlTable.CertDocsRecipientsView);
        }
        /// <summary>
        /// Creates a new CertifiedDocuments based on the username
        /// </summary>
        /// <param name="ServerConnection"></param>
        /// <param name="Parent"></param>
        /// <param name="username"></param>
        internal CertifiedDeliveryDocuments(Server ServerConnection, object Parent, string username)
            : base(ServerConnection, Parent)
        {
            // Matches a Recipient equal to the user name, ignoring case, or one ending in the name
            // inside angle brackets, so a@b matches both "a@b" and "Name <a@b>". Single quotes are
            // doubled so that a quote in the name stays inside the string literal, and a null name
            // becomes empty. The %% is output as two literal percent signs, which LIKE treats as
            // one wildcard.
            string clause = String.Format(
                @"((upper(Recipient) = upper('{0}')) OR (upper(Recipient) LIKE upper('%%<{0}>'))) ORDER BY TimeStmp DESC",
                (username ?? string.Empty).Replace("'", "''"));

            // The ordering travels inside the condition text, so rows arrive newest TimeStmp first
            // and GetInbox keeps that order.
            ExecSelect(SqlTable.CertDocsRecipientsView, clause);
        }

        /// <summary>
        /// Gets the CertifiedDocument object at the defined index if it exisits.
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        public CertifiedDeliveryDocumentRecord this[int Index]
        {
            get
            {
                // An index at or past the row count throws. A negative index passes this check and
                // is left to the row collection.
                if (Index < m_data.Rows.Count)
                    return new CertifiedDeliveryDocumentRecord(m_server, this, m_data.Rows[Index]);

                throw new LorvidexException("CertifiedDeliveryDocument object not found");
            }
        }

        internal List<CertifiedDeliveryDocument> GetInbox()
        {
            List<CertifiedDeliveryDocument> docs = new List<CertifiedDeliveryDocument>();

            // With no rows, an empty list is returned.
            if (this.Rows.Count > 0)
            {
                for (int i = 0; i < this.Rows.Count; ++i)
                {
                    CertifiedDeliveryDocumentRecord certDoc =
                        this[i];

                    Document doc;
                    try
                    {
                        // Any exception while loading leaves doc null, so that row is skipped
                        // instead of stopping the whole inbox.
                        doc = m_server.LoadDocument(certDoc.handle);
                    }
                    catch (Exception)
                    {
                        doc = null;
                    }

                    if (doc != null)
                    {
                        if (doc.Status != RFApi32.FAXSTAT.SDELETED)
                        {
                            // Only the PRELAYED and SRELAYED statuses are listed.
                            if (doc.Status == RFApi32.FAXSTAT.PRELAYED ||
                                doc.Status == RFApi32.FAXSTAT.SRELAYED)
                            {
                                // Deleted, hidden and non-certified documents are dropped even
                                // when their status qualifies.
                                if (!doc.Deleted && !doc.HideFromCertifiedDelivery && doc.Certified)
                                {
                                    CertifiedDeliveryDocument docEntry = new CertifiedDeliveryDocument();
                                    docEntry.Handle = doc.handle;
                                    // PRELAYED counts as unread and SRELAYED as read.
                                    docEntry.IsRead = (doc.Status != RFApi32.FAXSTAT.PRELAYED);
                                    docEntry.DocumentNumber = doc.UniqueID;
                                    docEntry.Sender = doc.FromName;

                                    try
                                    {
                                        // If reading the command info fails, the exception message
                                        // becomes the subject, so the entry still appears.
                                        docEntry.Subject = doc.GetCMDInfo().EmailSubject;
                                    }
                                    catch (Exception e)
                                    {
                                        docEntry.Subject = e.Message;
                                    }
                                    // The time comes from the recipient row, not from the
                                    // document.
                                    docEntry.TransmissionTime = certDoc.TimeStamp;

                                    docs.Add(docEntry);
                                }
                            }
                        }
                    }
                }
            }

            return docs;
        }

    }
}
