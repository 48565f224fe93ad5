using System;
using System.IO;
using System.Linq;

namespace WelleTec.Tools.IO
{
    /// <summary>
    /// Provides static methods for directory operations in the file system.
    /// </summary>
    public class Directory
    {
        /// <summary>
        /// Copies a directory.
        /// </summary>
        /// <param name="source">The directory path name of the source directory.</param>
        /// <param name="destination">The directory path name of the destination directory.</param>
        /// <param name="options">Options indicating whether to copy subdirectories, or just the files.</param>
        /// <param name="overwriteReadOnly">A value indicating whether to overwrite read-only files at the destination.</param>
        /// <param name="readonlyMode">Specifies the read-only mode on the destination files.</param>
        /// <remarks>
        /// This method does not preserve any NTFS security attributes. If you need that, you would have to
        /// implement another method and consider using a Windows SHFileOperation call.
        /// </remarks>
        public static void Copy(string source, string destination, DirectoryCopyOptions options, bool overwriteReadOnly, CopyFileReadOnlyMode readonlyMode)
        {
            // Subdirectories are copied before the files of this level; each recursive call
            // creates its own destination, so order only affects when the parent is created.
            if ((options & DirectoryCopyOptions.DontRecurseSubdirectories) == 0)
            {
                // Copy subdirectories first
                var directories = System.IO.Directory.GetDirectories(source);
                foreach (var directory in directories)
                {
                    var destinationDirectory = Path.Combine(destination, Path.GetFileName(directory));
                    Copy(directory, destinationDirectory, options, overwriteReadOnly, readonlyMode);
                }
            }

            // Make sure the destination directory exists
            if (!System.IO.Directory.Exists(destination))
                System.IO.Directory.CreateDirectory(destination);

            // Copy all files from the source directory to the destination directory
            var files = System.IO.Directory.GetFiles(source);
            foreach (var file in files)
            {
                // GetFiles returns paths that already include the source prefix, so each is used as-is.
                var sourcePath = file;
                var destinationPath = Path.Combine(destination, Path.GetFileName(file));
                File.Copy(sourcePath, destinationPath, overwriteReadOnly, readonlyMode);
            }
        }

        /// <summary>
        /// Deletes the specified directory.
        /// </summary>
        /// <param name="path">The directory path.</param>
        public static void Delete(string path, bool deleteReadOnly)
        {
            Delete(path, deleteReadOnly, false);
        }
        /// <summary>
        /// Deletes the specified directory.
        /// </summary>
        /// <param name="path">The directory path.</param>
        /// <param name="ignoreDeleteErrors">A value indicating whether to ignore deletion errors.</param>
        public static bool Delete(string path, bool deleteReadOnly, bool ignoreDeleteErrors)
        {
            DirectoryErrorHandler handler = ignoreDeleteErrors
                ? new DirectoryErrorHandler(IgnoreErrors)
                : new DirectoryErrorHandler(ThrowErrors);

            return Delete(path, deleteReadOnly, handler, null);
        }

        /// <summary>
        /// Deletes the specified directory.
        /// </summary>
        /// <param name="path">The directory path.</param>
        /// <param name="errorHandler">A method that handles directory errors.</param>
        /// <param name="context">An optional argument that will be passed to the error handler.</param>
        public static bool Delete(string path, bool deleteReadOnly, DirectoryErrorHandler errorHandler, object context)
        {
            if (!System.IO.Directory.Exists(path))
                throw new DirectoryNotFoundException();

            // First, delete subordinate directories
            var directories = System.IO.Directory.GetDirectories(path);
            foreach (var directory in directories)
            {
                Delete(directory, deleteReadOnly, errorHandler, context);
            }

            // Next, delete files within the directory
            string[] files = System.IO.Directory.GetFiles(path);
            foreach (var file in files)
            {
                try
                {
                    File.Delete(file, deleteReadOnly);
                }
                catch (Exception fileError)
                {
                    errorHandler(file, false, fileError, context);
                }
            }

            // At last, delete the directoy itself.
            try
            {
                if (deleteReadOnly)
                {
                    // This clears the flag through file attribute calls on the directory path.
                    File.ClearReadOnlyFlag(path);
                }
                System.IO.Directory.Delete(path);
            }
            catch (Exception directoryError)
            {
                errorHandler(path, true, directoryError, context);
            }

            // False when a handler swallowed an error and the directory still exists.
            return !System.IO.Directory.Exists(path);
        }

        /// <summary>
        /// A directory error handler that ignores directory errors.
        /// </summary>
        public static void IgnoreErrors(string path, bool isDirectory, Exception error, object context)
        {
        }

        /// <summary>
        /// A directory error handler that re-throws errors.
        /// </summary>
        public static void ThrowErrors(string path, bool isDirectory, Exception error, object context)
        {
            // Rethrowing this way resets the exception's stack trace to this method.
            throw error;
        }

        /// <summary>
        /// Returns false instead of throwing, including for a missing directory.
        /// </summary>
        public static bool TryDelete(string path, bool deleteReadOnly)
        {
            try
            {
                return Delete(path, deleteReadOnly, true);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the a directory path to use for temporary files that's specialized for Fax applications.
        /// </summary>
        /// <returns>A temporary directory.</returns>
        /// <remarks>
        /// Uses the GetTempPath API, first trimming a trailing backslash, and if the last segment is just digits,
        /// trim that, appending "WelleTec" directory, and ensuring the directory actually exists.
        /// </remarks>
        public static string GetSpecializedTempPath()
        {
            string path = System.IO.Path.GetTempPath();
            try
            {
                // Trim also removes leading backslashes, so a UNC temp path loses its "\\" prefix.
                path = path.Trim('\\');
                string check = System.IO.Path.GetFileName(path);
                // A temp path ending in an all-digit segment, such as a per-session folder
                // "...\Temp\2", is replaced by its parent before "WelleTec" is added.
                if (check.Length > 0 && check.All(Char.IsDigit))
                {
                    path = System.IO.Path.GetFullPath(System.IO.Path.Combine(path, ".."));
                }
                string temp = System.IO.Path.Combine(path, @"WelleTec");
                System.IO.Directory.CreateDirectory(temp);
                path = temp;
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }

            return path;
        }
    }
}
