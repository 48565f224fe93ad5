/*
 * Loads certified delivery contacts from CertifiedDocsContacts and exposes them either as
 * CertifiedDeliveryAccount wrappers or as plain CertDocContact objects. The constructors load only
 * the schema, every row, or the rows matching one user name. GetContacts walks the loaded rows
 * through the indexer and copies four fields of each into a new list that no longer depends on the
 * table.
 */
using System;
using System.Collections.Generic;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
    /// <summary>
    /// Defines a list of certified document accounts.
    /// </summary>
    public class CertifiedDeliveryAccounts : ApiBaseTable
	{
        internal CertifiedDeliveryAccounts(Server ServerConnection, object Parent)
            : base(ServerConnection, Parent)
        {
            GetSchema(SqlTable.CertifiedDocsContacts);
        }
        /// <summary>
        /// Brings back the complete list of accounts.
        /// </summary>
        /// <param name="serverConnection"></param>
        /// <param name="parent"></param>
        /// <param name="loadall"></param>
        internal CertifiedDeliveryAccounts(Server serverConnection, object parent, bool loadall)
            : base(serverConnection, parent)
        {
            // loadall is not read. The select has no condition, so every row is loaded.
            ExecSelect(SqlTable.CertifiedDocsContacts);
        }
        internal CertifiedDeliveryAccounts(Server ServerConnection, object Parent, string username)
            : base(ServerConnection, Parent)
        {
            // Only rows whose UserName equals the given name are loaded.
            ExecSelect(SqlTable.CertifiedDocsContacts, FormatParamEqual(SqlColumn.UserName, username));
        }

        /// <summary>
        /// Gets the CertifiedDeliveryAccount object at the defined index if it exisits.
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        public CertifiedDeliveryAccount this[int Index]
        {
            get
            {
                // An index at or past the row count throws a LorvidexException. A negative index
                // passes this check and is left to the row collection to reject.
                if (Index < m_data.Rows.Count)
                    return new CertifiedDeliveryAccount(m_server, this, m_data.Rows[Index]);
                else
                    throw new LorvidexException("CertifiedDeliveryAccount object not found");
            }
        }

        public CertifiedDeliveryAccount New()
        {
            return new CertifiedDeliveryAccount(m_server, this);
        }

        /// <summary>
        /// Produces one CertDocContact per loaded row, in row order, and an empty table gives an
        /// empty list.
        /// </summary>
        internal List<CertDocContact> GetContacts()
        {
            List<CertDocContact> contacts = new List<CertDocContact>();

            for (int i = 0; i < this.Rows.Count; ++i)
            {
                CertifiedDeliveryAccount account = this[i];
                CertDocContact contact = new CertDocContact();
                // The account's UserName comes from the e-mail column, so it fills Email. The
                // password is not copied.
                contact.Email = account.UserName;
                contact.RemoteAddress = account.RemoteAddress;
                contact.LastUpdate = account.LastUpdate;
                contact.IsAdministrator = account.IsAdmin;

                contacts.Add(contact);
            }

            return contacts;
        }

    }

    /// <summary>
    /// A plain data holder detached from the table and the server; its four fields are filled by
    /// GetContacts.
    /// </summary>
    public class CertDocContact
    {
        private string email;
        /// <summary>
        /// Gets or sets Email
        /// </summary>
        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                email = value;
            }
        }

        private string remoteAddress;
        /// <summary>
        /// Gets or sets RemoteAddress
        /// </summary>
        public string RemoteAddress
        {
            get
            {
                return remoteAddress;
            }
            set
            {
                remoteAddress = value;
            }
        }

        private DateTime lastUpdate;
        /// <summary>
        /// Gets or sets LastUpdated
        /// </summary>
        public DateTime LastUpdate
        {
            get
            {
                return lastUpdate;
            }
            set
            {
                lastUpdate = value;
            }
        }

        private bool isAdministrator;
        /// <summary>
        /// Gets or sets IsAdministrator
        /// </summary>
        public bool IsAdministrator
        {
            get
            {
                return isAdministrator;
            }
            set
            {
                isAdministrator = value;
            }
        }
    }
}
