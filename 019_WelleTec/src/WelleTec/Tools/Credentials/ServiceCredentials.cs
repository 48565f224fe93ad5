/*
 * Holds the account a Windows service runs under: one of the built-in LocalSystem, LocalService
 * and NetworkService accounts, or a named user with a password. The static constructor fills the
 * built-in account names once from their well-known SIDs. GetAccountTypeFromUserName and
 * UsernameResolved map between those names and the Auth setting. The Validate overloads and
 * GetAccountSid query Windows through LookupAccountName, using its size-then-fill call pair, and
 * the password overload then tries a logon through WindowsAccountHelper. When an owner control is
 * given and silent is false, failures are reported in message boxes.
 */
using System;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.ServiceProcess;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WelleTec.Tools.Security;
using WelleTec.Tools.UI;

namespace WelleTec.Tools.Credentials
{
    /// <summary>
    /// ExpandableObjectConverter lets a property grid expand this object to edit its properties,
    /// and ToString supplies the collapsed text.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ServiceCredentials : Credentials
    {
        /// <summary>
        /// Name reported for LocalSystem; unlike the other two built-in names it is fixed rather
        /// than looked up, and GetAccountTypeFromUserName matches it case-insensitively.
        /// </summary>
        public const string LocalSystemAccount = ".\\LocalSystem";
        /// <summary>
        /// Set by the static constructor from well-known SIDs, so their exact text comes from the
        /// running system.
        /// </summary>
        public static readonly string SystemAccount;
        public static readonly string LocalServiceAccount;
        public static readonly string NetworkServiceAccount;

        /// <summary>
        /// True on OS version 5.1 or later, where the static constructor translates the
        /// LocalService and NetworkService SIDs instead of using fixed names.
        /// </summary>
        private static readonly bool hasNewAccounts;

        /// <summary>
        /// Follows the Win32 SID_NAME_USE numbering, which starts at 1; LookupAccountName reports
        /// the kind of account it found through this value.
        /// </summary>
        enum SidNameUse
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
        /// Called in pairs throughout this class: first with null buffers so Windows writes the
        /// required SID byte count and domain character count into the ref arguments, then with
        /// buffers of those sizes.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool LookupAccountName(
           string lpSystemName,
           string lpAccountName,
           [MarshalAs(UnmanagedType.LPArray)] byte[] Sid,
           ref uint cbSid,
           StringBuilder ReferencedDomainName,
           ref uint cchReferencedDomainName,
           out SidNameUse peUse);

        /// <summary>
        /// Turns a SID string such as "S-1-5-18" into its DOMAIN\name form through
        /// SecurityIdentifier.Translate, which throws if the SID cannot be mapped; in the static
        /// constructor that would fail type initialization.
        /// </summary>
        public static string LookupAccountNameBySid(string sidString)
        {
            SecurityIdentifier sid = new SecurityIdentifier(sidString);
            IdentityReference securityReference = sid.Translate(typeof(NTAccount));
            return securityReference.ToString();
        }

        static ServiceCredentials()
        {
            // S-1-5-18
            SystemAccount = LookupAccountNameBySid("S-1-5-18");

            // Below version 5.1 the two service account names are fixed literals, so
            // GetAccountTypeFromUserName compares against those strings instead of translated
            // names.
            hasNewAccounts = Environment.OSVersion.Version >= new Version(5, 1);
            if (hasNewAccounts)
            {
                // S-1-5-19
                LocalServiceAccount = LookupAccountNameBySid("S-1-5-19");
                // S-1-5-20
                NetworkServiceAccount = LookupAccountNameBySid("S-1-5-20");
            }
            else
            {
                LocalServiceAccount = "NT AUTHORITY\\LOCAL SERVICE";
                NetworkServiceAccount = "NT AUTHORITY\\NETWORK SERVICE";
            }
        }

        public ServiceCredentials() { }
        public ServiceCredentials(ServiceCredentials other) : base(other) { }
        public ServiceCredentials(string strUsername, string strPassword, ServiceAccount auth) : base(strUsername, strPassword, auth) { }

        /// <summary>
        /// Compatibility constructor
        /// </summary>
        /// <param name="strUsername"></param>
        /// <param name="strPassword"></param>
        public ServiceCredentials(string strUsername, string strPassword)
        {
            // Setting UsernameResolved first derives Auth from the name, so a built-in name such
            // as .\LocalSystem switches Auth and leaves Username untouched; the password is stored
            // only when the name is classified as a user account.
            UsernameResolved = strUsername;
            if (Auth == ServiceAccount.User)
                this.strPassword = strPassword;
        }

