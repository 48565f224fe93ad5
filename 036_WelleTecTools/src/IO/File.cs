using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using Microsoft.Win32.SafeHandles;
namespace WelleTec.Tools.IO
{
    /// <summary>
    /// This handles the file complexities and provides some 
    /// support.  This uses the <see cref="System.IO.File"/>
    /// class (where possible) to perform the manipulations directly
    /// or error checking.
    /// </summary>
    public class File
    {
        /// <summary>Flags controlling the behavior of MoveFileEx.</summary>
        [Flags]
        enum MoveFileFlags : uint
        {
            /// <summary>Replace the existing destination file.</summary>
            MOVEFILE_REPLACE_EXISTING = 0x00000001,
            /// <summary>Allows a move to another volume by copying and deleting.</summary>
            MOVEFILE_COPY_ALLOWED = 0x00000002,
            /// <summary>Schedule operation until reboot.  Requires administrative permissions.</summary>
            MOVEFILE_DELAY_UNTIL_REBOOT = 0x00000004,
            /// <summary>Ensures that move has completed and that move has been written to disk 
            /// before the function returns.  This only effects cross volume moves.</summary>
            MOVEFILE_WRITE_THROUGH = 0x00000008,
            /// <summary>Reserved.</summary>
            MOVEFILE_CREATE_HARDLINK = 0x00000010,
            /// <summary>Fails if the source is a link source that cannot be tracked.</summary>
            MOVEFILE_FAIL_IF_NOT_TRACKABLE = 0x00000020
        }

        /// <summary>
        /// This <see cref="System.IO.File.Delete(string)"/> will no work for 
        /// scheduled file removal until the next reboot.  This will work for those uses.
        /// </summary>
        /// <param name="existingFileName">The absolute local path to an existing file to move.</param>
        /// <param name="newFileName">Must be null for deletions.</param>
        /// <param name="dwFlags">Change the behavior of this function.</param>
        /// <returns>True if successful; false otherwise.</returns>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool MoveFileEx(string existingFileName, string newFileName, MoveFileFlags dwFlags);

        /// <summary>
        /// This will ensure that the Read Only flag is cleared.
        /// </summary>
        /// <param name="file">The target file.</param>
        /// <returns>True if the attributes were adjusted; otherwise, false.</returns>
        /// <exception cref="IOException">Thrown when the read only properties could 
        /// not be cleared.</exception>
        public static bool ClearReadOnlyFlag(string file)
        {
            var attr = System.IO.File.GetAttributes(file);

            // Only the ReadOnly bit is removed. All other attributes are written back unchanged.
            var adjusted = (attr & FileAttributes.ReadOnly) != 0;
            if (adjusted)
            {
                System.IO.File.SetAttributes(file, attr & ~FileAttributes.ReadOnly);
            }
            return adjusted;
        }

        /// <summary>
        /// Handles the copy in the most "correct" manner allowing for
        /// the ability to overwrite read only files and possible apply
        /// a similar Read Only status.
        /// </summary>
        /// <param name="sourceFile">The fully qualified path to the source file.</param>
        /// <param name="destinationFile">The fully qualified path to the destination file.</param>
        /// <param name="overwriteReadOnly">The behavior of the Read Only flag during
        /// copies.</param>
        /// <param name="readonlyMode">If not null, then it will apply the Read Only to
        /// the destination file.  If it has not changed, then this will be observed.
        /// </param>
        public static void Copy(string sourceFile, string destinationFile,
            bool overwriteReadOnly, CopyFileReadOnlyMode readonlyMode)
        {
            var clearedReadOnly = false;
            // Existence has to be recorded before the copy, because afterwards the destination
            // always exists.
            var destinationWasPreexisting = System.IO.File.Exists(destinationFile);
            // A read-only destination makes File.Copy throw even with overwrite set, so the flag
            // must be cleared first.
            if (destinationWasPreexisting & overwriteReadOnly)
            {
                clearedReadOnly = ClearReadOnlyFlag(destinationFile);
            }

            // File.Copy carries the source attributes to the destination, including ReadOnly. The
            // steps below decide the final flag from that copied state.
            System.IO.File.Copy(sourceFile, destinationFile, true);

            //
            // Normalize the various keep values into actual actions.
            //
            if (!destinationWasPreexisting)
            {
                switch (readonlyMode)
                {
                    case CopyFileReadOnlyMode.KeepDestinationOrClear:
                        readonlyMode = CopyFileReadOnlyMode.AlwaysClear;
                        break;
                    case CopyFileReadOnlyMode.KeepDestinationOrSet:
                        readonlyMode = CopyFileReadOnlyMode.AlwaysSet;
                        break;
                    case CopyFileReadOnlyMode.KeepDestinationOrSource:
                        readonlyMode = CopyFileReadOnlyMode.CopySource;
                        break;
                }
            }
            else
            {
                // For an existing file, "keep" means restoring the flag it had before.
                // clearedReadOnly is true only if the flag was set and overwriteReadOnly allowed
                // clearing it. A read-only destination copied without overwriteReadOnly would
                // already have thrown.
                switch (readonlyMode)
                {
                    case CopyFileReadOnlyMode.KeepDestinationOrClear:
                    case CopyFileReadOnlyMode.KeepDestinationOrSet:
                    case CopyFileReadOnlyMode.KeepDestinationOrSource:
                        if (clearedReadOnly)
                        {
                            readonlyMode = CopyFileReadOnlyMode.AlwaysSet;
                        }
                        else
                        {
                            readonlyMode = CopyFileReadOnlyMode.AlwaysClear;
                        }
                        break;
                }
            }

            //
            // Apply the resulting mode to the destination.
            //
            switch (readonlyMode)
            {
                case CopyFileReadOnlyMode.AlwaysSet:
                case CopyFileReadOnlyMode.AlwaysClear:
                case CopyFileReadOnlyMode.CopySource:
                    {
                        var originalflags = System.IO.File.GetAttributes(destinationFile);
                        FileAttributes flags;
                        if (readonlyMode == CopyFileReadOnlyMode.AlwaysSet)
                        {
                            flags = originalflags | FileAttributes.ReadOnly;
                        }
                        else if (readonlyMode == CopyFileReadOnlyMode.AlwaysClear)
                        {
                            flags = originalflags & ~FileAttributes.ReadOnly;
                        }
                        else if (readonlyMode == CopyFileReadOnlyMode.CopySource)
                        {
                            flags = (System.IO.File.GetAttributes(sourceFile) & FileAttributes.ReadOnly) != 0
                                ? originalflags | FileAttributes.ReadOnly
                                : originalflags & ~FileAttributes.ReadOnly;
                        }
                        else
                        {
                            throw new InvalidOperationException("Unexpected mode: " + readonlyMode);
                        }

                        //
                        // Don't waste syste calls just to "change" the attribute.
                        //
                        if (originalflags != flags)
                            System.IO.File.SetAttributes(destinationFile, flags);
                        break;
                    }
            }

        }

