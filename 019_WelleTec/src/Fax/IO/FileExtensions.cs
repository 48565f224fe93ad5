using System;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;
using Fax.Localization;

namespace Fax.IO
{
    public static class FileExtensions
    {
        /// <summary>
        /// Replaces the file located at the path specified by <paramref name="existingFilePath"/> with
        /// the file located at the path specified by <paramref name="newFilePath"/> using the MoveFileEx
        /// windows API using the file flags:  ReplaceExisting | CopyAllowed.  This means that the file
        /// located at the existing path will be replaced by the new file completely.  If the replacement
        /// fails for any reason, then a <see cref="IOException" /> will be thrown.  Please see http://msdn.microsoft.com/en-us/library/aa365240.aspx
        /// for a list of exceptions that may be thrown wrapped by the <see cref="IOException"/>.
        /// </summary>
        /// <param name="existingFilePath">The path of the existing file to replace</param>
        /// <param name="newFilePath">The path of the new file the replace the existing file.  This is not the full path of the newly 
        /// replaced file.  That path remains the same as the old file.</param>
        /// <exception cref="IOException">Thrown when the operation did not succeed.  This exception is wrapping an inner-
        /// exception that details the specific error.  Please see http://msdn.microsoft.com/en-us/library/aa365240.aspx for a list of some of
        /// the possible errors that will occur with proposed solutions.</exception>
        public static void ReplaceFile(this string existingFilePath, string newFilePath)
        {
            // Without kernel32 (Mono on Unix) the framework's own replace or move does the same.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                if (File.Exists(newFilePath))
                    File.Replace(existingFilePath, newFilePath, null);
                else
                    File.Move(existingFilePath, newFilePath);
                return;
            }

            // ReplaceExisting lets the move overwrite an existing target. CopyAllowed lets it fall
            // back to copy and delete when the paths are on different volumes.
            if (!NativeMethods.MoveFileEx(existingFilePath, newFilePath, MoveFileFlags.ReplaceExisting | MoveFileFlags.CopyAllowed))
            {
                // Must be created right after the failed call. The parameterless Win32Exception
                // reads the last Win32 error, which SetLastError preserves, and any intervening
                // native call could overwrite it.
                Win32Exception exc = new Win32Exception();
                // The Win32 HResult is copied onto the IOException, and the Win32 message is
                // inserted into the localized text.
                throw new IOException((string)new LocalizedString(typeof(FileExtensions), "Failed", "Unable to replace file: {0}", exc.Message), exc.HResult);
            }
        }

        /// <remarks>
        /// These are not all the possible move file flags, just the ones I really cared about.
        /// Please see http://msdn.microsoft.com/en-us/library/aa365240.aspx for all possible flags.
        /// </remarks>
        [Flags]
        public enum MoveFileFlags
        {
            /// <summary>
            /// Values equal the native MOVEFILE_* constants, because the enum is passed straight
            /// through to MoveFileEx as dwFlags.
            /// </summary>
            None = 0,
            ReplaceExisting = 1,
            CopyAllowed = 2,
            DelayUntilReboot = 4,
            WriteThrough = 8,
            CreateHardlink = 16,
            FailIfNotTrackable = 32
        }

        /// <summary>
        /// Wrapper to the native MoveFileEx windows proecdure.  This static class exists
        /// to house this method because the method and assocatied declarations require a demand
        /// for full unmanaged permissions.  Using this approach, we can force the unmanaged
        /// code to only run in the full trust portion of our process.
        /// </summary>
        public static class NativeMethods
        {
            /// <summary>
            /// CharSet.Unicode binds to MoveFileExW, so paths pass as UTF-16 without conversion.
            /// SetLastError makes the failure code readable by the caller.
            /// </summary>
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);
        }
    }
}
