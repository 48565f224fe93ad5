/*
 * Converts between Windows account names and SID strings. LookupSidByAccountName calls
 * LookupAccountName through P/Invoke to get the binary SID. It then calls ConvertSidToStringSid to
 * render it in string form and frees the native string with LocalFree. The reverse direction uses
 * SecurityIdentifier.Translate from the .NET security classes.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Fax.Windows.Services
{
    public class ServiceCredentials
    {
        /// <summary>
        /// Values start at 1 to follow the Win32 SID_NAME_USE numbering, where a user is 1.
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

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool LookupAccountName(
            string lpSystemName,
            string lpAccountName,
            [MarshalAs(UnmanagedType.LPArray)] byte[] sid,
            ref uint cbSid,
            StringBuilder referencedDomainName,
            ref uint cchReferencedDomainName,
            out SidNameUse peUse);

        [DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool ConvertSidToStringSid(
            [MarshalAs(UnmanagedType.LPArray)] byte[] pSid,
            out IntPtr ptrSid);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LocalFree(IntPtr hMem);

        [DllImport("advapi32.dll", SetLastError=true)]
        private static extern bool ConvertStringSidToSid(string stringSid, out IntPtr ptrSid);

        private static string GetSidString(byte[] sid)
        {
            IntPtr ptrSid = new IntPtr();
            // A false return throws Win32Exception, whose parameterless constructor reads the last
            // Win32 error recorded because of SetLastError.
            if (!ConvertSidToStringSid(sid, out ptrSid))
                throw new System.ComponentModel.Win32Exception();
            try
            {
                return Marshal.PtrToStringAuto(ptrSid);
            }
            finally
            {
                // The system allocated the string, so it is freed after copying, even if
                // marshalling throws.
                LocalFree(ptrSid);
            }
        }

        public static string LookupSidByAccountName(string account)
        {
            string s = "";
            // An empty account skips the lookup and returns an empty string.
            if (account != string.Empty)
            {
                SidNameUse use;
                uint cbSid = 0;
                uint cchReferencedDomainName = 0;
                // This first call passes null buffers and zero sizes. It fails as expected but
                // fills cbSid and cchReferencedDomainName with the sizes needed, and those sizes
                // set up the buffers for the second call.
                LookupAccountName(null, account, null, ref cbSid, null, ref cchReferencedDomainName, out use);
                byte[] sid = new byte[cbSid];
                StringBuilder referencedDomainName = new StringBuilder((int)cchReferencedDomainName);
                if (!LookupAccountName(null, account, sid, ref cbSid, referencedDomainName, ref cchReferencedDomainName, out use))
                            throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                
                return GetSidString(sid);
            }
            return s;
        }

        public static string LookupAccountNameBySid(string sidString)
        {
            SecurityIdentifier sid = new SecurityIdentifier(sidString);
            // The constructor throws on a malformed string, and Translate throws
            // IdentityNotMappedException when the SID maps to no account.
            IdentityReference user = sid.Translate(typeof(NTAccount));

            return user.ToString();
        }
    }
}
