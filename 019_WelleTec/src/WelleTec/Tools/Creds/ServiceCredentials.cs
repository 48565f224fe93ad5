using System;
using System.Text;
using System.ComponentModel;
using System.ServiceProcess;

namespace WelleTec.Tools.Creds
{
    /// <summary>
    /// Provides Service Credentials Generic Structure
    /// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ServiceCredentials : Credentials 
    {
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="Credentials"/> class.
		/// </summary>
		public ServiceCredentials()
        {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Credentials"/> class.
		/// </summary>
		/// <param name="other">Credentials to copy.</param>
		public ServiceCredentials(ServiceCredentials other) : base(other)
        {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Credentials"/> class.
		/// </summary>
		public ServiceCredentials(string strUsername, string strPassword, ServiceAccount auth) :
			base(strUsername, strPassword, auth)
        {
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="Credentials"/> class.
        /// </summary>
        /// <param name="strUsername">The account name, MUST BE RESOLVED</param>
        /// <param name="strPassword">The accounts password</param>
        public ServiceCredentials(string strUsername, string strPassword)
        {
            // Setting UsernameResolved first derives Auth from the name, so the check below sees
            // the account type that name implies.
            this.UsernameResolved = strUsername;
            if (this.Auth == ServiceAccount.User)
            {
                // Built-in accounts keep no password. Only User accounts store the one passed in.
                this.strPassword = strPassword;
            }
        }
		#endregion

		#region Public Methods
        /// <summary>
        /// Resets the credential information to LocalSystem 
        /// </summary>
        public override void Reset()
        {
            // The base class reset runs first, then the fields are set to the LocalSystem
            // defaults.
            base.Reset();

            this.strUsername = string.Empty;
            // Null rather than empty, so nothing stored remains after a reset.
            this.strPassword = null;
            this.eAuth = ServiceAccount.LocalSystem;
        }
		#endregion

		#region Public Properties
        /// <summary>
        /// Gets or sets the Authentication Type
        /// </summary>
        public ServiceAccount Auth
        {
            get
            {
                // eAuth is kept by the base class and cast back to ServiceAccount here.
                return (ServiceAccount)this.eAuth;
            }
            set
            {
                this.eAuth = value;
            }
        }

        /// <summary>
        /// Gets or sets a fully resolved username string
        /// </summary>
        public string UsernameResolved
        {
            get
            {
                if (this.Auth == ServiceAccount.LocalSystem)
                {
                    // LocalSystem is reported as the fixed ".\LocalSystem", which matches
                    // LocalSystemAccount, not the localized SystemAccount looked up from its SID.
                    return ".\\LocalSystem";
                }
                else if (this.Auth == ServiceAccount.LocalService)
                {
                    // The localized name taken from the SID, or the fixed English name on older
                    // systems.
                    return LocalServiceAccount;
                }
                else if (this.Auth == ServiceAccount.NetworkService)
                {
                    return NetworkServiceAccount;
                }
                else
                {
                    return this.Username;
                }
            }
            set
            {
                // Built-in names set only Auth. Only a User name is stored in Username, so
                // Username is left unchanged for built-in accounts.
                this.Auth = GetAccountTypeFromUserName(value);
                if (this.Auth == ServiceAccount.User)
                {
                    this.Username = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a fully resolved password string
        /// </summary>
        public string PasswordResolved
        {
            get
            {
                // Built-in service accounts always log on with an empty password.
                if (this.Auth == ServiceAccount.LocalSystem)
                {
                    return string.Empty;
                }
                else if (this.Auth == ServiceAccount.LocalService)
                {
                    return string.Empty;
                }
                else if (this.Auth == ServiceAccount.NetworkService)
                {
                    return string.Empty;
                }
                else
                {
                    // Only User accounts return a stored password.
                    return this.Password;
                }
            }
        }

        /// <summary>
        /// Gets the executing user's account information
        /// </summary>
        public static ServiceCredentials ExecutingUser
        {
            get
            {
                return new ServiceCredentials(System.IO.Path.Combine(Environment.UserDomainName, Environment.UserName), string.Empty);
            }
        }
        #endregion

        #region Static Methods and Variables

        /// <summary>
        /// The name used for the Local System Account
        /// </summary>
        public const string LocalSystemAccount = @".\LocalSystem";

        /// <summary>
        /// The string representation of the Local System Account
        /// </summary>
        public static readonly string SystemAccount;

        /// <summary>
        /// The string representation of the Local Service Account
        /// </summary>
        public static readonly string LocalServiceAccount;

        /// <summary>
        /// The string representation of the Network Service Account
        /// </summary>
        public static readonly string NetworkServiceAccount;

        
        //will be true on Windows XP and newer
        private static readonly bool hasNewAccounts;

        /// <summary>
        /// Numbering starts at 1 to match the Win32 SID_NAME_USE values returned by
        /// LookupAccountName.
        /// </summary>
        private enum SidNameUse
        {
            User = 1,
            Group,
            Domain,
            Alias,
            WellKnownGroup,
            DeletedAccount,
            Invalid,
            Unknown,
            Computer
        }

        /// <summary>
        /// Supports api to lookup the SID of an account name
        /// </summary>
        /// <param name="lpSystemName"></param>
        /// <param name="lpAccountName"></param>
        /// <param name="Sid"></param>
        /// <param name="cbSid"></param>
        /// <param name="ReferencedDomainName"></param>
        /// <param name="cchReferencedDomainName"></param>
        /// <param name="peUse"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        static extern bool LookupAccountName(
            string lpSystemName, string lpAccountName,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 1)]
            Byte[] Sid,
            ref uint cbSid,
            System.Text.StringBuilder ReferencedDomainName,
            ref uint cchReferencedDomainName,
            out SidNameUse peUse
            );

        [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        static extern bool ConvertStringSidToSid(
            [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string pStringSid,
            ref IntPtr sid);

        [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        static extern bool LookupAccountSid(
            [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string systemName,
            IntPtr sid,
            [System.Runtime.InteropServices.Out, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] System.Text.StringBuilder name,
            ref int cbName,
            System.Text.StringBuilder referencedDomainName,
            ref int cbReferencedDomainName,
            out int use);
  

        /// <summary>
        /// Initializes the Windows dependent strings: SystemAccount, LocalSrviceAccount, and NetworkServiceAccount
        /// </summary>
        static ServiceCredentials()
        {
            //LookupAccountNameBySid uses SID to retrieve localized name
            SystemAccount = LookupAccountNameBySid("S-1-5-18");

            // Version 5.1 or later. Before that, the fixed English names below are used instead of
            // a SID lookup.
            hasNewAccounts = Environment.OSVersion.Version >= new Version(5, 1);
            if (hasNewAccounts)
            {
                // These are looked up by well-known SID, so the names come back in the system's
                // language.
                LocalServiceAccount = LookupAccountNameBySid("S-1-5-19");
                NetworkServiceAccount = LookupAccountNameBySid("S-1-5-20");
            }
            else
            {
                LocalServiceAccount = @"NT AUTHORITY\LOCAL SERVICE";
                NetworkServiceAccount = @"NT AUTHORITY\NETWORK SERVICE";
            }
        }

        /// <summary>
        /// Gets the account and domain name from SID
        /// </summary>
        /// <param name="SidString"></param>
        /// <returns></returns>
        public static string LookupAccountNameBySid(string SidString)
        {
            // Translate throws if the SID cannot be mapped to an account name, so the static
            // constructor can fail on such a system.
            System.Security.Principal.SecurityIdentifier Sid = new System.Security.Principal.SecurityIdentifier(SidString);
            System.Security.Principal.IdentityReference Trans = Sid.Translate(typeof(System.Security.Principal.NTAccount));
            return Trans.ToString();
        }

        /// <summary>
        /// Gets the Service Account Type (Local System, Local Service, Netwrok Service, or User) from a given username
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static ServiceAccount GetAccountTypeFromUserName(string userName)
        {
            ServiceAccount auth;
            // Case-insensitive comparison against the three known names. Any other value,
            // including null, is treated as User.
            if (String.Compare(userName, LocalSystemAccount, true) == 0)
            {
                auth = ServiceAccount.LocalSystem;
            }
            else if (String.Compare(userName, LocalServiceAccount, true) == 0)
            {
                auth = ServiceAccount.LocalService;
            }
            else if (String.Compare(userName, NetworkServiceAccount, true) == 0)
            {
                auth = ServiceAccount.NetworkService;
            }
            else
            {
                auth = ServiceAccount.User;
            }
            return auth;
        }

        /// <summary>
        /// Validates credentials
        /// </summary>
        /// <param name="computer">NULL for local computer</param>
        /// <param name="account">the account name</param>
        /// <param name="password">the password</param>
        /// <returns></returns>
        public static bool Validate(string computer, string account, string password)
        {
            // A null owner forces silent mode, so no message boxes are shown.
            return Validate(null, computer, account, password, true);
        }

        /// <summary>
        /// Validates credentials
        /// </summary>
        /// <param name="owner">Parent control that initiated the request</param>
        /// <param name="computer">NULL for local computer, actual computer name</param>
        /// <param name="account">the account name</param>
        /// <param name="password">the password</param>
        /// <param name="silent">Suppresses validation error messages</param>
        /// <returns></returns>
        public static bool Validate(System.Windows.Forms.Control owner, string computer, string account, string password, bool silent)
        {
            bool success = false;

            // An empty computer name becomes null, which the account APIs take to mean the local
            // computer.
            if (computer == string.Empty)
            {
                computer = null;
            }

            if (owner == null)
            {
                // Without an owner there is nothing to show messages on or set a cursor on, so
                // silent mode is forced. This also keeps the owner.Cursor lines below from running
                // with a null owner.
                silent = true;
            }

            if (!silent) owner.Cursor = System.Windows.Forms.Cursors.WaitCursor;


            if (account != String.Empty)
            {
                string domainComponent = null;
                // With no "DOMAIN\" prefix, the domain is found by resolving the account name.
                if (account.IndexOf('\\') < 0)
                {
                    // The first call, with null buffers, fails by design and returns the required
                    // SID byte count and domain character count.
                    uint nameOffset = 0;
                    uint domainOffset = 0;
                    SidNameUse SidType;
                    //request # of bytes/chars needed
                    LookupAccountName(computer, account,
                                        null, ref nameOffset,
                                        null, ref domainOffset,
                                        out SidType);

                    byte[] name = new Byte[nameOffset];
                    System.Text.StringBuilder domain = new System.Text.StringBuilder((int)domainOffset);

                    //request the domain string.
                    if (LookupAccountName(computer, account, name, ref nameOffset, domain, ref domainOffset, out SidType))
                    {
                        // Only reached when the lookup succeeded. The domain from the lookup is
                        // used for the logon below.
                        domainComponent = domain.ToString();
                    }
                    else if (!silent)
                    {
                        Exception ex = new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
                        UI.MessageBoxPlus.Show(owner, string.Format("Cannot find account '{0}'.\n\nError details: {1}", account, ex.Message),
                                                        "Invalid Account", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                else
                {
                    String[] parts = account.Split('\\');
                    if (parts.Length == 2)
                    {
                        domainComponent = parts[0];
                        account = parts[1];
                    }
                    else if (!silent)
                    {
                        UI.MessageBoxPlus.Show(owner, string.Format("Invalid account name '{0}'", account),
                                                            "Invalid Account", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }

                // Still null when the lookup failed or the name was malformed. In that case no
                // logon is tried and the method returns false.
                if (domainComponent != null)
                {
                    // The token is requested only to prove the credentials work.
                    IntPtr tokenHandle = System.IntPtr.Zero;
                    try
                    {
                        //Validate credentials
                        if (Security.WindowsAccountHelper.LogonUser(account, domainComponent, password, 3, 0, out tokenHandle))
                        {
                            success = true;
                        }
                        else
                        {
                            // The error is read straight after the failed call, before any other
                            // API call can overwrite it.
                            int errorCode = System.Runtime.InteropServices.Marshal.GetLastWin32Error();

                            if (!silent)
                            {
                                Exception ex = new Win32Exception(errorCode);
                                UI.MessageBoxPlus.Show(owner, string.Format("Cannot logon '{0}'.\n\nError details: {1}", account, ex.Message),
                                                                "Invalid Account", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            }
                        }
                    }
                    finally
                    {
                        // Closed whenever a token was returned, whether or not the logon counted
                        // as a success.
                        if (tokenHandle != IntPtr.Zero)
                        {
                            Security.WindowsAccountHelper.CloseHandle(tokenHandle);
                        }
                    }
                }

            }
            else if (!silent)
            {
                UI.MessageBoxPlus.Show(owner, "The account name cannot be blank.", "Invalid Account",
                                                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            // Restores the cursor on every path that returns normally.
            if (!silent) owner.Cursor = System.Windows.Forms.Cursors.Default;

            return success;
        }

        /// <summary>
        /// Validates that the account name provided resolves to an actual user, group, or account
        /// </summary>
        /// <param name="owner">Parent control that initiated the request</param>
        /// <param name="computer">Computer name to use for resolving account</param>
        /// <param name="account">The account name</param>
        /// <param name="silent">Suppresses validation error messages</param>
        /// <returns></returns>
        public static bool Validate(System.Windows.Forms.Control owner, string computer, string account, bool silent)
        {
            // This overload checks only that the name resolves. No password is checked and no
            // logon is tried.
            bool success = false;

            if (computer == string.Empty)
            {
                computer = null;
            }

            if (owner == null)
            {
                silent = true;
            }

            if (!silent) owner.Cursor = System.Windows.Forms.Cursors.WaitCursor;


            if (account != String.Empty)
            {
                uint nameOffset = 0;
                uint domainOffset = 0;
                SidNameUse SidType;
                //request # of bytes/chars needed
                LookupAccountName(computer, account,
                                    null, ref nameOffset,
                                    null, ref domainOffset,
                                    out SidType);

                // The buffers are sized from the counts returned by the first, sizing call.
                byte[] name = new Byte[nameOffset];
                System.Text.StringBuilder domain = new System.Text.StringBuilder((int)domainOffset);

                //request the domain string.
                if (LookupAccountName(computer, account, name, ref nameOffset, domain, ref domainOffset, out SidType))
                {
                    // Success means the name resolved to any SID type: a user, group, alias and so
                    // on.
                    success = true;
                }
                else if (!silent)
                {
                    Exception ex = new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
                    UI.MessageBoxPlus.Show(owner, string.Format("Cannot find account '{0}'.\n\nError details: {1}", account, ex.Message),
                                                    "Invalid Account", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            else if (!silent)
            {
                UI.MessageBoxPlus.Show(owner, "The account name cannot be blank.", "Invalid Account",
                                                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            if (!silent) owner.Cursor = System.Windows.Forms.Cursors.Default;

            return success;
        }
        #endregion

        /// <summary>
        /// Overrides ToString
        /// </summary>
        /// <returns>Returns a fully resolved username</returns>
        public override string ToString()
        {
            return this.UsernameResolved;
        }
    }
}
