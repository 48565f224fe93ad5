using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.Permissions;
using static WelleTec.Tools.Diagnostics.EzTrace;
using System.Security.AccessControl;
using System.Security;

namespace WelleTec.Tools.Registry
{
    /// <summary>
    /// Summary description for RegistryUtil
    /// </summary>
    public class RegistryUtil
    {
        /// <summary>
        /// Private constructor in order to never instantiate this class. Use Statics.
        /// </summary>
        private RegistryUtil()
        { }

        private static bool _try32BitRead;

        #region Registry general (ns) functions

        /// <summary>
        /// Indicates whether a key for a specified string exists.
        /// </summary>
        /// <param name="path">The key being checked for existance.</param>
        public static bool Exists(string path)
        {
            // A null name means the key itself is checked, not any value under it.
            return (Exists(path, null));
        }

        /// <summary>
        /// Indicates whether a value by a specified name exists under a specified path.
        /// </summary>
        /// <param name="path">The key where the named value should exist.</param>
        /// <param name="name">The name of the value to be checked for existance.</param>
        public static bool Exists(string path, string name)
        {
            RegistryKey key;
            string relativePath;

            // Path must be absolute, such as "\HKLM\Software\X" or "\\machine\HKLM\Software\X";
            // GetBaseKey throws ApplicationException otherwise.
            key = RegistryUtil.GetBaseKey(path, out relativePath);
            return (RegistryUtil.Exists(key, relativePath, name));
        }

        public static bool Exists(RegistryKey key, string path, string name)
        {
            bool bFoundInNative;
            bFoundInNative = ExistsInternal(key, path, name);

            // When the native lookup misses and 32-bit fallback is on, the same path is retried
            // under the WOW6432Node branch.
            if (!bFoundInNative && Try32BitRead)
            {
                // The path is upper-cased before the replace, so only the upper-case "SOFTWARE" is
                // matched. Every occurrence is rewritten, for example "Software\A" becomes
                // "SOFTWARE\WOW6432Node\A".
                string alterPath = path.ToUpper().Replace("SOFTWARE", "SOFTWARE\\WOW6432Node");
                return ExistsInternal(key, alterPath, name);
            }
            else
            {
                return bFoundInNative;
            }
        }