        /// <summary>
        /// After a reset the object is in LocalSystem mode, so UsernameResolved reports
        /// .\LocalSystem and PasswordResolved an empty string.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            strUsername = String.Empty;
            strPassword = null;
            eAuth = ServiceAccount.LocalSystem;
        }

        /// <summary>
        /// Is service running under the full account name and password
        /// or under a system account
        /// </summary>
        public ServiceAccount Auth
        {
            get { return (ServiceAccount)eAuth; }
            set { eAuth = value; }
        }

        /// <summary>
        /// Full account Username, or the system account name if a system account is being used
        /// </summary>
        public string UsernameResolved
        {
            get
            {
                // For built-in accounts the stored Username is ignored and the fixed name is
                // returned, so a user name left over from an earlier User setting is not reported.
                if (Auth == ServiceAccount.LocalSystem)
                    return LocalSystemAccount;
                if (Auth == ServiceAccount.LocalService)
                    return LocalServiceAccount;
                if (Auth == ServiceAccount.NetworkService)
                    return NetworkServiceAccount;

                return Username;
            }
            set
            {
                // A built-in account name switches Auth and keeps the previous Username; any other
                // name, for example CORP\jdoe, sets Auth to User and stores the name as given.
                Auth = GetAccountTypeFromUserName(value);
                if (Auth == ServiceAccount.User)
                    Username = value;
            }
        }

        /// <summary>
        /// Full account Password, or an empty string if a system account is being used
        /// </summary>
        public string PasswordResolved
        {
            get
            {
                // Built-in accounts have no password, so the stored Password is reported only in
                // User mode.
                if (Auth == ServiceAccount.LocalSystem)
                    return string.Empty;

                if (Auth == ServiceAccount.LocalService)
                    return string.Empty;

                if (Auth == ServiceAccount.NetworkService)
                    return string.Empty;

                return Password;
            }
        }

        /// <summary>
        /// The current executing user as a ServiceCredentials object
        /// </summary>
        public static ServiceCredentials ExecutingUser
        {
            get
            {
                return new ServiceCredentials(System.IO.Path.Combine(Environment.UserDomainName, Environment.UserName), string.Empty);
            }
        }

        public static ServiceAccount GetAccountTypeFromUserName(string userName)
        {
            ServiceAccount acc;
            // Case-insensitive comparison against the three names held in the static fields;
            // anything else, including null or an empty string, falls through to User.
            if (string.Compare(userName, LocalSystemAccount, true) == 0)
                acc = ServiceAccount.LocalSystem;
            else
                if (string.Compare(userName, LocalServiceAccount, true) == 0)
                    acc = ServiceAccount.LocalService;
                else
                    if (string.Compare(userName, NetworkServiceAccount, true) == 0)
                        acc = ServiceAccount.NetworkService;
                    else
                        acc = ServiceAccount.User;

            return acc;
        }

        /// <summary>
        /// Non-interactive check of a name and password: with no owner control, nothing is shown
        /// and only the result is returned.
        /// </summary>
        public static bool Validate(string computer, string account, string password)
        {
            return Validate(null, computer, account, password, true);
        }

        /// <summary>
        /// Test if the account can log on with the given password
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="computer"></param>
        /// <param name="account"></param>
        /// <param name="password"></param>
        /// <param name="silent"></param>
        /// <returns>True if account is valid</returns>
        public static bool Validate(Control owner, string computer, string account, string password, bool silent)
        {
            bool accountIsValid = false;

            // An empty computer name becomes null so LookupAccountName searches the local
            // computer.
            if (computer == String.Empty)
                computer = null;
            // Message boxes and cursor changes need a control, so a missing owner forces silent
            // mode.
            if (owner == null)
                silent = true;

            if (!silent)
                owner.Cursor = Cursors.WaitCursor;
            if (account != String.Empty)
            {
                string domain = null;
                // A bare name such as jdoe is resolved through LookupAccountName to find its
                // domain; a qualified name is split instead.
                if (account.IndexOf('\\') < 0)
                {
                    uint cbSid = 0;
                    uint cchRefDomain = 0;

                    SidNameUse snu;
                    LookupAccountName(computer, account, null, ref cbSid, null, ref cchRefDomain, out snu);

                    byte[] sid = new byte[cbSid];

                    StringBuilder sb = new StringBuilder((int)cchRefDomain);
                    if (LookupAccountName(computer, account, sid, ref cbSid, sb, ref cchRefDomain, out snu))
                        domain = sb.ToString();
                    else
                    {
                        if (!silent)
                        {
                            Exception ex = new Win32Exception(Marshal.GetLastWin32Error());
                            MessageBoxPlus.Show(owner, String.Format("Cannot find account '{0}'.\n\nError details: {1}", account, ex.Message), "Invalid Account", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                else
                {
                    // Exactly one backslash is accepted: CORP\jdoe gives domain CORP and account
                    // jdoe, while a\b\c has three parts and leaves domain null, so no logon is
                    // attempted.
                    string[] accountParts = account.Split('\\');
                    if (accountParts.Length == 2)
                    {
                        domain = accountParts[0];
                        account = accountParts[1];
                    }
                    else
                    {
                        if (!silent)
                        {
                            MessageBoxPlus.Show(owner, String.Format("Invalid account name '{0}'", account), "Invalid Account", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                // domain is still null after any lookup or parse failure, and the result then
                // stays false.
                if (domain != null)
                {
                    IntPtr hToken = IntPtr.Zero;
                    try
                    {
                        // A network-type logon through WindowsAccountHelper tests the password;
                        // only success marks the account valid.
                        if (WindowsAccountHelper.LogonUser(account, domain, password, WindowsAccountHelper.LOGON32_LOGON_NETWORK, WindowsAccountHelper.LOGON32_PROVIDER_DEFAULT, out hToken))
                        {
                            accountIsValid = true;
                        }
                        else
                        {
                            // Read right after the failed call, before any other call can
                            // overwrite the last Win32 error.
                            int iErr = Marshal.GetLastWin32Error();
                            if (!silent)
                            {
                                Exception ex = new Win32Exception(iErr);
                                MessageBoxPlus.Show(owner, String.Format("Cannot logon '{0}'.\n\nError details: {1}", account, ex.Message), "Invalid Account", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                    finally
                    {
                        // The token is only needed to prove the logon worked, so it is closed
                        // whether or not an exception occurs.
                        if (hToken != IntPtr.Zero)
                            WindowsAccountHelper.CloseHandle(hToken);
                    }
                }
            }
            else
            {
                if (!silent)
                {
                    MessageBoxPlus.Show(owner, "The account name cannot be blank.", "Invalid Account", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            if (!silent)
                owner.Cursor = Cursors.Default;

            return accountIsValid;
        }

        /// <summary>
        /// Test if the account and domain combination is a valid windows account
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="computer"></param>
        /// <param name="account"></param>
        /// <param name="silent"></param>
        /// <returns></returns>
        public static bool Validate(Control owner, string computer, string account, bool silent)
        {
            // Checks only that the name resolves on the given computer; no password or logon is
            // involved.
            bool accountIsValid = false;

            if (computer == String.Empty)
                computer = null;
            if (owner == null)
                silent = true;

            if (!silent)
                owner.Cursor = Cursors.WaitCursor;

            if (account != String.Empty)
            {
                uint cbSid = 0;
                uint cchRefDomain = 0;

                SidNameUse snu;
                // This first call only sizes the buffers, so its failure is expected and not
                // checked.
                LookupAccountName(computer, account, null, ref cbSid, null, ref cchRefDomain, out snu);

                byte[] sid = new byte[cbSid];

                StringBuilder sb = new StringBuilder((int)cchRefDomain);
                if (LookupAccountName(computer, account, sid, ref cbSid, sb, ref cchRefDomain, out snu))
                    accountIsValid = true;
                else
                {
                    if (!silent)
                    {
                        Exception ex = new Win32Exception(Marshal.GetLastWin32Error());
                        MessageBoxPlus.Show(owner, String.Format("Cannot find account '{0}'.\n\nError details: {1}", account, ex.Message), "Invalid Account", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            else
            {
                if (!silent)
                {
                    MessageBoxPlus.Show(owner, "The account name cannot be blank.", "Invalid Account", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            if (!silent)
                owner.Cursor = Cursors.Default;

            return accountIsValid;
        }

        /// <summary>
        /// Returns the SID in its string form, or null when the account is empty or cannot be
        /// resolved; an empty computer name means the local machine.
        /// </summary>
        public static string GetAccountSid(string computer, string account)
        {
            if (string.IsNullOrEmpty(computer))
                computer = null;
            if (string.IsNullOrEmpty(account))
                return null;

            uint cbSid = 0;
            uint cchRefDomain = 0;

            SidNameUse snu;
            LookupAccountName(computer, account, null, ref cbSid, null, ref cchRefDomain, out snu);

            byte[] sid = new byte[cbSid];

            StringBuilder sb = new StringBuilder((int)cchRefDomain);
            if (LookupAccountName(computer, account, sid, ref cbSid, sb, ref cchRefDomain, out snu))
            {
                // The binary SID filled by the second call starts at offset 0 of the buffer.
                SecurityIdentifier si = new SecurityIdentifier(sid, 0);
                return si.ToString();
            }
            return null;
        }

        /// <summary>
        /// Returns the user name
        /// </summary>
        /// <returns>The user name</returns>
        public override string ToString()
        {
            // Gives the resolved name, so a built-in account shows its system name rather than the
            // stored Username.
            return UsernameResolved;
        }
    }
}
