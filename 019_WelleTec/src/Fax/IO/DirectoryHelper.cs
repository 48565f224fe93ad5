using System;
using System.IO;
using System.Linq;
using System.Threading;
using Fax.Localization;

namespace Fax.IO
{
    /// <summary>
    /// Provides methods for working with <see cref="DirectoryInfo"/> objects and the disk.
    /// </summary>
    public class DirectoryHelper
    {
        /// <summary>
        /// Splits a path into its parent directory path and a searchPattern.
        /// </summary>
        /// <param name="spec">File wildcard specification to split.</param>
        /// <param name="folder">Parent path of <paramref name="spec"/>.</param>
        /// <param name="searchPattern">Filename portion of <paramref name="spec"/>.</param>
        public static void SplitWildcardSpec(string spec, out string folder, out string searchPattern)
        {
            if (spec == null)
                throw new ArgumentNullException("spec");
            try
            {
                searchPattern = Path.GetFileName(spec);
                // Example: "C:\logs\*.txt" splits into pattern "*.txt" and folder "C:\logs\". A
                // bare pattern such as "*.txt" leaves an empty folder, which falls back to the
                // current directory.
                folder = spec.Substring(0, spec.Length-searchPattern.Length);
                folder = folder != "" ? Path.GetFullPath(folder) : Directory.GetCurrentDirectory();
            }
            catch (Exception ex)
            {
                // Every failure, including an invalid path character, is rethrown as an
                // IOException that quotes the spec and keeps the cause as its inner exception.
                throw new IOException(string.Format("Invalid wildcard specification '{0}': {1}",
                    spec, ex.Message), ex);
            }
        }

        /// <summary>
        /// Calculates the total sizes of all files under the specified folder and recurses into its subfolders.
        /// </summary>
        /// <param name="folder">The folder to query.</param>
        /// <returns>The total number of bytes for all files under the specified folder.</returns>
        public static long CalculateDirectorySize(string folder)
        {
            if (string.IsNullOrEmpty(folder))
                throw new ArgumentNullException(new LocalizedString(typeof (DirectoryHelper),
                    "FolderNullOrEmpty", "Folder parameter is null or empty.", folder));
            if (!Directory.Exists(folder))
                throw new ArgumentException(new LocalizedString(typeof (DirectoryHelper),
                    "FolderDoesntExist",
                    "Folder {0} does not exist.", folder));
            var dirEx = new DirectoryInfo(folder);
            long getLengthSum = dirEx.GetFiles().Sum(file => file.Length);
            // Recurses one level per nested folder, so very deep trees grow the call stack.
            // Unreadable folders throw rather than being skipped.
            return getLengthSum + dirEx.GetDirectories().Sum(dir => CalculateDirectorySize(dir.FullName));
        }

