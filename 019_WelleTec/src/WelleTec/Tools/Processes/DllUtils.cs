/*
 * Locates native DLLs and managed assemblies by probing the application base first and then the
 * Path value under each of two HKLM registry keys, in order. FindLibrary fills a handle through
 * LoadLibraryEx and leaves it zero when nothing loads. FindAssembly turns an assembly display name
 * into a file name, skips folders where that file is absent, and loads with Assembly.LoadFrom.
 * AssemblyResolveEventHandler has the shape of an AppDomain.AssemblyResolve handler and sends
 * every request except satellite resource requests through FindAssembly.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using static WelleTec.Tools.Diagnostics.EzTrace;

namespace WelleTec.Tools.Processes
{
    //http://stackoverflow.com/questions/4150928/overcoming-the-16-thread-limit-for-dllimport-loadlibrary-on-xp
    //http://support.microsoft.com/kb/315504
    public class DllUtils
    {
        private DllUtils()
        {
            // this is a class of static members
        }

        /// <summary>
        /// Probed in this order after the application base; each key is opened under
        /// HKEY_LOCAL_MACHINE, and a missing key or a Path value that is not a string is skipped.
        /// </summary>
        private static string[] asPaths = new string[] { @"Software\Classes\WelleTec\Server", @"Software\Classes\WelleTec\Client" };

        [Flags]
        enum LoadLibraryExFlags
        {
            DONT_RESOLVE_DLL_REFERENCES = 0x00000001,
            LOAD_LIBRARY_AS_DATAFILE = 0x00000002,
            LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008,
            LOAD_IGNORE_CODE_AUTHZ_LEVEL = 0x00000010
        }

        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string lpFileName);

        /// <summary>
        /// The file name is marshalled as an ANSI string; hFile is passed as 0 by every caller
        /// here, and a zero return means the load failed.
        /// </summary>
        [DllImport("kernel32.dll")]
        [CLSCompliant(false)]
        public static extern IntPtr LoadLibraryEx([In, MarshalAs(UnmanagedType.LPStr)] string lpLibFileName, [In] uint hFile, [In] uint dwFlags);

        /// <summary>
        /// Does nothing if a handle is already set. Otherwise tries the application base, then
        /// each registry Path value; hLib stays zero if every attempt
        /// fails.
        /// </summary>
        public static void FindLibrary(string strLibName, ref IntPtr hLib)
        {
            // A handle that is already set is kept, so repeated calls with the same ref field load
            // the library at most once.
            if (hLib != IntPtr.Zero)
            {
                return;
            }

            LoadLibrary(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, strLibName, ref hLib);

            if (hLib == IntPtr.Zero)
            {
                if (hLib == IntPtr.Zero)
                {
                    foreach (string strPath in asPaths)
                    {
                        RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strPath);
                        if (rk != null)
                        {
                            string strVal = rk.GetValue("Path") as string;
                            if (strVal != null)
                            {
                                LoadLibrary(strVal, strLibName, ref hLib);
                                if (hLib != IntPtr.Zero)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        public static void LoadLibrary(string strPath, string strLibName, ref IntPtr hLib)
        {
            LoadLibrary(System.IO.Path.Combine(strPath, strLibName), ref hLib);
        }

        // http://msdn.microsoft.com/en-us/library/ms682586.aspx
        // http://stackoverflow.com/questions/1672761/how-to-load-a-native-dll-file-in-the-absence-of-a-path

        public static void LoadLibrary(string strFullName, ref IntPtr hLib)
        {
            // With a full path, LOAD_WITH_ALTERED_SEARCH_PATH makes Windows look for the DLL's own
            // dependencies in that DLL's folder first; this is why both callers pass a combined
            // full path rather than a bare name.
            hLib = LoadLibraryEx(strFullName, 0, (uint) LoadLibraryExFlags.LOAD_WITH_ALTERED_SEARCH_PATH);
        }

        public static Assembly FindAssembly(string strAssemblyName)
        {
            string strLibName = GetAssemblyLibName(strAssemblyName);

            // If the application base ends in a separator, for example C:\App\, GetDirectoryName
            // yields C:\App, the same folder; without a trailing separator it would yield the
            // parent folder instead.
            Assembly asm = null;

            // Assembly.LoadFrom throws when the file is missing, so missing files are skipped to
            // let the registry fallback be reached through a null return here.
            asm = TryLoadAssemblyLib(Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ApplicationBase), strLibName);
            if (asm == null)
            {
                // Stops at the first registry folder that holds the file; a file that exists but
                // cannot be loaded makes LoadFrom throw out of this loop rather than letting it
                // move on.
                foreach (string strPath in asPaths)
                {
                    RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strPath);
                    if (rk != null)
                    {
                        string strVal = rk.GetValue("Path") as string;
                        if (strVal != null)
                        {
                            asm = TryLoadAssemblyLib(strVal, strLibName);
                            if (asm != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return asm;
        }

        private static Assembly TryLoadAssemblyLib(string strPath, string strLibName)
        {
            if (!File.Exists(System.IO.Path.Combine(strPath, strLibName)))
            {
                return null;
            }
            return LoadAssemblyLib(strPath, strLibName);
        }

        public static Assembly LoadAssembly(string strPath, string strAssemblyName)
        {
            return LoadAssemblyLib(strPath, GetAssemblyLibName(strAssemblyName));
        }

        public static Assembly LoadAssemblyLib(string strPath, string strLibName)
        {
            return LoadAssemblyLib(System.IO.Path.Combine(strPath, strLibName));
        }

        public static Assembly LoadAssemblyLib(string strFullName)
        {
            return Assembly.LoadFrom(strFullName);
        }

        public static string GetAssemblyLibName(string strAssemblyName)
        {
            StringBuilder strbuffer = new StringBuilder();

            int iCommaIndex = strAssemblyName.IndexOf(',');

            if(iCommaIndex > 0)
            {
                strbuffer.Append(strAssemblyName.Substring(0, iCommaIndex));
            }
            else
            {
                strbuffer.Append(strAssemblyName);
            }

            strbuffer.Append(".dll");

            return strbuffer.ToString();
        }

        /// <summary>
        /// Names containing '.resources,' are satellite resource requests; they return null and so
        /// are reported unresolved without any file probing, while every other name goes through
        /// the application base and registry search.
        /// </summary>
        public static Assembly AssemblyResolveEventHandler(System.Object sender, ResolveEventArgs args)
        {
            if (args.Name.Contains(".resources,"))
            {
                return null;
            }

            return FindAssembly(args.Name);
        }
    }
}
