using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace WelleTec.Tools.IO
{
    /// <summary>
    /// This handles the directory complexities and provides some 
    /// support.  This uses the <see cref="System.IO.Directory"/>
    /// class (where possible) to perform the manipulations directly
    /// or error checking.
    /// </summary>
    public class Directory
    {
        /// <summary>
        /// This copies the source directory recursively if it requested
        /// and handles network special cases.  
        /// This will override the destination if it already exists and 
        /// will create the destination if it does not.
        /// </summary>
        /// <param name="source">This is the source directory.</param>
        /// <param name="destination">This is the destination directory.</param>
        /// <param name="options">Some options for copying the directory</param>
        /// <param name="overwriteReadOnly">If an existing destinaton file is flagged as Read Only,
        /// whether or not to overwrite it.</param>
        /// <param name="readonlyMode">Behavior when applying / updating the Read Only flag.</param>
        /// <exception cref="IOException">
        /// Thrown when the copy fails.
        /// </exception>
        /// <exception cref="UnauthorizedAccessException">
        /// Thrown when the caller is not authorized to perform the copy for some reason
        /// because he does not have sufficient privileges.
        /// </exception>
        public static void Copy(string source, string destination, DirectoryCopyOptions options,
            bool overwriteReadOnly, CopyFileReadOnlyMode readonlyMode)
        {
            // Copy subdirectories if recursion is on.
            if ((options & DirectoryCopyOptions.DontRecurseSubdirectories) == 0)
            {
                // Enumerate all subdirectories of source.
                string[] subdirectories = System.IO.Directory.GetDirectories(source);
                // Copy each one to the destination (recursive step).
                foreach (string subdirectory in subdirectories)
                {
                    // Find it's new place in the new destination.
                    string subdir_newlocation = Path.Combine(destination, Path.GetFileName(subdirectory));
                    // Recursion.
                    Copy(subdirectory, subdir_newlocation, options, overwriteReadOnly, readonlyMode);
                }
            }

            // Create the destination if it does not exist.
            if (!System.IO.Directory.Exists(destination))
                System.IO.Directory.CreateDirectory(destination);

            // Enumerate each file and copy it to the new destination.
            var files = System.IO.Directory.GetFiles(source);
            // GetFiles already returns paths that include the source prefix, so each is used as-is.
            foreach (var fileSourceRelative in files)
            {
                var fileSource = fileSourceRelative;
                string fileDestination = Path.Combine(destination, Path.GetFileName(fileSourceRelative));
                WelleTec.Tools.IO.File.Copy(fileSource, fileDestination, overwriteReadOnly, readonlyMode);
            }
        }

        /// <summary>
        /// Recursively removes files from the folder and all subfolders and possibly
        /// the read-only flag as well.
        /// </summary>
        /// <param name="path">The path to the folder.</param>
        /// <param name="deleteReadOnly">Whether or not to attempt
        /// to delete read only files.</param>
        /// <exception cref="DirectoryNotFoundException">Thrown when the directory does not exist.</exception>
        /// <exception cref="IOException">
        /// Thrown when unable to delete a file nor directory.
        /// </exception>
        /// <exception cref="UnauthorizedAccessException">
        /// Thrown when the expiing access control list or attempting to delete a read only file
        /// but <parameter>deleteReadOnly</parameter> is set to false.
        /// </exception>
        public static void Delete(string path, bool deleteReadOnly)
        {
            // Errors are rethrown, so the bool result that the three-argument overload returns is
            // discarded here.
            Directory.Delete(path, deleteReadOnly, false);
        }

        /// <summary>
        /// Recursively removes files from the folder and all subfolders and possibly
        /// the read-only flag as well.
        /// </summary>
        /// <param name="path">The path to the folder.</param>
        /// <param name="deleteReadOnly">Whether or not to attempt to delete read only files.</param>
        /// <param name="ignoreDeleteErrors">True to ignore errors; otherwise, false.</param>
        /// <returns>True if the returned directory structure can be removed; otherwise, false.</returns>
        /// <exception cref="DirectoryNotFoundException">Thrown when the directory does not exist.</exception>
        /// <exception cref="IOException">Thrown when the directory or a folder is in use.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown whn accessing a read only file
        /// from a file or one of its subfolders.</exception>
        public static bool Delete(string path, bool deleteReadOnly, bool ignoreDeleteErrors)
        {
            // The handler decides whether a single failure aborts the whole delete or is skipped
            // so the rest of the tree is still processed.
            var logic = ignoreDeleteErrors
                ? new DirectoryErrorHandler(Directory.IgnoreErrors)
                : new DirectoryErrorHandler(Directory.ThrowErrors);

            return Delete(path, deleteReadOnly, logic, null);
        }

        /// <summary>
        /// Recursively removes files from the folder and all subfolders and possibly
        /// the read-only flag as well.
        /// </summary>
        /// <param name="path">The path to the folder.</param>
        /// <param name="deleteReadOnly">Whether or not to attempt to delete read only files.</param>
        /// <param name="errorHandler">Handles errors when deleting.</param>
        /// <param name="context">Any additional context on a send/receive.</param>
        /// <returns>True if the directory can be deleted; otherwise, false.</returns>
        /// <exception cref="DirectoryNotFoundException">Thrown if directory does not exist.</exception>
        /// <exception cref="IOException">Thrown if a path or file is in use or still exists.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown if deleting a read only file
        /// but <parameter>deleteReadOnly</parameter> is set to false.</exception>
        public static bool Delete(string path, bool deleteReadOnly, DirectoryErrorHandler errorHandler, object context)
        {
            // If the directory does not exist, then throw.
            if (!System.IO.Directory.Exists(path))
            {
                // The check runs at every level of recursion, so a subfolder removed by another
                // process during the walk also throws here.
                throw new System.IO.DirectoryNotFoundException();
            }

            // First obtain a copy of the path so it will not be deleted during enumeration.
            var directories = System.IO.Directory.GetDirectories(path);

            // Make recursive calls for subdirectories.
            foreach (var directory in directories)
            {
                // Children are removed before this folder's own files and before the folder
                // itself, because Directory.Delete without recursion fails on a non-empty folder.
                Delete(directory, deleteReadOnly, errorHandler, context);
            }

           // Get a list of the files contained in this directory (no subdirectories).
            var files = System.IO.Directory.GetFiles(path);

            // Delete each one.
            foreach (var file in files)
            {
                try
                {
                    WelleTec.Tools.IO.File.Delete(file, deleteReadOnly);
                }
                catch (Exception ex)
                {
                    // The false argument marks a file error, and the true used below marks a
                    // directory error. A handler can tell them apart this way.
                    errorHandler(file, false, ex, context);
                }
            }

            // Delete the root of the directory that we were told to destroy.
            try
            {
                if (deleteReadOnly)
                {
                    // ClearReadOnlyFlag works on directories too, because File.GetAttributes and
                    // File.SetAttributes accept directory paths.
                    File.ClearReadOnlyFlag(path);
                }
                System.IO.Directory.Delete(path);
            }
            catch (Exception ex)
            {
                errorHandler(path, true, ex, context);
            }

            // The result reflects what is actually on disk rather than whether errors occurred.
            // When errors are ignored, false means something was left behind.
            return !System.IO.Directory.Exists(path);
        }

        /// <summary>disregards any errors thrown.</summary>
        /// <param name="path">unused.</param>
        /// <param name="isDirectory">unused.</param>
        /// <param name="error">unused.</param>
        /// <param name="context">unused.</param>
        public static void IgnoreErrors(string path, bool isDirectory, Exception error, object context)
        {
        }

        /// <summary>Rethrows <paramref name="error"/>.</summary>
        /// <param name="path">unused.</param>
        /// <param name="isDirectory">unused.</param>
        /// <param name="error">The exceptions to throw.</param>
        /// <param name="context">unused.</param>
        public static void ThrowErrors(string path, bool isDirectory, Exception error, object context)
        {
            throw error;
        }

        /// <summary>
        /// Recursively removes files from the folder and all subfolders and possibly
        /// the read-only flag as well.  Will ignore errors.
        /// </summary>
        /// <param name="path">The root of the folder.</param>
        /// <param name="deleteReadOnly">Whether or not to attempt
        /// to delete read only files.</param>
        /// <returns>False if errors; otherwise, true.</returns>
        public static bool TryDelete(string path, bool deleteReadOnly)
        {
            // Ignoring errors covers only the per-item failures. A missing root still throws
            // DirectoryNotFoundException, which becomes false here.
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
        /// Determines the specialized temp path for this user.  This
        /// also ensures its existence.
        /// </summary>
        /// <returns>A value indicating the specialized temp path for
        /// this user.  There is no trailing slash on the path.</returns>
        public static string GetSpecializedTempPath()
        {
            var path = System.IO.Path.GetTempPath();

            try
            {
                // Trimming removes the trailing separator so GetFileName returns the last folder
                // name rather than an empty string.
                path = path.Trim('\\');
                var lastPart = System.IO.Path.GetFileName(path);

                //
                // In my testing, all Windows 7 (and presumably Vista) systems
                // have my temp (and user) folder in a numeric folder.
                //
                // This presumes that we don't everhave a single user inside of an 
                // account that is all digits.  If that happens, we'll have to adjust
                // this accordingly.
                //
                if (lastPart.Length > 0 && lastPart.All(char.IsDigit))
                {
                    // A folder whose name is all digits is stepped out of, so every such numbered
                    // subfolder shares one parent. For example, ...\Temp\2 becomes ...\Temp.
                    path = System.IO.Path.GetFullPath(System.IO.Path.Combine(path, ".."));
                }

                var appTempPath = System.IO.Path.Combine(path, "WelleTec");
                System.IO.Directory.CreateDirectory(appTempPath);
                // The path is only switched after CreateDirectory succeeds, so an IOException
                // leaves the trimmed system temp path in place.
                path = appTempPath;
            }
            catch (UnauthorizedAccessException)
            {
                // Presumably there are no rights to access;
                // keep the default temp folder.
            }
            catch (System.IO.IOException)
            {
                // Presumably there are no rights to access;
                // keep the default temp folder.
            }

            return path;
        }
    }
}
