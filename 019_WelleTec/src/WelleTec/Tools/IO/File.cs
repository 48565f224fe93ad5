using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace WelleTec.Tools.IO {
    /// <summary>
    /// Provides static methods for file operations.
    /// </summary>
    /// <remarks>
    /// This class is designed so that you should never need to create an instance of it.
    /// </remarks>
    public class File {
        ///<summary>
        ///Moves an existing file or a directory, including its children, to a new location, and optionally
        ///overwrite the existing file.
        ///</summary>
        ///<returns>
        ///<strong>true</strong> if the file is moved successfully; otherwise,
        ///if a failure to move occurs, an exception is thrown.
        ///</returns>
        ///<param name="existingFileName">The name of the existing file or directory on the local computer.</param>
        ///<param name="newFileName">The new name of the file or directory on the local computer.</param>
        ///<param name="dwFlags">
        ///  <para>
        ///    <b>MOVEFILE_COPY_ALLOWED
        ///            0x2
        ///      </b>
        ///  </para>
        ///  <para>If the file is to be moved to a different file system volume, the function simulates the
        ///      move by using the CopyFile and DeleteFile functions. This value cannot be used with
        ///      MOVEFILE_DELAY_UNTIL_REBOOT.</para>
        ///  <para>
        ///    <b>MOVEFILE_CREATE_HARDLINK
        ///            0x10
        ///      </b>
        ///  </para>
        ///  <para><b>Windows Vista: </b>Reserved for future use.</para>
        ///  <para>
        ///    <b>MOVEFILE_DELAY_UNTIL_REBOOT
        ///            0x4
        ///      </b>
        ///  </para>
        ///  <para>
        /// Reserved for future use.
        /// 
        /// 
        ///          Do not use this value with MOVEFILE_COPY_ALLOWED, or with a destination on a network.
        ///      </para>
        ///  <para>
        ///    <b>MOVEFILE_FAIL_IF_NOT_TRACKABLE
        ///            0x20
        ///      </b>
        ///  </para>
        ///  <para><b>Windows Vista: </b>Reserved for future use.</para>
        ///  <para>
        ///    <b>MOVEFILE_REPLACE_EXISTING
        ///            0x1
        ///      </b>
        ///  </para>
        ///  <para>If a file of the same name already exists in the destination, the file is replaced.</para>
        ///  <para>
        ///    <b>MOVEFILE_WRITE_THROUGH
        ///            0x8
        ///      </b>
        ///  </para>
        ///  <para>If the operation involves a move to a different file system volume, the function returns
        ///      only after the file is actually on the disk. This increases the time required to complete
        ///      the operation but reduces the risk of losing a file if the system crashes at the wrong
        ///      time.</para>
        ///</param>
        // http://go.microsoft.com/fwlink/?LinkID=133442
        [DllImport("kernel32.dll", SetLastError = true,
            CharSet = CharSet.Auto)]
        static extern bool MoveFileEx(string existingFileName,
                   string newFileName, MoveFileFlags dwFlags);


        // Clears the read-only flag and returns true if the file was originally read-only.
        public static bool ClearReadOnlyFlag(string file) {
            var attributes = System.IO.File.GetAttributes(file);
            var wasReadOnly = (attributes & FileAttributes.ReadOnly) != 0;
            if (wasReadOnly)
                System.IO.File.SetAttributes(file, attributes & ~FileAttributes.ReadOnly);
            return wasReadOnly;
        }


        /// <summary>
        /// Copies the file with options to also overwrite read-only.
        /// </summary>
        /// <param name="sourceFile">The file to copy from.</param>
        /// <param name="destinationFile">The file to copy to.</param>
        /// <param name="overwriteReadOnly">if set to <c>true</c> the destination file will be overwritten if it's read-only.</param>
        /// <param name="readonlyMode">Specifies the read-only mode on the destination file.</param>
        public static void Copy(string sourceFile, string destinationFile, bool overwriteReadOnly, CopyFileReadOnlyMode readonlyMode) {
            // Unlike System.IO.File.Copy, an existing destination is always overwritten;
            // overwriteReadOnly only decides whether a read-only target is first made writable,
            // otherwise the copy throws on it.
            bool wasReadOnly = false;
            bool preExists = System.IO.File.Exists(destinationFile);

            // Clear read-only flag first, if necessary.
            if (preExists & overwriteReadOnly) {
                wasReadOnly = ClearReadOnlyFlag(destinationFile);
            }

            // Copy the file.
            System.IO.File.Copy(sourceFile, destinationFile, true);

            // Adjust mode if we're existing.
            if (!preExists) {
                // For new files, anything that depends on the existing state becomes
                // don't care, and similarly if wasn't read-only in the first place.
                if (readonlyMode == CopyFileReadOnlyMode.KeepDestinationOrClear)
                    readonlyMode = CopyFileReadOnlyMode.AlwaysClear;
                else if (readonlyMode == CopyFileReadOnlyMode.KeepDestinationOrSet)
                    readonlyMode = CopyFileReadOnlyMode.AlwaysSet;
                else if (readonlyMode == CopyFileReadOnlyMode.KeepDestinationOrSource)
                    readonlyMode = CopyFileReadOnlyMode.CopySource;
            } else {
                // For existing files, another mode that doesn't apply is restoring
                // the read-only status.
                if (readonlyMode == CopyFileReadOnlyMode.KeepDestinationOrClear
                    || readonlyMode == CopyFileReadOnlyMode.KeepDestinationOrSet
                    || readonlyMode == CopyFileReadOnlyMode.KeepDestinationOrSource) {
                    // wasReadOnly stays false when overwriteReadOnly was false, so a destination
                    // that was writable before the copy is cleared afterwards.
                    if (wasReadOnly)
                        readonlyMode = CopyFileReadOnlyMode.AlwaysSet;
                    else
                        readonlyMode = CopyFileReadOnlyMode.AlwaysClear;
                }
            }

            // At this point, we've eliminated the preservation modes.
            if (readonlyMode != CopyFileReadOnlyMode.Ignore) {
                var currentAttributes = System.IO.File.GetAttributes(destinationFile);
                FileAttributes newAttributes;
                if (readonlyMode == CopyFileReadOnlyMode.AlwaysSet)
                    newAttributes = currentAttributes | FileAttributes.ReadOnly;
                else if (readonlyMode == CopyFileReadOnlyMode.AlwaysClear)
                    newAttributes = currentAttributes & ~FileAttributes.ReadOnly;
                else
                    throw new InvalidOperationException("Unexpected mode: " + readonlyMode);

                // The attributes are rewritten only when they change, which avoids a needless
                // write.
                if (currentAttributes != newAttributes)
                    System.IO.File.SetAttributes(destinationFile, newAttributes);
            }
        }

        /// <summary>
        /// Overload of Delete for parity with copy.  Use the read-only warning to ensure
        /// the caller understands they're doing something shady.
        /// </summary>
        public static void Delete(string file, bool deleteReadOnly) {
            if (System.IO.File.Exists(file)) {
                if (deleteReadOnly)
                    ClearReadOnlyFlag(file);
                System.IO.File.Delete(file);
            }
        }

        /// <summary>
        /// Deletes the file after the next reboot.
        /// </summary>
        /// <param name="file">The file to delete.</param>
        /// <remarks>
        /// More information about MoveFileEx can be found at:
        /// http://msdn.microsoft.com/en-us/library/aa365240(VS.85).aspx.
        /// </remarks>
        public static void DeleteAfterReboot(string file) {
            // A null target with the delay flag asks Windows to delete the file at the next
            // reboot; this usually needs administrator rights.
            if (!MoveFileEx(file, null, MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT)) {
                var errorInfo = new Win32Exception();
                throw new Exception(String.Format("Failed to schedule file '{0}' to be deleted after the next reboot: {1}", file, errorInfo.Message));
            }
        }

        /// <summary>
        /// Renames the file to a unique name within the same directory using the Path.GetRandomFileName() algorithm.
        /// </summary>
        /// <param name="oldName">The name of the file to rename.</param>
        /// <param name="maxAttemptsBeforeFailing">See description.</param>
        /// <returns>The new temporary file name.</returns>
        public static string RenameToTemp(string oldName, int maxAttemptsBeforeFailing) {
            if (string.IsNullOrEmpty(oldName)) {
                throw new ArgumentException("Cannot be null or empty.", "oldName");
            }

            string newName = null;
            var directory = Path.GetDirectoryName(oldName);
            var success = false;

            for (var i = 0; i < maxAttemptsBeforeFailing; i++) {
                // Generate random file name.
                newName = Path.GetRandomFileName();

                // Mimic original pattern.
                newName = Path.ChangeExtension(newName, Path.GetExtension(oldName));

                // Qualify by segment, if any.
                if (!string.IsNullOrEmpty(directory)) {
                    newName = Path.Combine(directory, newName);
                }

                // Attempt to move the file.
                try {
                    System.IO.File.Move(oldName, newName);
                    success = true;
                }
                catch (Exception) {
                    // Windoes7 - incase the next file name clashes with an existing file quickly yield to another thread
                    // Should only take 1-2 iterations to find a unique file name
                    Thread.Sleep(0);
                    continue;
                }

                // Success!
                break;
            }

            if (!success) {
                throw new Exception("Exceeed maximum retries trying to rename file to a temporary name.");
            }

            // Return the new name to the caller in case they need it.
            return newName;
        }

        /// <summary>
        /// Checks to see if the caller can open the specific file.
        /// </summary>
        /// <param name="file">The path to the file to check.</param>
        /// <returns>If the file is in use outside the scope of the process then true is returned.</returns>
        public static bool IsInUse(string file) {
            var isLocked = false;
            FileStream fs = null;
            do {
                try {
                    fs = System.IO.File.Open(file, FileMode.Open, FileAccess.ReadWrite);
                    break;
                } catch (IOException)
                {
                    isLocked = true;
                    break;
                }
                finally {
                    if (fs != null) fs.Close();
                }
            } while (true);

            return isLocked;
        }

        // MoveFileEx does neat stuff.
        [Flags]
        private enum MoveFileFlags : uint {
            MOVEFILE_REPLACE_EXISTING = 1,
            MOVEFILE_COPY_ALLOWED = 2,
            MOVEFILE_DELAY_UNTIL_REBOOT = 4,
            MOVEFILE_WRITE_THROUGH = 8,
            MOVEFILE_CREATE_HARDLINK = 16,
            MOVEFILE_FAIL_IF_NOT_TRACKABLE = 32,
        }
    }
}
