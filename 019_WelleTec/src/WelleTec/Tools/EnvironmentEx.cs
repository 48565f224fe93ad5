using System;
using System.Text;
using System.Runtime.InteropServices;

namespace WelleTec.Tools
{
    /// <summary>
    /// Provides interop extensions over System.Environment.
    /// </summary>
    public class EnvironmentEx
    {
        private enum WhichFolder : int
        {
            SHGFP_TYPE_CURRENT = 0,
            SHGFP_TYPE_DEFAULT = 1,
        }

        // See http://msdn.microsoft.com/en-us/library/bb762494.aspx
        public enum SpecialFolder : int
        {
            /// <summary>
            /// Value 23 is the shell folder ID for the all-users Programs menu.
            /// </summary>
            CommonPrograms = 23,
        }

        [DllImport("shell32.dll", EntryPoint = "SHGetFolderPath")]
        private static extern uint SHGetFolderPath(IntPtr hwndOwner,
            int nFolder, IntPtr hToken, uint dwFlags,
            [Out] StringBuilder pszPath);

        /// <summary>
        /// Retrieves the specified special folder.
        /// </summary>
        /// <param name="folder">
        /// The requested folder.
        /// </param>
        /// <returns>
        /// The requested string.
        /// </returns>
        /// <remarks>
        /// In the event that the folder does not exist, the function may return
        /// String.Empty; any other failure throws an exception.
        /// </remarks>
        public static string GetFolderPath(SpecialFolder folder)
        {
            // 260 characters is MAX_PATH, the buffer size SHGetFolderPath writes into.
            StringBuilder path = new StringBuilder(260);
            const uint SHGFP_TYPE_DEFAULT = 1;
            const uint SHGFP_TYPE_CURRENT = 0;
            const uint E_FAIL = 0x80004005;

            // Requests the folder's current location rather than its default location.
            uint num = SHGetFolderPath(IntPtr.Zero, (int)folder, IntPtr.Zero, SHGFP_TYPE_CURRENT, path);
            if (num == SHGFP_TYPE_CURRENT || num == SHGFP_TYPE_DEFAULT)
            {
                return path.ToString();
            }
            else if (num == E_FAIL)
            {
                // The folder is valid but does not exist.
                return path.ToString();
            }
            else
            {
                throw new Exception("Unexpected result.");
            }
        }
    }
}
