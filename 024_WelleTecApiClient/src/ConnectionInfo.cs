using System;
using System.Data;
using System.Globalization;
using System.Reflection;
using WelleTec.Tools.Types;

namespace WelleTec.Api.Client
{
    /// <summary>
    /// An object that holds all the information required to connect to a WelleTec Server.
    /// </summary>
    [Serializable()]
    public class ConnectionInfo
    {
        // constants and regular expression to specify parsable format
        private string[] astrSerializeMembers = new string[] { "ServerName", "Port", "Formatter", "UseNTAuthorization", "LoginUserID", "LoginPassword", "UseImpersonation", "ImpersonationUserID", "m_strUICultureName", "m_guidInstance" };

        /// <summary>
        /// Instance data for the current object.
        /// </summary>
        private DataTable m_tblUsers;
        private DataTable m_tblDelegate;
        private bool m_bUseImpersonation = false;
        private bool m_bUseNTAuthorization = true;
        private bool m_bConnectionAuthenticated = false;
        private string m_strLoginUserID = String.Empty;
        private string m_strLoginPassword = String.Empty;
        private string m_strModule = String.Empty;
        private string m_strImpersonationUserID = String.Empty;
        /// <summary>
        /// Used when no port-taking constructor is called.
        /// </summary>
        private int m_iPort = 34987;
        private string m_strServerName = String.Empty;
        private string m_strSharedGuid = String.Empty;
        private string m_strNodeGuid = String.Empty;
        private string m_strFormatter = "tcp";
        private string m_strUICultureName = "en";
        /// <summary>
        /// A new session id for every instance; Parse restores it from the string because
        /// m_guidInstance is in the serialized member list.
        /// </summary>
        private Guid m_guidInstance = Guid.NewGuid();
        private System.TimeZone m_tz = System.TimeZone.CurrentTimeZone;

        /// <summary>
        /// Different types of constructors for the Connection Info object.
        /// </summary>
        /// <param name="culture">Indicates the culture to display the server local information in.</param>
        /// <param name="Server">Name of the server.</param>
        /// <param name="Port">Port to connect to. Default is 34987.</param>
        /// <param name="UserName">Must be a valid Lorvidex WelleTec user id.  Also used for authentication if UseNTAuth is false.</param>
        /// <param name="UserPassword">WelleTec user password.  Used for authentication if UseNTAuth is false.</param>
        /// <param name="UseNTAuth">Flag indicates whether to use NT authentication.  If true will use the Windows or WelleTec user's id in the Connectioninfo depending on the calling Guid.</param>
        /// <param name="guid">Caller CLSID.  If this value is equal to FaxSender2 than we act as though we were the WelleTec Server account and no validation is done at all.</param>
        public ConnectionInfo (CultureInfo culture)
        {
            // All public constructors chain here, so NT authorization starts off despite the field
            // default. Only the overload with UseNTAuth can turn it on. A null culture throws
            // here.
            UseNTAuthorization = false;
            LoginPassword = "";
            LoginUserID = "";
            Formatter = "tcp";
            m_strUICultureName = culture.Name;
        }

        public ConnectionInfo (string Server, CultureInfo culture) : this (culture)
        {
            ServerName = Server;
        }

        public ConnectionInfo (string Server, CultureInfo culture, Guid guid) : this (culture)
        {
            ServerName = Server;

            //Check for guid that we know we are local caller and bypass the validation.
            if (guid == new Guid ("{B91ED9B1-8BCC-421d-A578-2403B425B7E8}") == true)
            {
                LoginUserID = "RFINLUSER";
                SetConnectionAuthenticated (true);
            }
        }

        public ConnectionInfo (string Server, CultureInfo culture, int Port) : this (Server, culture)
        {
            ServerName = Server;
            this.Port = Port;
        }

        public ConnectionInfo (string Server, CultureInfo culture, string UserName, string UserPassword) : this (Server, culture)
        {
            UseNTAuthorization = false;
            LoginPassword = UserPassword;
            LoginUserID = UserName;
        }

