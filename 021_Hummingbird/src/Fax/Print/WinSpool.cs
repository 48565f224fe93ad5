using System.Runtime.InteropServices;

namespace Fax.Print
{
    /// <summary>
    /// Windows spooler (winspool.drv) calls used by the DM extension to switch the default printer.
    /// </summary>
    internal static class WinSpool
    {
        /// <summary>
        /// Makes the named printer this user's default printer; on false, Marshal.GetLastWin32Error
        /// gives the reason.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDefaultPrinter(string pszPrinter);
    }
}
