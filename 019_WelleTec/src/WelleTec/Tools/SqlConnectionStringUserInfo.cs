/*
 * Holds only the credential part of a SQL Server connection string: the integrated security flag,
 * the user ID and the password. The constructors and the ConnectionString setter parse a string
 * through SqlConnectionStringBuilder and keep just those three values; the getter renders them
 * back out, and CopyToBuilder lays them onto another builder. Every public property except
 * ConnectionString is XmlIgnore, so XML serialization stores the credentials as the
 * ConnectionString text.
 */
using System;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace WelleTec.Tools
{
    [Serializable]
    public class SqlConnectionStringUserInfo
    {
        private bool integratedSecurity;
        private string userID;
        private string password;

        public SqlConnectionStringUserInfo()
        {
        }

        public SqlConnectionStringUserInfo(string connectionString)
        {
            CopyFromBuilder(new SqlConnectionStringBuilder(connectionString));
        }

        public SqlConnectionStringUserInfo(SqlConnectionStringBuilder builder)
        {
            CopyFromBuilder(builder);
        }

        public void Parse(string optionName, string[] args)
        {
            ConnectionString = CommandLine.GetOptionValue(args, optionName, ConnectionString);
        }

        public string ConnectionString
        {
            get
            {
                // A fresh builder is used, so the result contains no keywords other than the
                // credentials.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                CopyToBuilder(builder);
                return builder.ConnectionString;
            }
            // Any other keywords in the assigned value are discarded, and a string that
            // SqlConnectionStringBuilder cannot parse throws ArgumentException.
            set { CopyFromBuilder(new SqlConnectionStringBuilder(value)); }
        }

        public void CopyFromBuilder(SqlConnectionStringBuilder builder)
        {
            if (builder == null) throw new ArgumentNullException("builder");
            integratedSecurity = builder.IntegratedSecurity;
            userID = builder.UserID;
            password = builder.Password;
        }

        public void CopyToBuilder(SqlConnectionStringBuilder builder)
        {
            if (builder == null) throw new ArgumentNullException("builder");
            builder.IntegratedSecurity = integratedSecurity;
            // With integrated security on, the user ID and password are removed from the target
            // builder even if they were set there earlier.
            if (integratedSecurity)
            {
                builder.Remove("User ID");
                builder.Remove("Password");
                return;
            }
            // An empty user ID leaves the target's current value in place. An empty password is
            // written, but a null one is not.
            if (!String.IsNullOrEmpty(userID))
                builder.UserID = userID;
            if(password != null)
                builder.Password = password;
        }

        [XmlIgnore]
        public bool IntegratedSecurity
        {
            get { return integratedSecurity; }
            set { integratedSecurity = value; }
        }

        [XmlIgnore]
        public string UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        [XmlIgnore]
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
    }
}
