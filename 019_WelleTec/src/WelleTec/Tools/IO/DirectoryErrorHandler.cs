using System;

namespace WelleTec.Tools.IO
{
	/// <summary>
	/// Specifies a delegate called by <see cref="ExtendedFile.CopyDirectory(String, String, DirectoryCopyOptions, CopyFileReadOnlyMode, DirectoryErrorHandler, object)"/>
	/// and <see cref="ExtendedFile.DeleteDirectory(String, DirectoryDeleteOptions, DirectoryErrorHandler, object)"/>
	/// when an error is encountered. This delegate specifies that the file or
	/// directory will be skipped and the process will continue.
	/// </summary>
	/// <param name="path">The path where the error occurred.</param>
	/// <param name="isDirectory">True if the path is a directory, false otherwise.</param>
	/// <param name="error">The exception that caused the error.</param>
	/// <param name="context">The context parameter passed to <see cref="ExtendedFile.CopyDirectory(String, String, DirectoryCopyOptions, CopyFileReadOnlyMode, DirectoryErrorHandler, object)"/>
	/// or <see cref="ExtendedFile.DeleteDirectory(String, DirectoryDeleteOptions, DirectoryErrorHandler, object)"/>.</param>
	public delegate void DirectoryErrorHandler(string path, bool isDirectory, Exception error, object context);
}
