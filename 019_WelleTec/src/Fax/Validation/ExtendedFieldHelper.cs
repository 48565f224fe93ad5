/*
 * Static field validators that return null when a value passes and otherwise an Exception with a
 * localized message naming the field through description. They check whether an IPv4 address falls
 * inside a forbidden network, and whether a path is rooted, free of the volume separator, or
 * points to an existing file or folder. Messages are looked up under FieldHelper's type by key,
 * with an English fallback.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Fax.Localization;


namespace Fax.Validation
{
    public static class ExtendedFieldHelper
    {
        public static Exception ValidateIpAddressRange(string ipAddress, string disallowedIpAddress, string disallowedIpSubnetMask, string description)
        {
            try
            {
                IPAddress restrictedIp;
                IPAddress.TryParse(disallowedIpAddress, out restrictedIp);

                IPAddress restrictedMask;
                IPAddress.TryParse(disallowedIpSubnetMask, out restrictedMask);

                // A failed TryParse leaves its out variable null, so GetAddressBytes throws
                // NullReferenceException, which the catch below turns into a passing null result.
                byte[] restrictedBytes = restrictedIp.GetAddressBytes();
                byte[] restrictedMaskBytes = restrictedMask.GetAddressBytes();
                restrictedBytes[0] &= restrictedMaskBytes[0];
                restrictedBytes[1] &= restrictedMaskBytes[1];
                restrictedBytes[2] &= restrictedMaskBytes[2];
                restrictedBytes[3] &= restrictedMaskBytes[3];

                IPAddress ipAddressObj;
                IPAddress.TryParse(ipAddress, out ipAddressObj);

                byte[] ipBytes = ipAddressObj.GetAddressBytes();
                ipBytes[0] &= restrictedMaskBytes[0];
                ipBytes[1] &= restrictedMaskBytes[1];
                ipBytes[2] &= restrictedMaskBytes[2];
                ipBytes[3] &= restrictedMaskBytes[3];

                if (ipBytes[0] == restrictedBytes[0] &&
                    ipBytes[1] == restrictedBytes[1] &&
                    ipBytes[2] == restrictedBytes[2] &&
                    ipBytes[3] == restrictedBytes[3])
                {
                    return new Exception((string)new LocalizedString(typeof(FieldHelper), "AddressOverlap", "The {0} entered conflicts with the restricted network range.", description));
                }
            }
            catch (NullReferenceException)
            {
                // Any unparsable address or mask ends here and is treated as valid.
                return null;
            }

            return null;

        }

        /// <summary>
        /// DebuggerStepThrough makes the debugger step over these small checks.
        /// </summary>
        [DebuggerStepThrough]
        public static Exception ValidatePathNotRooted(string value, string description)
        {
            // On Windows a path such as '\data' counts as rooted even without a drive letter, so
            // it fails here.
            return Path.IsPathRooted(value)
            ? new Exception((string)new LocalizedString(typeof(FieldHelper), "RootedPath", "{0} must be relative.  It cannot have a root.", description))
            : null;
        }

        [DebuggerStepThrough]
        public static Exception ValidatePathRooted(string value, string description)
        {
            return !Path.IsPathRooted(value)
            ? new Exception((string)new LocalizedString(typeof(FieldHelper), "UnrootedPath", "{0} must have a root.  It cannot be relative.", description))
            : null;
        }

        [DebuggerStepThrough]
        public static Exception ValidatePathHasNoDriveLetter(string value, string description)
        {
            // Any occurrence of the separator fails, not only a leading drive; on Windows the
            // separator is ':', so 'logs:old' is rejected as well as 'C:\logs'.
            int index = value.IndexOf(Path.VolumeSeparatorChar);
            return index != -1
            ? new Exception((string)new LocalizedString(typeof(FieldHelper), "PathWithDriveLetter", "{0} must not contain a drive letter specification and cannot contain the character {1}",
                description, Path.VolumeSeparatorChar))
            : null;
        }

        [DebuggerStepThrough]
        public static Exception ValidateFilePathExists(string value, string description)
        {
            // File.Exists is false for a folder path and for a null or empty value, so each of
            // these fails.
            return !File.Exists(value)
            ? new Exception((string)new LocalizedString(typeof(FieldHelper), "FilePathDoesNotExist", "{0} must refer to an existing file.", description))
            : null;
        }

        [DebuggerStepThrough]
        public static Exception ValidateFolderPathExists(string value, string description)
        {
            // Directory.Exists is likewise false for a file path and for a null or empty value.
            return !Directory.Exists(value)
            ? new Exception((string)new LocalizedString(typeof(FieldHelper), "FolderPathDoesNotExist", "{0} must refer to an existing folder.", description))
            : null;
        }
    }
}
