/*
 * Finds the Windows folder by cutting the system directory at its last separator, e.g.
 * C:\Windows\System32 becomes C:\Windows.
 */
namespace Fax.Machine
{
    using System.IO;

    /// <summary> Windows helper. </summary>
    public static class WindowsHelper
    {
        public static string GetWindowsFolder()
        {
            int len = System.Environment.SystemDirectory.LastIndexOf(Path.DirectorySeparatorChar);
            return System.Environment.SystemDirectory.Substring(0, len);
        }
    }
}
