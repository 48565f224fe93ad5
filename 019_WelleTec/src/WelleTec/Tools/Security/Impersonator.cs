/*
 * Runs code under another Windows account for the lifetime of the object. The constructor logs the
 * account on with LogonUser, wraps the returned token in a WindowsIdentity and impersonates it.
 * Undo, also reached through Dispose, reverts the identity and closes the token, so the object is
 * meant to be scoped with using. The account name and password come from the ServiceCredentials
 * resolved values. Any failure during setup is traced, partial state is released, and an exception
 * naming the user is thrown.
 */
#region Using directives

using System;
using System.Security.Permissions;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Security;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Diagnostics;

#endregion Using directives

namespace WelleTec.Tools.Security
{
    /// <summary>
    /// Impersonates a user within a class scope, reverting back on Dispose.
    /// </summary>
    public class Impersonator : IDisposable
    {
        #region Dll: Logon and DuplicateToken

        /// <summary>
        /// SetLastError lets the failure code be read with Marshal.GetLastWin32Error right after
        /// the call.
        /// </summary>
        [DllImport("advapi32.dll", 
             SetLastError = true)]
        private static extern bool LogonUser(String lpszUsername, String lpszDomain, String lpszPassword,
            int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        /// <summary>
        /// Releases the logon token in Undo.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private extern static bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private extern static bool DuplicateToken(IntPtr ExistingTokenHandle,
            int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle);

        #endregion Dll

        #region Members

        /// <summary>
        /// IntPtr.Zero means no open token. Undo checks this and resets the field, so a second Undo
        /// does nothing.
        /// </summary>
        private IntPtr tokenHandle = IntPtr.Zero;
        private readonly bool interactive;
        /// <summary>
        /// Non-null only while impersonation is active; Undo reverts it and clears it.
        /// </summary>
        private WindowsImpersonationContext impersonatedUser;

        #endregion Members


        #region Construction

        public Impersonator(string userId, string userPassword, bool interactive)
            : this(new ServiceCredentials(userId, userPassword), interactive)
        {
        }

        public Impersonator(ServiceCredentials user, bool interactive)
        {
            this.interactive = interactive;
            Impersonate(user);
        }

        /// <summary>
        /// The FullTrust demand makes the runtime check that callers have full trust before the
        /// method body runs.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        private void Impersonate(ServiceCredentials user)
        {
            // NOTE:  Interactive vs. NetworkClearText.  Interactive is more similar to a console app logon.

            string userId = user.UsernameResolved;
            string userPassword = user.PasswordResolved;

            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentException("user cannot be null or empty", "user");
            }
            // "DOMAIN\name" gives domain "DOMAIN" and user "name". A plain "name" takes the domain
            // from Environment.UserDomainName. If there are more backslashes, only the first two
            // parts are used.
            string[] userArray = userId.Split(@"\".ToCharArray());
            if (userArray.Length < 1)
            {
                throw new ArgumentException(string.Format(@"Invalid user, ""{0}""", userId), "user");
            }

            try
            {
                string domain, username;
                // Need an unqualified username.
                if (userArray.Length > 1)
                {
                    domain = userArray[0];
                    username = userArray[1];

                }
                else
                {
                    domain = Environment.UserDomainName;
                    username = userArray[0];
                }



                tokenHandle = IntPtr.Zero;

                // interactive selects logon type 2, otherwise 5, with the default logon provider;
                // tokenHandle receives the new token.
                bool returnValue = LogonUser(username
                    , domain
                    , userPassword
                    , // we use interactive because NetworkCleartext can't connect to local resources, e.g. System.Data.* drivers.
                     (interactive ? 2 : 5), // LOGON32_LOGON_INTERACTIVE and LOGON32_LOGON_BATCH(5), respectively.
                    0 //LOGON32_PROVIDER_DEFAULT
                    , ref tokenHandle);

                if (returnValue == false)
                {
                    int ret = Marshal.GetLastWin32Error();

                    // The Win32 error is thrown here, then caught below and wrapped.
                    throw new System.ComponentModel.Win32Exception(ret);
                }

                EzTrace.SecurityTrace.Verbose("Identity before impersonation: " + WindowsIdentity.GetCurrent().Name);

                WindowsIdentity newId = new WindowsIdentity(tokenHandle);
                // The returned context is kept so Undo can restore the previous identity.
                impersonatedUser = newId.Impersonate();

                EzTrace.SecurityTrace.Verbose("Identity after impersonation: " + WindowsIdentity.GetCurrent().Name);


            }
            catch (Exception ex)
            {
                EzTrace.SecurityTrace.Error("Exception occurred while establishing impersonation. ", ex);
                // Releases whatever was set up before the failure, such as an open token, before
                // the exception is rethrown.
                this.Undo();
                throw new Exception("Unable to impersonate " + user.UsernameResolved, ex);
            }
        }

        /// <summary>
        /// Reverts the impersonation before closing the token it came from. Each step runs only if
        /// its resource is present, so Undo can be called repeatedly.
        /// </summary>
        public void Undo()
        {
            if (impersonatedUser != null)
            {
                impersonatedUser.Undo();
                impersonatedUser.Dispose();
                impersonatedUser = null;
                EzTrace.SecurityTrace.Verbose("Identity after Undo: " + WindowsIdentity.GetCurrent().Name);
            }
            if (tokenHandle != IntPtr.Zero)
            {
                CloseHandle(tokenHandle);
                tokenHandle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            this.Undo();
        }
        #endregion Construction


    }
}
