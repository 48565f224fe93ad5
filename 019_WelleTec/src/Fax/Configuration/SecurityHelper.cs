/*
 * Adds one access rule for a named account to a file's or directory's access control list by
 * reading the current list, appending the rule and writing the whole list back. Logging is
 * optional, and any failure is rethrown as InvalidOperationException with the original exception
 * kept as its inner exception.
 */
using System;
using System.Security.AccessControl;
using System.IO;
using System.Security;
using Fax.Localization;
using Fax.Diagnostics;

namespace Fax.Configuration
{
    public static class SecurityHelper
    {
        /// <summary>
        /// A null log skips the message only; the permission change still runs. An account name
        /// that cannot be resolved surfaces as an exception inside the try and is rethrown.
        /// </summary>
        public static void SetFilePermissions(string file, string accountName, FileSystemRights rights,
            AccessControlType controlType, Log log)
        {
            try
            {
                if (log != null)
                    log.Info(LogLevel.Diagnostic, new LocalizedString(typeof(SecurityHelper),
                        "SetFilePermissionMessage",
                        "Adding access permission to file '{0}' (account = {1}, rights = {2}, type = {3}).",
                        file, accountName, rights, controlType));

                FileSystemAccessRule rule = new FileSystemAccessRule(accountName, rights, controlType);
                // The existing list is read first, so the new rule is added alongside what the
                // file already has instead of replacing it.
                FileSecurity fSecurity = File.GetAccessControl(file);
                fSecurity.AddAccessRule(rule);

                // Nothing changes on disk until this write, so a failure before this point leaves
                // the file's permissions untouched.
                File.SetAccessControl(file, fSecurity);
            }
            catch(Exception err)
            {
                LocalizedString message = new LocalizedString(typeof(SecurityHelper),
                        "SetFilePermissionFailed",
                        "Failed to add access permission to file '{0}' (account = {1}, rights = {2}, type = {3}).",
                        file, accountName, rights, controlType);
                throw new InvalidOperationException(message, err);
            }
        }

        public static void SetDirectoryPermissions(string directory, string accountName, FileSystemRights rights,
            AccessControlType controlType, Log log)
        {
            try
            {
                if (log != null)
                    log.Info(LogLevel.Diagnostic, new LocalizedString(typeof(SecurityHelper),
                        "SetDirectoryPermissionMessage",
                        "Adding access permission to directory '{0}' (account = {1}, rights = {2}, type = {3}).",
                        directory, accountName, rights, controlType));

                // This constructor sets no inheritance flags, so the rule applies to the directory
                // itself and is not inherited by the files or subdirectories inside it.
                FileSystemAccessRule rule = new FileSystemAccessRule(accountName, rights, controlType);
                DirectorySecurity dSecurity = Directory.GetAccessControl(directory);
                dSecurity.AddAccessRule(rule);

                // As with files, the directory's permissions change only at this write, after the
                // rule has been added to the copy read above.
                Directory.SetAccessControl(directory, dSecurity);
            }
            catch (Exception err)
            {
                LocalizedString message = new LocalizedString(typeof(SecurityHelper),
                    "SetDirectoryPermissionFailed",
                    "Failed to add access permission to directory '{0}' (account = {1}, rights = {2}, type = {3}).",
                    directory, accountName, rights, controlType);
                throw new InvalidOperationException(message, err);
            }
        }
    }
}
