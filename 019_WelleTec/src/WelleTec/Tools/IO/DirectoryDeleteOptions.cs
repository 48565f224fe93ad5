using System;

namespace WelleTec.Tools.IO
{
	/// <summary>
	/// Specifies options to customize the behavior of <see cref="ExtendedFile.DeleteDirectory()"/>
	/// and <see cref="ExtendedFile.DeleteDirectory(String, DirectoryDeleteOptions, DirectoryErrorHandler, object)"/>
	/// </summary>
	[Flags]
	public enum DirectoryDeleteOptions
	{
		/// <summary>
		/// Specifies default deletion behavior.
		/// </summary>
		None = 0x00,

		/// <summary>
		/// Specifies that recursion into subdirectories is disabled.
		/// </summary>
		DontRecurseSubdirectories = 0x01,
	}
}
