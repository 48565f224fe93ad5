/*
 * Calls BumpExpiration in the native configuration library installed under Shared Files, after
 * checking that the file exists and can be loaded. In simulation mode it only logs the library
 * path. It also logs whether an OEM zip exists in the source folder. Every failure is logged, and
 * none changes the returned value.
 */
namespace WelleTec.Install
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using WelleTec.Tools.Diagnostics;
    using WelleTec.Tools.Localization;
    using WelleTec.Tools.Processes;

    internal class BumpConfig
    {
        private static Localizer loc = new Localizer();
        private static Localizer locAdmin = new Localizer();

        /// <summary>
        /// Declared by bare file name; Install loads the copy under Shared Files first, and Windows
        /// reuses an already loaded module with the same name when resolving the call.
        /// </summary>
        [DllImport("WelleTec.Configuration.Native.dll", CallingConvention = CallingConvention.StdCall), ComVisible(false)]
        public static extern int BumpExpiration();

        [ComVisible(false)]
        public bool Install(string installFolder, string SourcePath, bool simulate, EzTrace traceLog)
        {
            // The OEM zip is only checked and logged; its presence does not affect the rest of the
            // method.
            String oemZipPath = Path.Combine(SourcePath, @"OEM\oem.zip");

            if (File.Exists(oemZipPath))
                traceLog.Verbose("Oem zip file found: " + oemZipPath);
            else
                traceLog.Verbose("Oem zip file not found: " + oemZipPath);

            string nativeConfigLibrary = Path.Combine(installFolder, @"Shared Files\WelleTec.Configuration.Native.dll");

            if (!simulate)
            {
                if (File.Exists(nativeConfigLibrary))
                {
                    IntPtr ptr = IntPtr.Zero;
                    // If ptr is still IntPtr.Zero after the call, the library is treated as not
                    // loaded and BumpExpiration is not called.
                    DllUtils.LoadLibrary(nativeConfigLibrary, ref ptr);
                    if (ptr != IntPtr.Zero)
                    {
                        int result = BumpExpiration();
                        // Zero counts as success; any other return code is logged with its value.
                        if (result != 0)
                            traceLog.Error("Failed to bump expiration: " + result);
                    }
                    else
                    {
                        traceLog.Error("Failed to load native config library.");
                    }
                }
                else
                {
                    traceLog.Error("Failed to find native configuration library: " + nativeConfigLibrary);
                }
            }
            else
            {
                traceLog.Verbose("Simulating call to: " + nativeConfigLibrary);
            }
            // Returns true on every path that completes, including missing library, load failure
            // and simulation, so errors reach only the trace log.
            return true;
        }
    }
}