        public ConnectionInfo (string Server, CultureInfo culture, int Port, string UserName, string UserPassword) : this (Server, culture, UserName, UserPassword)
        {
            this.Port = Port;
        }

        /// <summary>
        /// This is the only overload that sets NT authorization from the caller.
        /// </summary>
        public ConnectionInfo (string Server, CultureInfo culture, bool UseNTAuth, string UserName, string UserPassword) : this (culture)
        {
            UseNTAuthorization = UseNTAuth;
            LoginPassword = UserPassword;
            LoginUserID = UserName;
            ServerName = Server;
        }

        /// <summary>
        /// Specifies whether to use Windows authentication or the WelleTec users table.
        /// </summary>
        public bool UseNTAuthorization
        {
            get
            {
                return m_bUseNTAuthorization;
            }
            set
            {
                m_bUseNTAuthorization = value;
            }
        }

        /// <summary>
        /// Userid of the person logging in.  If impersonating then this will typically be a system user.  If not impersonating this is the actual user.
        /// </summary>
        public string LoginUserID
        {
            get
            {
                return m_strLoginUserID;
            }
            set
            {
                // Stored upper-cased, like ImpersonationUserID, so the two compare equal
                // regardless of input case. A null value throws.
                m_strLoginUserID = value.ToUpper ();
            }
        }

        public string LoginPassword
        {
            get
            {
                return m_strLoginPassword;
            }
            set
            {
                m_strLoginPassword = value;
            }
        }

        /// <summary>
        /// The module identification info for the calling module/application.
        /// </summary>
        public string Module
        {
            get
            {
                // Filled lazily from Stat.GetModuleName on first read. An explicitly set empty
                // string is also replaced.
                if (m_strModule == null || m_strModule.Length == 0)
                    m_strModule = Stat.GetModuleName ();
                return m_strModule;
            }
            set
            {
                m_strModule = value;
            }
        }

        /// <summary>
        /// The impersonation user object.
        /// </summary>
        public User ImpersonationUser
        {
            get
            {
                // Row 0 is the login user and row 1, when present, is the impersonated user, as
                // laid out by SetLoginUser. With one row the login user is returned.
                if (m_tblUsers != null)
                {
                    // A new Server and User are built on every read, so callers never share one
                    // object.
                    Server server = new Server (this);

                    if (m_tblUsers.Rows.Count > 1)
                        return new User (server, server, m_tblUsers.Rows[1]);
                    return new User (server, server, m_tblUsers.Rows[0]);
                }

                return null;
            }
        }

        /// <summary>
        /// The delegate object if any.
        /// </summary>
        public Delegate ConnectionDelegate
        {
            get
            {
                if (m_tblDelegate != null)
                {
                    Server server = new Server (this);

                    // Assumes the delegate table has at least one row whenever it is set.
                    return new Delegate (server, server, m_tblDelegate.Rows[0]);
                }

                return null;
            }
        }

        /// <summary>
        /// The login user object.
        /// </summary>
        public User LoginUser
        {
            get
            {
                if (m_tblUsers != null)
                {
                    Server server = new Server (this);

                    return new User (server, server, m_tblUsers.Rows[0]);
                }

                return null;
            }
        }

        /// <summary>
        /// This is the actual user on whose behalf we will be transacting.  This doesn't have to equal LoginUserID.  If not set it will be equal to LoginUserID.
        /// </summary>
        public string ImpersonationUserID
        {
            get
            {
                // Falls back to LoginUserID, so CallerInfo always carries an impersonation id. A
                // null set throws at ToUpper.
                if (m_strImpersonationUserID.Length == 0)
                    return LoginUserID;

                return m_strImpersonationUserID;
            }
            set
            {
                m_strImpersonationUserID = value.ToUpper ();
            }
        }

