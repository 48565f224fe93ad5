using System.Text;
using System.Runtime.InteropServices;

namespace WelleTec.Tools
{
  public class PathUtils
  {
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    internal static extern int GetShortPathName(
         [MarshalAs(UnmanagedType.LPTStr)] string longPath,
         [MarshalAs(UnmanagedType.LPTStr)] System.Text.StringBuilder shortPath,
         [MarshalAs(UnmanagedType.U4)] int bufferSize);

    /// <summary>
    /// Converts a long file name to a short file (8.3) name.
    /// </summary>
    /// <param name="longName">long file name</param>
    /// <returns>short file (8.3) name</returns>
    public static string ToShortPathName(string longName)
    {
      // If the call fails, or the short path needs more than 256 characters, the buffer stays
      // empty and an empty string is returned.
      System.Text.StringBuilder shortNameChars = new System.Text.StringBuilder(256);
      GetShortPathName(longName, shortNameChars, shortNameChars.Capacity);
      return shortNameChars.ToString();
    }
  }
}