        /// <summary>Deletes the file.</summary>
        /// <param name="file">The absolute path to a file that cannot be a url.</param>
        /// <param name="deleteReadOnly">True to clear the read only flag and then 
        /// delete the file; otherwise, false.</param>
        /// <exception cref="UnauthorizedAccessException">
        /// Thrown when the expiing access control list or attempting to delete a read only file
        /// but <parameter>deleteReadOnly</parameter> is set to false.
        /// </exception>
        /// <exception cref="IOException">
        /// Thrown when the file cannot be deleted because the file may still be in use, the process
        /// may not have sufficient rights, or another IO exception.
        /// </exception>
        public static void Delete(string file, bool deleteReadOnly)
        {
            // A missing file is silently ignored rather than treated as an error.
            if (System.IO.File.Exists(file))
            {
                if (deleteReadOnly)
                    ClearReadOnlyFlag(file);

                System.IO.File.Delete(file);
            }
        }

        /// <summary>
        /// Performs a delete, but schedules it for after a system restart.
        /// </summary>
        /// <param name="file">The local, absolute path to the file to remove.</param>
        /// <exception cref="Exception">Thrown when error occured.</exception>
        public static void DeleteAfterReboot(string file)
        {
            // A null new name together with the delay flag schedules the file for deletion at the
            // next boot.
            if (!MoveFileEx(file, null, MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT))
            {
                // Win32Exception takes the last Win32 error, which SetLastError on the import
                // keeps available here.
                Win32Exception w32ex = new Win32Exception();
                throw new Exception(string.Format(
                    "Failed to schedule file '{0}' to be deleted after the next reboot: {1}", file, w32ex.Message));
            }
        }

        /// <summary>
        /// This will attempt to rename the file to a temporary name.
        /// </summary>
        /// <param name="maxAttemptsBeforeFailing">The maximum number of retries to attempt.</param>
        /// <param name="oldName">The full path to the file to be renamed.</param>
        /// <returns>The new path name, if successful.</returns>
        /// <exception cref="ArgumentException">Thrown when file is null or empty.</exception>
        /// <exception cref="Exception">Thrown when file could not be renamed to a temporary name.</exception>
        public static string RenameToTemp(string oldName, int maxAttemptsBeforeFailing)
        {
            if (string.IsNullOrEmpty(oldName))
                throw new ArgumentException("Cannot be null or empty.", "oldName");

            string newName = null;
            string tempDirectory = Path.GetDirectoryName(oldName);
            var isRenamed = false;

            //
            // A thread may have a lock on it due to closing; so allow some attempts for this.
            //
            for (int i = 0; i < maxAttemptsBeforeFailing; i++)
            {
                // Each attempt uses a fresh random name, so a name collision is retried as well as
                // a lock. The original extension is kept. For a name with no directory part, the
                // new name is relative to the current directory.
                newName = Path.GetRandomFileName();
                newName = Path.ChangeExtension(newName, Path.GetExtension(oldName));
                if (!string.IsNullOrEmpty(tempDirectory))
                    newName = Path.Combine(tempDirectory, newName);

                try
                {
                    System.IO.File.Move(oldName, newName);
                    isRenamed = true;
                }
                catch (Exception)
                {
                    // Try again.
                    Thread.Sleep(0);
                    continue;
                }

                // SUCCESS; done.
                break;
            }

            // If maxAttemptsBeforeFailing is zero or negative, no attempt is made and this always
            // throws.
            if (!isRenamed)
            {
                throw new Exception("Exceeed maximum retries trying to rename file to a temporary name.");
            }

            return newName;
        }

        /// <summary>
        /// Determnes if the file is in use.
        /// </summary>
        /// <param name="file">The file to check</param>
        /// <returns>True if the file is in use; otherwise, false.</returns>
        public static bool IsInUse(string file)
        {
            var returnValue = false;
            FileStream fs = null;

            //
            // Don't do anything "fancy" this is an optimization
            //
            try
            {
                // Only IOException counts as in use. A missing file is a FileNotFoundException,
                // which derives from IOException, so it reports true. An access-denied error
                // propagates instead.
                fs = System.IO.File.Open(file, FileMode.Open, FileAccess.ReadWrite);
            }
            catch (IOException)
            {
                returnValue = true;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }

            return returnValue;
        }

    }
}