        /// <summary>
        /// Returns true for an existing key when name is null or empty. Otherwise the key must hold
        /// a non-null value of that name.
        /// </summary>
        private static bool ExistsInternal(RegistryKey key, string path, string name)
        {
            bool bRet = false;
            using (RegistryKey rKey = key.OpenSubKey(path))
            {
                if (rKey != null)
                {
                    if ((name != null) && (name.Length > 0))
                    {
                        if (rKey.GetValue(name) != null)
                            bRet = true;
                    }
                    else
                        bRet = true;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Creates a new key in the registry. 
        /// </summary>
        /// <param name="path">The key to be created.</param>
        public static void Create(string path)
        {
            // Create does nothing if the key already exists, including when it is found only
            // through the 32-bit fallback.
            if (!RegistryUtil.Exists(path))
            {
                string relativePath;
                RegistryKey key;

                key = RegistryUtil.GetBaseKey(path, out relativePath);
                key.CreateSubKey(relativePath);
            }
        }
        /// <summary>
        /// Removes a key from the registry.
        /// </summary>
        /// <param name="path">The key to be deleted, along with all of its values and subkeys.</param>
        public static void Delete(string path)
        {
            RegistryUtil.Delete(path, null);
        }
        /// <summary>
        /// Removes a value from the registry.
        /// </summary>
        /// <param name="path">The path to the key containing the value being removed.</param>
        /// <param name="name">The name of the value being removed.</param>
        public static void Delete(string path, string name)
        {
            // With a null or empty name the whole key tree is removed; otherwise only the named
            // value is.
            RegistryKey key = null;
            string relativePath;
            key = RegistryUtil.GetBaseKey(path, out relativePath);

            // The existence check may use the 32-bit fallback, but the delete below always uses
            // the unmodified path.
            if (RegistryUtil.Exists(key, relativePath, name))
            {
                if ((name != null) && (name != String.Empty))
                {
                    using (RegistryKey rKey = key.OpenSubKey(relativePath, true))
                    {
                        if (rKey != null)
                            rKey.DeleteValue(name, false);
                    }
                }
                else
                {
                    if (ExistsInternal(key, relativePath, null))
                        key.DeleteSubKeyTree(relativePath);
                }
            }
        }
        /// <summary>
        /// Get the path to all direct subkeys at one level below the given path.
        /// </summary>
        /// <remarks>
        /// Example: asking for the subkeys of <c>\LOCALMACHINE\Software</c> might
        /// return four subkeys, such as <c>Microsoft</c> and <c>Symantec</c>.
        /// <para>Note that all values in the path must be existing subkeys.</para>
        /// </remarks>
        /// <param name="path">The path to the "parent" key.</param>
        /// <param name="bReturnFullPaths">Whether or not to return just the subkey name (terminating with the "key" name)
        /// or the full path (with the original path including subkeys).
        /// </param>        
        /// <returns>An array of subkeys.</returns>
        public static string[] GetSubPaths(string path, bool bReturnFullPaths)
        {
            string[] subKeys = new string[0];

            string relativePath;

            RegistryKey baseKey = RegistryUtil.GetBaseKey(path, out relativePath);
            // The opened key is not wrapped in a using block here, unlike in the other readers. A
            // missing key yields an empty array, never null.
            RegistryKey derivedKey = baseKey.OpenSubKey(relativePath);

            if (derivedKey != null)
            {
                subKeys = derivedKey.GetSubKeyNames();
                if (bReturnFullPaths)
                {
                    for (int i = 0; i < subKeys.Length; i++)
                    {
                        // Full paths keep the caller's original prefix, for example
                        // "\HKLM\Software" plus "A" gives "\HKLM\Software\A".
                        subKeys[i] = path + "\\" + subKeys[i];
                    }
                }
            }
            return subKeys;
        }

        public static string[] GetValueNames(string path)
        {
            string[] subKeys = new string[0];
            string relativePath;

            RegistryKey baseKey = RegistryUtil.GetBaseKey(path, out relativePath);
            RegistryKey key = baseKey.OpenSubKey(relativePath);

            // A missing key returns an empty array rather than null.
            if (key != null)
            {
                subKeys = key.GetValueNames();
            }
            return subKeys;
        }

        /// <summary>
        /// Copies a single key (and values) to a destination path, with our without subkey recursion.
        /// </summary>
        /// <param name="pathFrom">The key (with values) being copied.</param>
        /// <param name="pathTo">The path to which the key is being copied.</param>
        /// <param name="bRecurse">Whether or not to copy children of the souce path (recursively).</param>
        public static void Copy(string pathFrom, string pathTo, bool bRecurse)
        {
            string relativePath;

            RegistryKey baseKey = RegistryUtil.GetBaseKey(pathFrom, out relativePath);

            // The destination is created only after the source is confirmed to exist, so a failed
            // copy leaves no empty target key.
            using (RegistryKey key = baseKey.OpenSubKey(relativePath))
            {
                if (key != null)
                {
                    string relativePathTo;
                    RegistryKey baseKeyTo = RegistryUtil.GetBaseKey(pathTo, out relativePathTo);
                    using (RegistryKey keyTo = baseKeyTo.CreateSubKey(relativePathTo))
                    {
                        // The value names are read a second time through the path, which may apply
                        // the 32-bit fallback.
                        string[] allValues = RegistryUtil.GetValueNames(pathFrom);
                        foreach (string name in allValues)
                        {
                            CopyValueCore(key, keyTo, name);
                        }
                        // Now copy the default value
                        CopyValueCore(key, keyTo, null);
                    }
                }
                else
                {
                    throw new ApplicationException(String.Format("Could not copy from registry path {0} because it does not exist.", pathFrom));
                }
            }

            // If we've been asked to recurse, then just call this routine again for the children of this key
            if (bRecurse)
            {
                string[] allSubChildren = RegistryUtil.GetSubPaths(pathFrom, false);
                foreach (string name in allSubChildren)
                {
                    RegistryUtil.Copy(pathFrom + "\\" + name, pathTo + "\\" + name, true);
                }
            }
        }

        protected static void CopyValueCore(RegistryKey from, RegistryKey to, string name)
        {
            // A null result means the value is absent, and then nothing is written to the target.
            object val = from.GetValue(name, null);
            if (val != null)
            {
                to.SetValue(name, val);
            }
        }

        public static object GetValue(string path, string name, object objDefault)
        {
            return ReallyGetValue(path, name, objDefault);
        }

        public static T GetValue<T>(string path, string name, T defaultValue)
        {
            // The cast throws if the stored value cannot be converted to T and the default is
            // null. With a null default no conversion type is known.
            return (T)ReallyGetValue(path, name, defaultValue);
        }

        private static object ReallyGetValue(string path, string name, object objDefault)
        {
            // The runtime type of the default picks the conversion, so a null default returns the
            // raw registry object.
            return GetValue(path, name, objDefault, objDefault != null ? objDefault.GetType() : null);
        }
        /// <summary>
        /// Gets the value of the specified value field from within the specified path.
        /// </summary>
        /// <param name="path">The path to the key.</param>
        /// <param name="name">The name of the value to be returned.</param>
        /// <param name="objDefault">The default value in case no value exists or is null.</param>
        /// <param name="type">Type of the value to be returned (i.e. typeof(string), typeof(int), etc.)</param>
        /// <returns>An object of type <paramref name="type" with the specific value.</returns>
        public static object GetValue(string path, string name, object objDefault, Type type)
        {
            object objValue = objDefault;

            RegistryKey key;
            string relativePath;

            key = RegistryUtil.GetBaseKey(path, out relativePath);
            using (RegistryKey rKey = key.OpenSubKey(relativePath))
            {
                if (rKey != null)
                {
                    objValue = rKey.GetValue(name, objDefault);
                }
            }

            // If we didn't find value, then do a 32-bit wow read: if we're supposed to.
            if((objValue == null || objValue == objDefault) && Try32BitRead)
            {
                // Only the relative part is rewritten, so the base key and remote machine stay the
                // same.
                string alterPath = relativePath.ToUpper().Replace("SOFTWARE", "SOFTWARE\\WOW6432Node");
                using (RegistryKey rKey = key.OpenSubKey(alterPath))
                {
                    if (rKey != null)
                    {
                        objValue = rKey.GetValue(name, objDefault);
                    }
                }
            }

            // Does the user want to perform a type conversion?
            if (type != null && objValue != null)
            {
                try
                {
                    if (type.IsEnum)
                    {
                        // Enums are parsed from the stored text, so a DWORD of 2 yields the enum
                        // member whose value is 2.
                        objValue = Enum.Parse(type, objValue.ToString());
                    }
                    else if (type == typeof(TimeSpan))
                    {
                        // A non-string value makes "as string" yield null, and TimeSpan.Parse then
                        // throws ArgumentNullException, which the ArgumentException handler
                        // catches.
                        objValue = TimeSpan.Parse(objValue as string);
                    }
                    else if (type == typeof(Guid))
                    {
                        // A non-string value is returned unchanged for Guid, for example a binary
                        // value.
                        if (objValue is string)
                            objValue = new Guid(objValue as string);
                    }
                    else
                    {
                        bool bConverted = false;

                        // Ask the System.ComponentModel for Type Converter, do this first, since we are never sure it will actually work in the "Convert.ChangeType method
                        System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(type);
                        // A TypeConverter is tried first and Convert.ChangeType is only the
                        // fallback.
                        if (converter != null && converter.CanConvertFrom(objValue.GetType()))
                        {
                            objValue = converter.ConvertFrom(objValue);
                            bConverted = true;
                        }
                        if (!bConverted)
                        {
                            objValue = Convert.ChangeType(objValue, type);
                        }
                    }
                }
                catch (ArgumentException)
                {
                    GeneralTrace.Warning(String.Format("Warning: '{0}' is not valid for enum '{1}', returning default value '{2}' instead of crashing.", objValue, type, objDefault));
                    objValue = objDefault;
                }
                catch (InvalidCastException)
                {
                    GeneralTrace.Warning(String.Format("Warning: '{0}' can't be cast to '{1}', returning default value '{2}' instead of crashing.", objValue, type, objDefault));
                    objValue = objDefault;
                }
                catch (NotSupportedException)
                {
                    GeneralTrace.Warning(String.Format("Warning: '{0}' can't be converted through a TypeConverter to '{1}', returning default value '{2}' instead of crashing.", objValue, type, objDefault));
                    objValue = objDefault;
                }
                catch (FormatException)
                {
                    GeneralTrace.Warning(String.Format("Warning: '{0}' is an incorrect format for '{1}' parsing, returning default value '{2}' instead of crashing.", objValue, type, objDefault));
                    objValue = objDefault;
                }
            }

            return objValue;
        }

        /// <summary>
        /// Set a specified value within a specified path.
        /// </summary>
        /// <param name="path">The path to where the value will be placed.</param>
        /// <param name="name">The name of the value.</param>
        /// <param name="val">The value to be stored.</param>
        public static void SetValue(string path, string name, object val)
        {
            // These types are stored natively. Everything else is turned into its string form
            // through a TypeConverter when one can do so.
            if ((!(val is string)) &&
                (!(val is short)) &&
                (!(val is int)) &&
                (!(val is string[])))
            {
                System.ComponentModel.TypeConverter converter =
                    System.ComponentModel.TypeDescriptor.GetConverter(val.GetType());
                // When no converter can produce a string, the original object goes to SetValue,
                // which may throw for unsupported types.
                if ((converter != null) && (converter.CanConvertTo(typeof(string))))
                    val = converter.ConvertTo(val, typeof(string));

            }

            string relativePath;
            RegistryKey key = RegistryUtil.GetBaseKey(path, out relativePath);
            // CreateSubKey opens or creates the key, so writing never needs a prior Create.
            using (RegistryKey rKey = key.CreateSubKey(relativePath))
            {
                if (rKey != null)
                    rKey.SetValue(name, val);
            }
        }

        /// <summary>
        /// All registry objects are keyed from the top-level base keys (HKLM, HKCU, HKUSER, or other). Given
        /// a path, we want to remove the base root key, and get the relative path keys.
        /// </summary>
        public static RegistryKey GetBaseKey(string path, out string strKeyPath)
        {
            string strMachineName = null;

            // The minimum of four characters is checked before any path[1] indexing below.
            if (path.Length < 4)    // (i.e. "\XX\")
            {
                throw new ApplicationException("Registry path is too short to be valid: " + path);
            }

            if (path[0] != '\\')
            {
                throw new ApplicationException("Registry path must begin with a '\\': " + path);
            }

            int nStart = 1;
            // A leading "\\" marks a remote path; the machine name ends at the next backslash, for
            // example "\\srv\HKLM\X" gives "srv".
            if (path[1] == '\\')
            {
                int nIdxMachineName = path.IndexOf('\\', 2);
                if (nIdxMachineName <= 2)
                {
                    throw new ApplicationException("Registry path must have computer name following '\\\\': " + path);
                }
                strMachineName = path.Substring(2, nIdxMachineName - 2);
                nStart = nIdxMachineName + 1;
            }

            int nIdx2 = path.IndexOf('\\', nStart);
            // The hive name must be non-empty and followed by a backslash.
            if (nIdx2 <= nStart)
            {
                throw new ApplicationException("Registry path must specify base key name such as 'HKLM' followed by a '\\': " + path);
            }

            string strKeyName = path.Substring(nStart, nIdx2 - nStart).ToUpper(System.Globalization.CultureInfo.InvariantCulture);

            // A trailing backslash with nothing after it is rejected, so strKeyPath is never
            // empty.
            if (nIdx2 + 1 == path.Length)
            {
                throw new ApplicationException("Registry path must specify a key following the base key name: " + path);
            }

            strKeyPath = path.Substring(nIdx2 + 1);

            RegistryKey key;
            // This machine named by its own name is opened locally, like "localhost".
            if ((strMachineName == null) || 
                (string.Compare(strMachineName, "localhost", true) == 0) ||
                (string.Compare(strMachineName, Environment.MachineName, true) == 0))
            {
                if (strKeyName.CompareTo("HKLM") == 0) key = Microsoft.Win32.Registry.LocalMachine;
                else if (strKeyName.CompareTo("HKCU") == 0) key = Microsoft.Win32.Registry.CurrentUser;
                else if (strKeyName.CompareTo("HKCR") == 0) key = Microsoft.Win32.Registry.ClassesRoot;
                else if (strKeyName.CompareTo("HKPD") == 0) key = Microsoft.Win32.Registry.PerformanceData;
                else if (strKeyName.CompareTo("HKCC") == 0) key = Microsoft.Win32.Registry.CurrentConfig;
                else if (strKeyName.CompareTo("HKDD") == 0) key = Microsoft.Win32.Registry.DynData;
                else if (strKeyName.CompareTo("HKU") == 0) key = Microsoft.Win32.Registry.Users;
                else
                    throw new ApplicationException("Registry path does not begin with a recognized base-level name (such as 'HKLM'): " + path);
            }
            else
            {
                RegistryHive hive;
                if (strKeyName.CompareTo("HKLM") == 0) hive = RegistryHive.LocalMachine;
                else if (strKeyName.CompareTo("HKCU") == 0) hive = RegistryHive.CurrentUser;
                else if (strKeyName.CompareTo("HKCR") == 0) hive = RegistryHive.ClassesRoot;
                else if (strKeyName.CompareTo("HKPD") == 0) hive = RegistryHive.PerformanceData;
                else if (strKeyName.CompareTo("HKCC") == 0) hive = RegistryHive.CurrentConfig;
                else if (strKeyName.CompareTo("HKDD") == 0) hive = RegistryHive.DynData;
                else if (strKeyName.CompareTo("HKU") == 0) hive = RegistryHive.Users;
                else
                    throw new ApplicationException("Registry path does not begin with a recognized base-level name (such as 'HKLM'): " + path);

                // Remote failures are turned into ApplicationException with a readable message;
                // the inner exception is dropped.
                try
                {
                    key = RegistryKey.OpenRemoteBaseKey(hive, strMachineName);
                }
                catch (ArgumentException)
                {
                    throw new ApplicationException(string.Format("Registry error: Remote machine name '{0}' could not be found.", strMachineName));
                }
                catch (System.Security.SecurityException)
                {
                    throw new ApplicationException(string.Format("Registry error: Account does not have permission to open registry on machine named '{0}'.", strMachineName));
                }
                catch (UnauthorizedAccessException)
                {
                    throw new ApplicationException(string.Format("Registry error: Account does not have permission to open registry on machine named '{0}'.", strMachineName));
                }
            }
            return key;
        }

        /// <summary>
        /// Given a regitry path and subkey name, combine them with an intervening '\'
        /// </summary>
        public static string GetCollectionPath(string path, string collection)
        {
            return (path + "\\" + collection);
        }

        public static string GetCollectionPath(string path, string collection, int index)
        {
            // The item name repeats the collection name with its index, for example
            // ("\HKCU\A","Item",3) gives "\HKCU\A\Item\Item3".
            return (path + "\\" + collection + "\\" + collection + index.ToString());
        }

        public static int GetCollectionCount(string path, string collection, int iDefault)
        {
            // The count is stored in a value named "Num" plus the collection name, for example
            // "NumItem".
            return (RegistryUtil.GetValue<int>
                (
                    RegistryUtil.GetCollectionPath(path, collection),
                    "Num" + collection,
                    iDefault)
                );
        }

        public static void SetCollectionCount(string path, string collection, int iCount, bool bAutoPurge)
        {
            // The purge must run before the new count is written, because it reads the old count
            // to know which items to remove.
            if (bAutoPurge)
                RegistryUtil.PurgeCollection(path, collection, iCount);

            RegistryUtil.SetValue
            (
                RegistryUtil.GetCollectionPath(path, collection),
                "Num" + collection,
                iCount
            );
        }

        public static void PurgeCollection(string path, string collection, int iNewCount)
        {
            int iOldCount = RegistryUtil.GetCollectionCount(path, collection, 0);

            // Items iNewCount through oldCount-1 are deleted; nothing happens if the new count is
            // not smaller.
            for (int i = iNewCount; i < iOldCount; i++)
            {
                RegistryUtil.Delete(RegistryUtil.GetCollectionPath(path, collection, i));
            }
        }

        public static string MakeRemotePath(string computer,
                                            string regKey)
        {
            // With a null or empty computer a local path stays unchanged, and an existing remote
            // path must start with "\\".
            if (computer == null) computer = String.Empty;

            string prefix = @"\\" + computer;

            if (regKey.StartsWith(@"\\"))
            {
                // This is a prefix test only, so a computer "srv" also matches a path for "srv2".
                if (!regKey.StartsWith(prefix))
                {
                    throw new ArgumentException(String.Format("The computer name already in regKey does not match the one specified in computer.\ncomputer=\"{0}\"\nregKey=\"{1}\"", computer, regKey), "computer");
                }
            }
            else
            {
                if (computer != String.Empty) regKey = prefix + regKey;
            }

            return regKey;
        }

        public static string ProductDataRegistrySubKey
        {
            get
            {
                // Company and product names come from the entry assembly's attributes.
                return (String.Format(@"{0}\{1}", Application.CompanyName, Application.ProductName));
            }
        }

        public static string ApplicationDataRegistrySubKey
        {
            get
            {
                return (String.Format(@"{0}\{1}",
                  RegistryUtil.ProductDataRegistrySubKey,
                  System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath)));
            }
        }

        public static string UserApplicationDataRegistry
        {
            get
            {
                return (String.Format(@"\HKCU\Software\{0}", RegistryUtil.ApplicationDataRegistrySubKey));
            }
        }

        public static string MachineApplicationDataRegistry
        {
            get
            {
                return (String.Format(@"\HKLM\Software\{0}", RegistryUtil.ApplicationDataRegistrySubKey));
            }
        }

        

        public static bool Try32BitRead
        {
            get { return _try32BitRead; }
            set { _try32BitRead = value; }
        }
    }
    #endregion
}
