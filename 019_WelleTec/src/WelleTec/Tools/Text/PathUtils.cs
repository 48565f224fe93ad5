/*
 * Converts a path to its short 8.3 form through the Win32 GetShortPathName call, reading the
 * result from a 256-character buffer.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace WelleTec.Tools.Text
{
    public class PathUtils
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int GetShortPathName(string longPath, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath, [MarshalAs(UnmanagedType.U4)] int bufferSize);

        public static string ToShortPathName(string longName)
        {
            StringBuilder lb = new StringBuilder(256);

            // The returned length is not used; the buffer's contents become the result, so an
            // empty string comes back if nothing was written.
            int iResult = GetShortPathName(longName, lb, lb.Capacity);

            return lb.ToString();
        }
    }
}
