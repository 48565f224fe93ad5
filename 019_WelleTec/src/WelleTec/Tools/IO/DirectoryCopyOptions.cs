using System;

namespace WelleTec.Tools.IO
{
	/// <summary>
	/// Specifies options to customize the behavior of <see cref="ExtendedFile.CopyDirectory()"/>
	/// and <see cref="ExtendedFile.CopyDirectory(String, String, DirectoryCopyOptions, CopyFileReadOnlyMode, DirectoryErrorHandler, object)"/>
	/// </summary>
	[Flags]
	public enum DirectoryCopyOptions
	{
		/// <summary>
		/// Specifies default behavior; recursion is enabled, creation of the destination
		/// directory is enabled.
		/// </summary>
		None = 0x00,

		/// <summary>
		/// Specifies that recursion into subdirectories is disabled.
		/// </summary>
		DontRecurseSubdirectories = 0x01,
	}
}