        /// <summary>
        /// Indicates if the ImpersonationUserID field is different from LoginUserID.
        /// </summary>
        public bool UseImpersonation
        {
            get
            {
                return m_bUseImpersonation;
            }
            set
            {
                m_bUseImpersonation = value;
            }
        }

        /// <summary>
        /// Port to connect to. Default is 34987
        /// </summary>
        public int Port
        {
            get
            {
                return m_iPort;
            }
            set
            {
                m_iPort = value;
            }
        }

        /// <summary>
        /// The name of the server to connect to. This is the default.
        /// </summary>
        public string ServerName
        {
            get
            {
                return m_strServerName;
            }
            set
            {
                m_strServerName = value;
            }
        }

        /// <summary>
        /// The callerInfo structure for passing around with remote calls.
        /// </summary>
        internal WelleTec.Api.Common.CallerInfo CallerInfo
        {
            get
            {
                // A new CallerInfo is built on each read, so every remote call sees the current
                // property values.
                WelleTec.Api.Common.CallerInfo ci = new WelleTec.Api.Common.CallerInfo();

                ci.m_strImpersonationID = ImpersonationUserID;
                ci.m_strLoginID = LoginUserID;
                ci.m_strModule = Module;
                ci.m_strUICultureName = UICultureName;
                ci.m_guidInstance = Instance;

                return ci;
            }
        }

        /// <summary>
        /// The shared node enlistment GUID.
        /// </summary>
        public string SharedGuid
        {
            get
            {
                return m_strSharedGuid;
            }
            set
            {
                m_strSharedGuid = value;
            }
        }

        /// <summary>
        /// A node's Guid.
        /// </summary>
        public string NodeGuid
        {
            get
            {
                return m_strNodeGuid;
            }
            set
            {
                m_strNodeGuid = value;
            }
        }

        /// <summary>
        /// Sets the remote formatter protocol to use. Options are {tcp, http}. The default is tcp.
        /// </summary>
        public string Formatter
        {
            get
            {
                return m_strFormatter;
            }
            set
            {
                // Exact, case-sensitive match, so "TCP" is rejected. The value becomes the URI
                // scheme in Stat.OpenConnection.
                if (value != "tcp" && value != "http")
                    throw new LorvidexException ("Invalid formatter type. Formatter must be tcp or http.");
                m_strFormatter = value;
            }
        }

        /// <summary>
        /// Indicates that the connection has been authenticated.  When using Windows in the UserID field this is true, because the client caller does not use any other method to authenticate.
        /// </summary>
        public bool ConnectionAuthenticated
        {
            get
            {
                return m_bConnectionAuthenticated;
            }
            set
            {
                m_bConnectionAuthenticated = value;
            }
        }

        /// <summary>
        /// Internal method to set the ConnectionAuthenticated property.
        /// </summary>
        internal void SetConnectionAuthenticated (bool bValue)
        {
            m_bConnectionAuthenticated = bValue;
        }

        /// <summary>
        /// The numerical language identifier used in the current session.
        /// </summary>
        public int LCID
        {
            get
            {
                // A new CultureInfo is built on each read, so an unknown culture name throws here
                // rather than when it is set.
                return new CultureInfo (m_strUICultureName).LCID;
            }
        }

        public string UICultureName
        {
            get
            {
                return m_strUICultureName;
            }
            set
            {
                m_strUICultureName = value;
            }
        }

        /// <summary>
        /// GUID for the current client session.  Used in logging.
        /// </summary>
        public Guid Instance
        {
            get
            {
                return m_guidInstance;
            }
        }

        /// <summary>
        /// System timezone of client.
        /// </summary>
        public System.TimeZone TimeZone
        {
            get
            {
                return m_tz;
            }
            set
            {
                m_tz = value;
            }
        }

