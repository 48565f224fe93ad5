using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WelleTec.Tools.Text
{
    public class PathUtils
    {
        // Convert a long path name to a short path name.  Returns empty string if the file doesn't exist.
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static internal extern int GetShortPathName(String longPath, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath, [MarshalAs(UnmanagedType.U4)] int bufferSize);
        /// <summary>
        /// Returns an empty string when the path does not exist or the short form is longer than
        /// the 256-character buffer, because the returned length is not checked.
        /// </summary>
        public static string ToShortPathName(string longName)
        {
            StringBuilder shortPath = new StringBuilder(256); // MAX_PATH
            int length = GetShortPathName(longName, shortPath, shortPath.Capacity);
            return shortPath.ToString();
        }
    }
}
