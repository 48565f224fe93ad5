/*
 * Wraps one certified delivery contact row, mapping user name, password, last update, remote
 * address and admin flag onto SecureDocsContacts columns. It forwards delete and password-recovery
 * requests to the remote server. Both remote calls identify the account by UserName, so that
 * property must be set first.
 */
using System;

using WelleTec.Api.Common;
using System.Data;
namespace WelleTec.Api.Client
{
    /// <summary>
    /// Defines a certified document account object.
    /// </summary>
    public class CertifiedDeliveryAccount : ApiBaseRow
    {
        public CertifiedDeliveryAccount(Server ServerConnection, object Parent, DataRow AccountRow)
            : base(ServerConnection, Parent, AccountRow)
        {
        }

        internal CertifiedDeliveryAccount(Server ServerConnection, object Parent)
            : base(ServerConnection, Parent)
        {
        }

        public string UserName
        {
            get
            {
                // The user name is stored in the row's e-mail column.
                return get_strProp(Column.SecureDocsContacts.WM_EMail);
            }
            set
            {
                set_Prop(Column.SecureDocsContacts.WM_EMail, value);
            }
        }

        public string Password
        {
            get
            {
                return get_strProp(Column.SecureDocsContacts.WM_Password);
            }
            set
            {
                set_Prop(Column.SecureDocsContacts.WM_Password, value);
            }
        }

        public DateTime LastUpdate
        {
            get
            {
                return get_datetimeProp(Column.SecureDocsContacts.WM_Date);
            }
            set
            {
                set_Prop(Column.SecureDocsContacts.WM_Date, value);
            }
        }

        public string RemoteAddress
        {
            get
            {
                return get_strProp(Column.SecureDocsContacts.REMOTE_ADDR);
            }
            set
            {
                set_Prop(Column.SecureDocsContacts.REMOTE_ADDR, value);
            }
        }

        public bool IsAdmin
        {
            get
            {
                // Only a stored 1 reads as true, so 0, 2 or any other value reads as false.
                return get_shortProp(Column.SecureDocsContacts.Admin) == 1;
            }
            set
            {
                // Writes 1 for true and 0 for false.
                int val = 0;
                if (value)
                    val = 1;

                set_Prop(Column.SecureDocsContacts.Admin, val);
            }
        }
        /// <summary>
        /// Deletes a certified document account from the SecureDocsContacts table.
        /// </summary>
        /// <returns>True if deletion was successful.</returns>
        public bool Delete()
        {
            // The server finds the account by UserName alone, and its result is returned
            // unchanged.
            return m_server.RemoteServer.DeleteCertifiedDeliveryAccount(
                m_server.ConnectionInfo.CallerInfo, UserName);
        }
        /// <summary>
        /// Sends an email to the account holder with the current password for the account
        /// </summary>
        /// <returns></returns>
        public string SendPasswordRecoveryMessage()
        {
            // Sends the UserName and the Password as held in this row, and returns the server's
            // string reply.
            return m_server.RemoteServer.SendCertifiedDeliveryPasswordRecoveryMessage(
                m_server.ConnectionInfo.CallerInfo, this.UserName, this.Password);
        }
    }
}
