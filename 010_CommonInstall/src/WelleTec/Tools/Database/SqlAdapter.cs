using System;
using System.Data.SqlClient;

using WelleTec.Tools.Security;

namespace WelleTec.Tools.Database
{
    /// <summary>
    /// Type of <see cref="SqlConnection"/> or <see cref="SqlCommand"/> to provide.
    /// </summary>
    /// <remarks>This library manages several database connections and commands
    /// depending on the responsibility of the module and the identity under which
    /// that module runs.</remarks>
    public enum SqlConnectionStringRole
    {
        /// <summary>
        /// WelleTec fax user accessing the production SQL database.
        /// </summary>
        User,
        /// <summary>
        /// WelleTec fax administator accessing the production SQL database.
        /// </summary>
        Admin,
    }

    /// <summary>
    /// Option bits for <see cref="SqlServerAdapter.GetConnectString(string,SqlConnectionStringRole,SqlConnectionStringOptions,IGetUserID,IGetUserPassword,IGetUserToken)"/>.
    /// </summary>
    [Flags()]
    public enum SqlConnectionStringOptions
    {
        /// <summary>
        /// No options.
        /// </summary>
        None                        = 0x00,
        /// <summary>
        /// Don't add database name to connection string.
        /// </summary>
        NoInitialCatalog            = 0x01,
        /// <summary>
        /// Format the password to be encrypted with
        /// <see cref="SqlPasswordCipher.EncryptClassic(SecureString)"/>.
        /// </summary>
        EncryptPassword             = 0x02,
        /// <summary>
        /// Format the password to be encrypted with
        /// <see cref="SqlPasswordCipher.EncryptWithTokenClassic(SecureString,byte[])"/>.
        /// </summary>
        EncryptPasswordWithToken    = 0x04,
        /// <summary>
        /// Obfuscates the password of
        /// <see cref="SqlServerAdapter.GetConnectString(string,SqlConnectionStringRole,SqlConnectionStringOptions,IGetUserID,IGetUserPassword,IGetUserToken)"/>. Note the password
        /// would still be accessible by constructing a <see cref="SqlConnectionStringBuilder"/>
        /// and querying the password property.
        /// </summary>
        HidePassword                = 0x08,
    }

    /// <summary>
    /// Possible permissions for statements executed under
    /// <see cref="SqlConnection"/>.
    /// </summary>
    /// <seealso cref="SqlServerAdapter.GetStatementPermissions"/>
    [Flags()]
    [CLSCompliantAttribute(false)]
    public enum SqlStatementPermissions : ushort
    {
        /// <summary>
        /// No permissions at all.
        /// </summary>
        None = 0x0000,
        /// <summary>
        /// Permission to create databases.
        /// </summary>
        Create_Database = 0x0001,
        /// <summary>
        /// Permission to create tables.
        /// </summary>
        Create_Table = 0x0002,
        /// <summary>
        /// Permission to create procedures.
        /// </summary>
        Create_Procedure = 0x0004,
        /// <summary>
        /// Permission to create views.
        /// </summary>
        Create_View = 0x0008,
        /// <summary>
        /// Permission to create rules.
        /// </summary>
        Create_Rule = 0x0010,
        /// <summary>
        /// Permission to create defaults.
        /// </summary>
        Create_Default = 0x0020,
        /// <summary>
        /// Permission to backup databases.
        /// </summary>
        Backup_Database = 0x0040,
        /// <summary>
        /// Permission to backup logs.
        /// </summary>
        Backup_Log = 0x0080,
        /// <summary>
        /// Permission to execute selects.
        /// </summary>
        Select = 0x0200,
        /// <summary>
        /// Permission to execute insert.
        /// </summary>
        Insert = 0x0400,
        /// <summary>
        /// Permission to execute updates.
        /// </summary>
        Update = 0x0800,
        /// <summary>
        /// Permission to execute deletes.
        /// </summary>
        Delete = 0x1000,
        /// <summary>
        /// Permission to execute execute operations.
        /// </summary>
        Execute = 0x2000,
        /// <summary>
        /// All permission.
        /// </summary>
        All = 0xff,
    }

}