        /// <summary>
        /// Enumerates all files in the specified parent directory and performs an action on each file, possibly
        /// enumerating subfolders.
        /// </summary>
        /// <param name="folder">The parent folder from which to enumerate immediate child files.</param>
        /// <param name="searchPattern">The wildcard search pattern to match child files of <paramref name="folder"/>.</param>
        /// <param name="recurse">If true, also enumerates child files of all child folders of <paramref name="folder"/>.</param>
        /// <param name="action">The action to be enumerated on each child file.</param>
        /// <param name="token">An optional cancellation token.</param>
        /// <returns>A count of files enumerated.</returns>
        /// <remarks>
        /// Note that directories cannot be enumerated in this way, because IO.Directory.EnumerateFiles
        /// returns only files, not directories.
        /// </remarks>
        public static int ForEachFile(string folder, string searchPattern, bool recurse, Action<string> action,
            CancellationToken? token)
        {
            int count = 0;
            foreach (string file in Directory.EnumerateFiles(folder, searchPattern,
                recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                // Checked before each file, so a cancellation stops the loop without running the
                // action on the current file.
                if (token.HasValue)
                    token.Value.ThrowIfCancellationRequested();
                action(file);
                ++count;
            }
            return count;
        }

        /// <summary>
        /// Enumerates all subfolders in the specified parent directory and performs an action on each subfolder,
        /// possibly enumerating nested subfolders.
        /// </summary>
        /// <param name="folder">The parent folder from which to enumerate immediate child subfolders.</param>
        /// <param name="searchPattern">The wildcard search pattern to match child subfolders of <paramref name="folder"/>.</param>
        /// <param name="recurse">If true, also enumerates child folders of all child folders of <paramref name="folder"/>.</param>
        /// <param name="action">The action to be enumerated on each child folder.</param>
        /// <param name="token">An optional cancellation token.</param>
        /// <returns>A count of folders enumerated.</returns>
        /// <remarks>
        /// The returned count and the force-to-disk effect of this method is not the same as that of
        /// <see cref="ForEachFile(string,string,bool,Action{string},CancellationToken?)"/> because there is no
        /// corresponding system function that enumerates folders alone non-recursively.
        /// </remarks>
        public static int ForEachFolder(string folder, string searchPattern, bool recurse, Action<string> action,
            CancellationToken? token)
        {
            int count = 0;
            // Enumerates only direct children and recurses by hand, so the pattern is applied at
            // every level. The count includes only the direct children, not nested folders.
            foreach (string subfolder in Directory.EnumerateDirectories(folder, searchPattern))
            {
                if (token.HasValue)
                    token.Value.ThrowIfCancellationRequested();
                if (recurse)
                    ForEachFolder(subfolder, searchPattern, true, action, token);
                action(subfolder);
                ++count;
            }
            return count;
        }

        /// <summary>
        /// Deletes all files and subfolders under the specified folder, if it exists, and the folder itself.
        /// If it doesn't, no exception is thrown and no work is performed.
        /// </summary>
        /// <param name="folder">The folder name as a fully qualified path.</param>
        /// <param name="token">An optional cancellation token.</param>
        /// <returns>The number of files and folders deleted.</returns>
        /// <remarks>
        /// If a cancellation is requested and honored, not all files and subfolders will have been
        /// deleted, and this method may throw a <see cref="DirectoryNotFoundException"/>.
        /// Callers are expected to be able to handle this condition.
        /// </remarks>
        /// <exception cref="OperationCanceledException">Cancellation is requested.</exception>
        /// <exception cref="DirectoryNotFoundException">A subdirectory was found to have been deleted while work is in progress.</exception>
        public static int DeleteTree(string folder, CancellationToken? token = null)
        {
            int filesDeleted = 0;
            if (Directory.Exists(folder))
            {
                // Files go first, since Directory.Delete without recursion fails on any folder
                // that still holds files. Read-only files must be cleared first or File.Delete
                // throws.
                filesDeleted +=
                    ForEachFile(folder, "*", true,
                    (item => { 
                        ClearReadOnly(item);
                        File.Delete(item);
                    }), token);
                filesDeleted += 
                    ForEachFolder(folder, "*", true, Directory.Delete, token);

                    // The root is deleted last, only after its contents are gone, and is included
                    // in the returned count.
                    Directory.Delete(folder);
                    ++filesDeleted;
            }

            return filesDeleted;
        }

        /// <summary>
        /// Clears the read-only attribute of a file if it is present.
        /// </summary>
        /// <param name="file"></param>
        public static void ClearReadOnly(string file)
        {
            FileAttributes attributes = File.GetAttributes(file);
            if ((attributes & FileAttributes.ReadOnly) != 0)
            {
                File.SetAttributes(file, attributes & ~FileAttributes.ReadOnly);
            }
        }

        /// <summary>
        /// Creates a new folder for temporary use in the system temporary data folder.
        /// </summary>
        public static string GetTemporaryDirectory()
        {
            // The random name makes a collision with an existing folder unlikely, and
            // CreateDirectory does nothing if it already exists.
            string tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempDirectory);

            return tempDirectory;
        }
    }
}
