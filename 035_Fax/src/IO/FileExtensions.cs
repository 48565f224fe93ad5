/*
 * Moves a file onto another path through the Win32 MoveFileEx call, replacing any existing
 * destination and allowing a copy when a plain rename is not possible. On failure, the last Win32
 * error is turned into an IOException that carries a localized message and the Win32Exception's
 * HResult.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Fax.Localization;

namespace Fax.IO
{
    public static class FileExtensions
    {
        /// <summary>
        /// Moves one file onto another, replacing the destination if it exists.
        /// </summary>
        /// <param name="existingFilePath">The file to move.</param>
        /// <param name="newFilePath">The destination, which will be replaced.</param>
        public static void ReplaceFile(string existingFilePath, string newFilePath)
        {
            bool succeeded = NativeMethods.MoveFileEx(existingFilePath, newFilePath,
                MoveFileFlags.ReplaceExisting | MoveFileFlags.CopyAllowed);

            if (!succeeded)
            {
                // The parameterless Win32Exception reads the last error, which SetLastError = true
                // preserves, so it must be created before any other call could change it.
                var e = new Win32Exception();
                throw new IOException(
                    (string)new LocalizedString(typeof(FileExtensions), "Failed", "Unable to replace file: {0}", e.Message),
                    e.HResult);
            }
        }

        /// <summary>
        /// These values match MoveFileEx's MOVEFILE flags, so they can be combined with | and
        /// passed straight through to the native call.
        /// </summary>
        [Flags]
        public enum MoveFileFlags
        {
            None = 0,
            ReplaceExisting = 1,
            CopyAllowed = 2,
            DelayUntilReboot = 4,
            WriteThrough = 8,
            CreateHardlink = 16,
            FailIfNotTrackable = 32,
        }

        public static class NativeMethods
        {
            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName,
                MoveFileFlags dwFlags);
        }
    }
}
