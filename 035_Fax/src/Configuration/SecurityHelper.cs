/*
 * Grants or denies a Windows account file-system rights on one file or one directory. Each method
 * reads the item's current access control list, adds one FileSystemAccessRule built from the
 * account name, rights and allow/deny type, and writes the list back. Logging comes first and
 * happens only when a Log is supplied. Any failure is rethrown as InvalidOperationException, with
 * a localized message naming the item, account, rights and type, and with the original exception
 * as the inner exception.
 */
using System;
using System.Security.AccessControl;
using Fax.Diagnostics;
using Fax.Localization;

namespace Fax.Configuration
{
    public static class SecurityHelper
    {
        /// <summary>
        /// The log call sits inside the try, so an exception thrown while logging is wrapped the
        /// same way as a failure to change the list.
        /// </summary>
        public static void SetFilePermissions(string file, string accountName, FileSystemRights rights, AccessControlType controlType, Log log)
        {
            try
            {
                if (log != null)
                    log.Info(LogLevel.Verbose, new LocalizedString(typeof(SecurityHelper), "SetFilePermissionMessage", "Adding access permission to file '{0}' (account = {1}, rights = {2}, type = {3}).", file, accountName, rights, controlType));

                // Create a new rule 
                FileSystemAccessRule rule = new FileSystemAccessRule(accountName, rights, controlType);

                // Add it to a new access control list
                FileSecurity acl = System.IO.File.GetAccessControl(file);
                // The list is the file's current one, so its existing entries stay and the new
                // rule is added beside them. Nothing changes on disk until SetAccessControl writes
                // the list back.
                acl.AddAccessRule(rule);

                // Set the new access control list
                System.IO.File.SetAccessControl(file, acl);
            }
            catch (Exception ex)
            {
                LocalizedString message = new LocalizedString(typeof(SecurityHelper), "SetFilePermissionFailed", "Failed to add access permission to file '{0}' (account = {1}, rights = {2}, type = {3}).", file, accountName, rights, controlType);
                throw new InvalidOperationException(message, ex);
            }
        }

        /// <summary>
        /// Same read, add and write sequence as SetFilePermissions, but on a directory. The
        /// three-argument rule constructor sets no inheritance or propagation flags, so the rule
        /// applies to the directory itself, not to its children.
        /// </summary>
        public static void SetDirectoryPermissions(string directory, string accountName, FileSystemRights rights, AccessControlType controlType, Log log)
        {
            try
            {
                if (log != null)
                    log.Info(LogLevel.Verbose, new LocalizedString(typeof(SecurityHelper), "SetDirectoryPermissionMessage", "Adding access permission to directory '{0}' (account = {1}, rights = {2}, type = {3}).", directory, accountName, rights, controlType));

                // Create a new rule 
                FileSystemAccessRule rule = new FileSystemAccessRule(accountName, rights, controlType);

                // Add it to a new access control list
                DirectorySecurity acl = System.IO.Directory.GetAccessControl(directory);
                acl.AddAccessRule(rule);

                // Set the new access control list
                System.IO.Directory.SetAccessControl(directory, acl);
            }
            catch (Exception ex)
            {
                LocalizedString message = new LocalizedString(typeof(SecurityHelper), "SetDirectoryPermissionFailed", "Failed to add access permission to directory '{0}' (account = {1}, rights = {2}, type = {3}).", directory, accountName, rights, controlType);
                // Wraps every failure, including the log call and an account name that cannot be
                // resolved, keeping the original exception as the inner exception.
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
