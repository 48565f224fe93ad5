/*
 * Wraps advapi32 registry functions through P/Invoke so HKEY_LOCAL_MACHINE can be read, written
 * and cleaned up in the 64-bit registry view. The readers open a key with RegOpenKeyEx and query a
 * value twice: first with a null buffer to get its size in bytes, then into a byte array of that
 * size. They decode the bytes and close the handle. Writing is a call sequence:
 * CreateKeyLocalMachineX64 returns an open handle, the SetValue_*_X64 methods write through it,
 * and SetValue_Close_X64 releases it, so the caller owns the handle in between. Deletion goes
 * through RegDeleteKeyEx, which cannot remove a key that still has subkeys, so children are
 * deleted before parents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using static WelleTec.Tools.Diagnostics.EzTrace;
using System.Security.AccessControl;
using System.Security.Principal;

namespace WelleTec.Tools.Registry
{
    /// <summary>
    /// Class wrapper for acccessing the registry on a 64bit Windows (OS) server.
    /// Use this class to create / delete keys in the current 64bit windows environment
    /// without filesystem redirection.
    /// 
    /// </summary>
    public class RegUtilx64
    {
        /// <summary>
        /// Access masks for the samDesired argument of RegCreateKeyEx, combined with |; for
        /// example, Write | WOW64_64Key gives 0x00020006 | 0x0100 = 0x00020106.
        /// </summary>
        [Flags]
        public enum RegSAM
        {
            QueryValue = 0x0001,
            SetValue = 0x0002,
            CreateSubKey = 0x0004,
            EnumerateSubKeys = 0x0008,
            Notify = 0x0010,
            CreateLink = 0x0020,
            WOW64_32Key = 0x0200,
            WOW64_64Key = 0x0100,
            /// <summary>
            /// Equals WOW64_32Key | WOW64_64Key, covering both view bits.
            /// </summary>
            WOW64_Res = 0x0300,
            /// <summary>
            /// Read and Execute carry the same mask, so combining them adds nothing.
            /// </summary>
            Read = 0x00020019,
            Write = 0x00020006,
            Execute = 0x00020019,
            AllAccess = 0x000f003f
        }

        /// <summary>
        /// Inside this class this nested enum takes precedence over
        /// System.Security.AccessControl.RegistryRights, so KEY_READ below reads ReadKey from here.
        /// </summary>
        private enum RegistryRights
        {
            ReadKey = 131097, 
        }



        private enum RegWow64Options
        {
            KEY_WOW64_64KEY = 0x0100
        }

        /// <summary>
        /// Disposition written by RegCreateKeyEx; CreateKeyLocalMachineX64 receives it but returns
        /// only the handle.
        /// </summary>
        public enum RegResult
        {
            CreatedNewKey = 0x00000001,
            OpenedExistingKey = 0x00000002
        }

        /// <summary>
        /// NonVolatile is zero, so it is the value when no other option flag is set.
        /// </summary>
        [Flags]
        public enum RegOption
        {
            NonVolatile = 0x0000,   // (Default) Key is preserved when system is rebooted.
            Volatile = 0x0001,      // Key is not preserved when system is rebooted.
            CreateLink = 0x0002,    // Created key is a symbolic link.
            BackupRestore = 0x0004, // Open for backup or restore.	
            OpenLink = 0x0008,      // Open symbolic link.
        }

        /// <summary>
        /// A class with sequential layout is marshalled as a pointer to its fields; a fresh
        /// instance has nLength 0, a zero descriptor pointer and bInheritHandle 0.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SECURITY_ATTRIBUTES
        {
            public int nLength;//DWORD
            public IntPtr lpSecurityDescriptor;//LPVOID
            public int bInheritHandle;//BOOL
        }

        /// <summary>
        /// Predefined root handle for HKLM, wrapped directly in a UIntPtr by the readers and
        /// deleters instead of being opened.
        /// </summary>
        private const uint HKEY_LOCAL_MACHINE = 0x80000002;

        private const Int32 KEY_WOW64_64KEY = 0x0100;
        /// <summary>
        /// Casts through UInt32 so the enum value can be passed as the Int32 sam argument.
        /// </summary>
        private const Int32 KEY_READ = (Int32)((UInt32)RegistryRights.ReadKey);

        /// <summary>
        /// This overload takes the root as a raw handle; the one further down takes a RegistryHive,
        /// whose values are the same predefined root handles.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Unicode)]
        private static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, uint options, int sam, out UIntPtr phkResult);

        [DllImport("advapi32", EntryPoint = "RegCloseKey")]
        private static extern int RegCloseKey(UIntPtr hKey);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern long RegGetValue(UIntPtr hkey, string lpSubKey, string lpValue, UInt32 dwFlags, out IntPtr pdwType, out IntPtr pvData, IntPtr pcbData);

        /// <summary>
        /// Size-only query: with a zero data pointer, dataSize comes back holding the number of
        /// bytes the value needs.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegQueryValueEx(UIntPtr keyBase, string valueName, IntPtr reserved, ref RegistryValueKind type, IntPtr zero, ref int dataSize);
        
        /// <summary>
        /// Data query: fills the array and updates dataSize and type for the value just read.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegQueryValueEx(UIntPtr keyBase, string valueName, IntPtr reserved, ref RegistryValueKind type, [Out] byte[] data, ref int dataSize);

        /// <summary>
        /// Deletes the specified key. The key is deleted from the specified platform-specific view of the registry.
        /// If the key has subkeys, the function fails. Remove any subkeys before calling this function.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        [CLSCompliant(false)]
        public static extern int RegDeleteKeyEx(UIntPtr hKey, string lpSubKey, uint samDesired, uint Reserved);

        /// <summary>
        /// Opens the key if it exists or creates it; the handle returned in phkResult must be
        /// closed with RegCloseKey.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegCreateKeyEx(
                                    Microsoft.Win32.RegistryHive hKey,
                                    String lpSubKey,
                                    Int32 Reserved,
                                    String lpClass,
                                    RegOption dwOptions,
                                    RegSAM samDesired,
                                    SECURITY_ATTRIBUTES lpSecurityAttributes,
                                    out UIntPtr phkResult,
                                    out RegResult lpdwDisposition);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegOpenKeyEx(Microsoft.Win32.RegistryHive hKey, string subKey, uint options, int sam, out UIntPtr phkResult);

        /// <summary>
        /// Value name and data are marshalled as single-byte ANSI strings; cbData is passed on
        /// unchanged.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegSetValueEx(
        UIntPtr hKey,
        [MarshalAs(UnmanagedType.LPStr)] String lpValueName,
        Int32 Reserved,
        RegistryValueKind dwType,
        [MarshalAs(UnmanagedType.LPStr)] String lpData,
        Int32 cbData);

        /// <summary>
        /// Raw-buffer overload used for the DWORD writer, where lpData points at unmanaged memory.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegSetValueEx(
        UIntPtr hKey,
        [MarshalAs(UnmanagedType.LPStr)] String lpValueName,
        Int32 Reserved,
        RegistryValueKind dwType,
        IntPtr lpData,
        Int32 cbData);

        /// <summary>
        /// Returns null when the key cannot be opened, the value is not a multi-string, the read
        /// fails or an exception is thrown; otherwise it returns the non-empty names.
        /// </summary>
        public static string[] GetLocalSQLInstances()
        {
            UIntPtr key = new UIntPtr(HKEY_LOCAL_MACHINE);
            int length = 0;
            RegistryValueKind kind = RegistryValueKind.Unknown;
            string[] listRet = null;
            try
            {
                UIntPtr handle;
                // Any nonzero result skips both queries, because every later step requires
                // regreturn to be 0.
                int regreturn = RegOpenKeyEx(key, @"Software\Microsoft\Microsoft SQL Server", 0, 131353, out handle);
                if (regreturn == 0)
                    regreturn = RegQueryValueEx(handle, "InstalledInstances", System.IntPtr.Zero, ref kind, System.IntPtr.Zero, ref length);

                // The buffer is allocated only for a multi-string value; any other kind leaves
                // listRet null.
                if ((regreturn == 0) && (kind == RegistryValueKind.MultiString))
                {
                    byte[] data = new byte[length];
                    int returns = RegQueryValueEx(handle, "InstalledInstances", System.IntPtr.Zero, ref kind, data, ref length);
                    if (returns == 0)
                    {
                        string enc = Encoding.Unicode.GetString(data);
                        // A multi-string is NUL-separated and double-NUL-terminated, so "A\0B\0\0"
                        // splits into "A", "B", "" and "". The loop below keeps only "A" and "B".
                        string[] split = enc.Split(new Char[] { '\0' });

                        List<string> lRet = new List<string>();
                        for (int ii = 0; ii < split.Length; ii++)
                        {
                            if (!String.IsNullOrEmpty(split[ii]))
                                lRet.Add(split[ii]);
                        }
                        listRet = lRet.ToArray();
                    }
                }
                // The handle is closed only when the open call produced a nonzero handle.
                if (handle != UIntPtr.Zero)
                    RegCloseKey(handle);
            }
            catch (Exception x)
            {
                // The exception is absorbed here, and the method returns listRet as it stood, null
                // unless the array had already been assigned.
                string y = "Error: " + x.Message;
            }
            return listRet;
        }

        /// <summary>
        /// path is relative to HKLM. When the open call or the size query fails, the result stays
        /// defaultValue and is only trimmed.
        /// </summary>
        public static string GetValue_x64(string path, string name, string defaultValue)
        {
            UIntPtr key = new UIntPtr(HKEY_LOCAL_MACHINE);
            int length = 0;
            RegistryValueKind kind = RegistryValueKind.Unknown;
            string ret = defaultValue;
            try
            {
                UIntPtr handle;
                int regreturn = RegOpenKeyEx(key, path, 0, 131353, out handle);
                if (regreturn == 0)
                    regreturn = RegQueryValueEx(handle, name, System.IntPtr.Zero, ref kind, System.IntPtr.Zero, ref length);

                if (regreturn == 0)
                {
                    byte[] data = new byte[length];
                    regreturn = RegQueryValueEx(handle, name, System.IntPtr.Zero, ref kind, data, ref length);

                    // DWORD data is turned into decimal text; on little-endian Windows the bytes
                    // 2A 00 00 00 give "42". Every other kind is decoded as UTF-16.
                    if (kind == RegistryValueKind.DWord)
                        ret = BitConverter.ToUInt32(data, 0).ToString();
                    else
                        ret = Encoding.Unicode.GetString(data);
                }

                if (handle != UIntPtr.Zero)
                    RegCloseKey(handle);
            }
            catch (Exception x)
            {
                string y = "Error: " + x.Message;
            }
            // Removes the NUL terminator and trailing spaces left in decoded strings, so "abc\0"
            // becomes "abc"; the same trim applies to a default value.
            return ret.TrimEnd(new char[] { ' ', '\0' });
        }

        [CLSCompliant(false)]
        public static UIntPtr CreateKeyLocalMachineX64(string path)
        {
            SECURITY_ATTRIBUTES sec = new SECURITY_ATTRIBUTES();
            UIntPtr hKey;
            RegResult rest;
            int ret = RegCreateKeyEx(Microsoft.Win32.RegistryHive.LocalMachine, path, 0, String.Empty, RegOption.NonVolatile, RegSAM.Write | RegSAM.WOW64_64Key, sec, out hKey, out rest);
            return hKey;
        }

        [CLSCompliant(false)]
        public static int SetValue_String_X64(UIntPtr hKey, string name, string value)
        {
            // Returns the RegSetValueEx status code, 0 on success.
            return RegSetValueEx(hKey, name, 0, RegistryValueKind.String, value, value.Length);
        }

        [CLSCompliant(false)]
        public static int SetValue_DWORD_X64(UIntPtr hKey, string name, int value)
        {
            // Stores the int in 4 bytes of unmanaged memory, which are freed after the call
            // whatever it returns.
            System.IntPtr ptrData = System.Runtime.InteropServices.Marshal.AllocHGlobal(4);
            System.Runtime.InteropServices.Marshal.WriteInt32(ptrData, 0, value);

            int ret = RegSetValueEx(hKey, name, 0, RegistryValueKind.DWord, ptrData, 4);

            if (ptrData != System.IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrData);

            return ret;
        }

        [CLSCompliant(false)]
        public static int SetValue_Close_X64(UIntPtr hKey)
        {
            int ret = RegCloseKey(hKey);
            // hKey is a by-value copy, so this clears only the local; the caller's variable still
            // holds the closed handle and must not be reused.
            hKey = System.UIntPtr.Zero;
            return ret;
        }

        /// <summary>
        /// key is relative to HKLM; a key with subkeys or a missing key is left in place, and the
        /// status code is not returned.
        /// </summary>
        public static void Delete64bitRegKey(string key)
        {
            UIntPtr regkey = new UIntPtr(HKEY_LOCAL_MACHINE);
            RegUtilx64.RegDeleteKeyEx(regkey, key, KEY_WOW64_64KEY, 0);
            RegCloseKey(regkey);
        }

        /// <summary>
        /// Delete 64 bit reg key.
        /// </summary>
        public static void Delete64bitRegKey()
        {
            UIntPtr regkey = new UIntPtr(HKEY_LOCAL_MACHINE);
            try
            {
                // The order matters: leaves first, then ControlpanelHost, then WelleTec, since
                // non-empty keys cannot be deleted. Failures come back as return codes and are not
                // checked.
                RegUtilx64.RegDeleteKeyEx(regkey, @"Software\WelleTec\CapaSync", KEY_WOW64_64KEY, 0);
                RegUtilx64.RegDeleteKeyEx(regkey, @"Software\WelleTec\IsoConv", KEY_WOW64_64KEY, 0);
                RegUtilx64.RegDeleteKeyEx(regkey, @"Software\WelleTec\Remoting", KEY_WOW64_64KEY, 0);

                RegUtilx64.RegDeleteKeyEx(regkey, @"Software\WelleTec\ControlpanelHost\CapaSync", KEY_WOW64_64KEY, 0);
                RegUtilx64.RegDeleteKeyEx(regkey, @"Software\WelleTec\ControlpanelHost\RFIsoConv", KEY_WOW64_64KEY, 0);
                RegUtilx64.RegDeleteKeyEx(regkey, @"Software\WelleTec\ControlpanelHost\RFRemote", KEY_WOW64_64KEY, 0);

                RegUtilx64.RegDeleteKeyEx(regkey, @"Software\WelleTec\ControlpanelHost", KEY_WOW64_64KEY, 0);
                RegUtilx64.RegDeleteKeyEx(regkey, @"Software\WelleTec", KEY_WOW64_64KEY, 0);
                RegCloseKey(regkey);
            }
            catch (Exception x)
            {
                // Registry failures arrive as return codes, not exceptions, so this handler sees
                // only exceptions raised by the call itself.
                GeneralTrace.Warning(String.Format("Warning: '{0}'. Delete64bitRegKey cannot delete reg keys.", x.Message));
            }
        }
    }
}
