/*
 * Converts a long file path to its short form through the Windows GetShortPathName call.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace WelleTec.Tools
{
	/// <summary>
	/// Summary description for PathUtils.
	/// </summary>
	public class PathUtils
	{
		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		internal static extern int GetShortPathName(string longPath, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath, [MarshalAs(UnmanagedType.U4)] int bufferSize);
		
		public static string ToShortPathName(string longName)
		{
			StringBuilder shortName = new StringBuilder(256);
			// The return value is not checked; the result is whatever was written into the
			// 256-character buffer.
			GetShortPathName(longName, shortName, shortName.Capacity);
			return shortName.ToString();
		}
	}
}
