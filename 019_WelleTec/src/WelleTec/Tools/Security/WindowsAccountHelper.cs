using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using WelleTec.Tools.Localization;

namespace WelleTec.Tools.Security
{
    public class WindowsAccountHelper
    {
        /// <summary>
        /// Logon type 3 is the network logon; the token it yields is used here only to test the
        /// credentials and to build a WindowsIdentity.
        /// </summary>
        internal const int LOGON32_LOGON_NETWORK = 3;
        internal const int LOGON32_PROVIDER_DEFAULT = 0;

        private static readonly Localizer loc = new Localizer();

        /// <summary>
        /// SetLastError lets TryLogon read the failure code with Marshal.GetLastWin32Error after a
        /// false return.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(
            string lpszUsername,
            string lpszDomain,
            string lpszPassword,
            int dwLogonType,
            int dwLogonProvider,
            out IntPtr phToken);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Only the first backslash splits the name: "bob" gives (".", "bob"), "\bob" gives (".",
        /// "bob"), "CORP\" gives ("CORP", ""), "CORP\bob" gives ("CORP", "bob") and "A\B\c" gives
        /// ("A", "B\c"). Null is treated as empty and gives (".", "").
        /// </summary>
        public static void SplitAccountName(string accountName, out string domainName, out string userName)
        {
            if (String.IsNullOrEmpty(accountName)) accountName = "";
            int slashPos = accountName.IndexOf('\\');
            if (slashPos == -1)
            {
                domainName = ".";
                userName = accountName;
            }
            else if (slashPos == 0)
            {
                domainName = ".";
                userName = accountName.Substring(slashPos + 1);
            }
            else if (slashPos >= accountName.Length - 1)
            {
                domainName = accountName.Substring(0, slashPos);
                userName = "";
            }
            else
            {
                domainName = accountName.Substring(0, slashPos);
                userName = accountName.Substring(slashPos + 1);
            }
        }

        public static string ExpandAccountName(string accountName)
        {
            string domainName, userName;
            SplitAccountName(accountName, out domainName, out userName);
            return domainName + "\\" + userName;
        }

        public static bool CanLogon(string userName, string password)
        {
            string message;
            return WindowsAccountHelper.TryLogon(userName, password, out message);
        }

        public static bool TryLogon(string accountName, string password, out string message)
        {
            IntPtr userHandle = IntPtr.Zero;
            try
            {
                string domain;
                string user;
                SplitAccountName(accountName, out domain, out user);

                if (LogonUser(user, domain, password, LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, out userHandle))
                {
                    message = loc.Get("LogonSuccess", "Logon was successful.");
                    return true;
                }
                else
                {
                    // The Win32 error code is turned into its system message text, which becomes
                    // the out message.
                    message = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported as a failed logon carrying the exception text rather
                // than being thrown.
                message = ex.Message;
                return false;
            }
            finally
            {
                if (userHandle != IntPtr.Zero) CloseHandle(userHandle);
            }
        }

        public static bool IsLocalAdministrator(string accountName, string password)
        {
            IntPtr userHandle = IntPtr.Zero;
            try
            {
                string domain;
                string user;
                SplitAccountName(accountName, out domain, out user);

                if (LogonUser(user, domain, password, LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, out userHandle))
                {
                    // The identity comes from the network logon token, so IsInRole tests the
                    // groups held in that token.
                    WindowsIdentity wi = new WindowsIdentity(userHandle);
                    WindowsPrincipal wp = new WindowsPrincipal(wi);
                    return wp.IsInRole(WindowsBuiltInRole.Administrator);
                }
                else
                    return false;
            }
            catch (Exception)
            {
                // A rejected logon and any exception both count as not an administrator.
                return false;
            }
            finally
            {
                if (userHandle != IntPtr.Zero) CloseHandle(userHandle);
            }
        }
    }
}