        /// <summary>
        /// This method serializes the object into a string for transport.
        /// </summary>
        public override string ToString ()
        {
            // Produces key=value pairs joined by '&' in astrSerializeMembers order, for example
            // "ServerName=fax1&Port=34987&...". Values are written unescaped.
            string strRetVal = "";

            foreach (string member in astrSerializeMembers)
            {
                if (strRetVal.Length > 0)
                {
                    strRetVal += "&";
                }

                strRetVal += string.Format ("{0}={1}", member, Reflections.GetMemberValue (member, this, MemberTypes.Field | MemberTypes.Property));
            }

            return strRetVal;
        }

        /// <summary>
        /// Constructor from string.  Used for when you have already connected and you persisted the connection info and want to reconnect.
        /// </summary>
        public static ConnectionInfo Parse (string ConnectionInfoString)
        {
            // Starts from the current UI culture defaults, so members absent from the string keep
            // those defaults.
            ConnectionInfo ci = new ConnectionInfo(CultureInfo.CurrentUICulture);
            string[] astrConnectionKeyValuePair = ConnectionInfoString.Split ('&');

            foreach (string sKeyValPairString in astrConnectionKeyValuePair)
            {
                // Pairs that do not split into exactly two parts are skipped. A value containing
                // '=' or '&' is therefore not restored and the default stays.
                string[] sKeyVals = sKeyValPairString.Split ('=');

                if (sKeyVals.Length == 2)
                {
                    Reflections.SetMemberValue (sKeyVals[0], ci, sKeyVals[1], true, MemberTypes.Field | MemberTypes.Property);
                }
            }

            return ci;
        }

        /// <summary>
        /// Keeps the user table as a stack. If impersonating, row 0 is the previous login user and
        /// row 1 is u. Otherwise row 0 is u and any previous impersonated row is kept as row 1.
        /// When bImpersonationUser is true, a login row must already exist.
        /// </summary>
        internal void SetLoginUser (User u, bool bImpersonationUser)
        {
            if (u != null)
            {
                DataRow r_LoginUser = null;
                DataRow r_ImpUser = null;

                if (m_tblUsers != null)
                {
                    if (m_tblUsers.Rows.Count > 0)
                        r_LoginUser = m_tblUsers.Rows[0];
                    if (m_tblUsers.Rows.Count > 1)
                        r_ImpUser = m_tblUsers.Rows[1];
                }

                // Clone copies only the schema, so the old rows must be captured above before the
                // table is replaced.
                m_tblUsers = u.Row.Table.Clone ();

                //If impersonating a system user we use five times as many characters.  This is just a guarantee to make sure we don't get bitten by it.
                m_tblUsers.Columns["UserID"].MaxLength = (m_tblUsers.Columns["UserID"].MaxLength * 5);

                //If we are impersonating a login user is pushed onto the stack.
                if (bImpersonationUser == true)
                    m_tblUsers.Rows.Add (r_LoginUser.ItemArray);
                // Follows the impersonation-case push above, so u always lands at the index the
                // getters expect.
                m_tblUsers.Rows.Add (u.Row.ItemArray);
                if (bImpersonationUser == false && r_ImpUser != null)
                    m_tblUsers.Rows.Add (r_ImpUser.ItemArray);

                //Setup delegate.
                if (bImpersonationUser == true)
                {
                    // The delegate is loaded only when the two ids differ. LoginUser reads row 0,
                    // which was just added.
                    if (LoginUserID != ImpersonationUserID)
                    {
                        Server server = new Server (this);
                        Delegate d = server.LoadDelegate (ImpersonationUserID, LoginUser.InternalUserID); 

                        // Copy keeps the rows, unlike the schema-only Clone above.
                        m_tblDelegate = d.Row.Table.Copy ();
                    }
                }
            }
            else
            {
                //Some type of error must have occured.
                if (m_tblUsers.Rows.Count > 1)
                    m_tblUsers.Rows.Remove (m_tblUsers.Rows[1]);
                // A null user reverts to the login user alone: the impersonated row was dropped
                // above and the delegate is cleared. The user table must already exist on this
                // path.
                m_tblDelegate = null;
            }
        }
    }
}
