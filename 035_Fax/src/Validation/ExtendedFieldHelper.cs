/*
 * Field validators that report a problem by returning an Exception with a localized message and
 * return null when the value passes; a failed check is returned, not thrown. Each message comes
 * from a LocalizedString keyed by the FieldHelper type and a resource name, with an English format
 * string and the field description as its argument.
 */
using System;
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
                IPAddress disallowedAddress;
                IPAddress.TryParse(disallowedIpAddress, out disallowedAddress);
                IPAddress trueSubnetMask;
                IPAddress.TryParse(disallowedIpSubnetMask, out trueSubnetMask);
                var stateIPBytes = disallowedAddress.GetAddressBytes();
                var trueSubnetMaskBytes = trueSubnetMask.GetAddressBytes();
                stateIPBytes[0] = (byte)(stateIPBytes[0] & trueSubnetMaskBytes[0]);
                stateIPBytes[1] = (byte)(stateIPBytes[1] & trueSubnetMaskBytes[1]);
                stateIPBytes[2] = (byte)(stateIPBytes[2] & trueSubnetMaskBytes[2]);
                stateIPBytes[3] = (byte)(stateIPBytes[3] & trueSubnetMaskBytes[3]);

                IPAddress address;
                IPAddress.TryParse(ipAddress, out address);
                var testBytes = address.GetAddressBytes();

                testBytes[0] = (byte)(testBytes[0] & trueSubnetMaskBytes[0]);
                testBytes[1] = (byte)(testBytes[1] & trueSubnetMaskBytes[1]);
                testBytes[2] = (byte)(testBytes[2] & trueSubnetMaskBytes[2]);
                testBytes[3] = (byte)(testBytes[3] & trueSubnetMaskBytes[3]);
                if (testBytes[0] == stateIPBytes[0] && testBytes[1] == stateIPBytes[1]
                    && testBytes[2] == stateIPBytes[2] &&
                    testBytes[3] == stateIPBytes[3])
                {
                    return new Exception((string)new LocalizedString(typeof(FieldHelper), "AddressOverlap", "The {0} entered conflicts with the restricted network range.", new object[] { description }));
                }
            }
            catch (NullReferenceException)
            {
                // Any string that fails to parse, null included, leaves its IPAddress null.
                // GetAddressBytes then throws, and the method returns null, just as it does for a
                // passing value.
                return (null);
            }

            return null;
        }

        /// <summary>
        /// DebuggerStepThrough makes the debugger step over these validators.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        public static Exception ValidatePathNotRooted(string value, string description)
        {
            // IsPathRooted treats a leading separator or a drive as a root, so both "\data" and
            // "C:data" get the error.
            if (Path.IsPathRooted(value))
            {
                return new Exception((string)new LocalizedString(typeof(FieldHelper), "RootedPath", "{0} must be relative.  It cannot have a root.", new object[] { description }));
            }
            return null;
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static Exception ValidatePathRooted(string value, string description)
        {
            if (!Path.IsPathRooted(value))
            {
                return new Exception((string)new LocalizedString(typeof(FieldHelper), "UnrootedPath", "{0} must have a root.  It cannot be relative.", new object[] { description }));
            }
            return null;
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static Exception ValidatePathHasNoDriveLetter(string value, string description)
        {
            // Any occurrence of the volume separator counts, not only a drive prefix; a null value
            // throws from IndexOf instead of returning an error.
            if (value.IndexOf(Path.VolumeSeparatorChar) != -1)
            {
                return new Exception((string)new LocalizedString(typeof(FieldHelper), "PathWithDriveLetter", "{0} must not contain a drive letter specification and cannot contain the character {1}", new object[] { description, Path.VolumeSeparatorChar }));
            }
            return null;
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static Exception ValidateFilePathExists(string value, string description)
        {
            // File.Exists is false for null, empty or invalid paths and for folders, so each of
            // these returns the error.
            if (!File.Exists(value))
            {
                return new Exception((string)new LocalizedString(typeof(FieldHelper), "FilePathDoesNotExist", "{0} must refer to an existing file.", new object[] { description }));
            }
            return null;
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public static Exception ValidateFolderPathExists(string value, string description)
        {
            // Directory.Exists is false for null, empty or invalid paths and for files, so each of
            // these returns the error.
            if (!Directory.Exists(value))
            {
                return new Exception((string)new LocalizedString(typeof(FieldHelper), "FolderPathDoesNotExist", "{0} must refer to an existing folder.", new object[] { description }));
            }
            return null;
        }
    }
}
