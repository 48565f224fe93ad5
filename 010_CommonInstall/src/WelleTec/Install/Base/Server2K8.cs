/*
 * Adds Windows server roles and features during installation, installing each one only when a
 * query shows it is absent. AddServerFeature drives the flow: ExecutePowerShellQuery matches the
 * tool output against per-feature "[X]" lines, and ExecutePowerShellInstall reads the install
 * output for no-change, reboot or success markers. ExecutePowerShell maps each ServerFeature to
 * its feature id. It then either runs servermanagercmd through an in-process PowerShell script or,
 * when the OS version is 6.2, passes the arguments to an external helper executable through
 * RunPowerShellScriptX64. InstallPath, or PowershellPath itself, must be set before the helper is
 * first used, because the helper path is derived once and then cached.
 */
using System;
using System.Diagnostics;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using System.IO;
using WelleTec.Tools.PowerShell;

namespace WelleTec.Install.Base
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Server2K8
    {
        private static readonly Localizer loc = new Localizer();
        [System.Runtime.InteropServices.ComVisible(false)]
        public static string PowershellPath = "";        
        [System.Runtime.InteropServices.ComVisible(false)]
        public static string InstallPath = "";

        /// <summary>
        /// Checks if OS is 64 bit
        /// </summary>
        /// <returns>true if 64 bit, false for x86</returns>
        private static bool  Is64Bit()
        {
            // Reads PROCESSOR_ARCHITECTURE from the machine-wide environment in the registry and
            // compares it case-insensitively with "AMD64"; any other architecture, or a missing
            // value that yields the default, gives false.
            return string.Compare(RegistryUtil.GetValue<String>(@"\HKLM\System\CurrentControlSet\Control\Session Manager\Environment", "PROCESSOR_ARCHITECTURE", string.Empty), "AMD64", true) == 0;
        }
      
        /// <summary>
        /// Appends the feature id to args, which callers pass as "-query " or "-install " so the id
        /// follows the switch, then runs the command and returns its raw text output.
        /// </summary>
        private static string ExecutePowerShell(ServerFeature feature, EzTrace traceLog, string args)
        {
            using (Fax.Applications.ApplicationServices.Get<Fax.Metrics.Performance.ProfilerProvider>(null).Record(string.Format("{0}.ExecutePowerShell({1}, {2})", typeof(Server2K8).Name, feature, args)))
            {
                switch (feature)
                {
                    case ServerFeature.ASP:
                        args += "web-asp";
                        break;
                    case ServerFeature.ASPDOTNET:
                        args += "web-asp-net";
                        break;
                    case ServerFeature.ASPDOTNET45:
                        args += "Web-Asp-Net45";
                        break;
                    case ServerFeature.DOTNET45:
                        args += "NET-Framework-45-Core";
                        break;
                    case ServerFeature.ISAPIEXT:
                        args += "Web-ISAPI-Ext";
                        break;
                    case ServerFeature.DOTNETTHREEOH:
                        args += "NET-Framework-Core";
                        break;
                    case ServerFeature.FTPSERVERIIS70:
                        args += "Web-Ftp-Publishing";
                        break;
                    case ServerFeature.FTPSERVERIIS75:
                        args += "Web-Ftp-Server";
                        break;
                    case ServerFeature.HTTPREDIRECTION:
                        args += "Web-Http-Redirect";
                        break;
                    case ServerFeature.POWERSHELLV2:
                        args += "PowerShell-V2";
                        break;
                    case ServerFeature.WEBWINDOWSAUTH:
                        args += "Web-Windows-Auth";
                        break;
                    default:
                        // Unlisted features throw before any script or process runs.
                        throw new ApplicationException(string.Format("Unsupported feature {0} for installation", feature));
                }
                // Builds a two-line script: the first line appends the native system directory to
                // PATH (sysnative on 64-bit, so a 32-bit process under WOW64 reaches the real
                // System32 rather than the redirected one), the second runs servermanagercmd; for
                // example ASP with "-query " gives "servermanagercmd -query web-asp".
                string importFormsPowerShellString = (Is64Bit() ? " $env:path =\"$($env:path);$($env:systemroot)\\sysnative\"" : " $env:path =\"$($env:path);$($env:systemroot)\\system32\"") + Environment.NewLine + @"servermanagercmd " + args;
                if (IsServer2012())
                {
                    // On version 6.2 only args, such as "-install Web-Ftp-Server", become the
                    // helper's command line; the script built above appears only in the trace
                    // message.
                    string result = RunPowerShellScriptX64(args, traceLog);
                    traceLog.Verbose(string.Format("Executing role or feature on server (x64) '{0}' returned: '{1}'", importFormsPowerShellString, result));
                    return result;
                }
                else
                {
                    traceLog.Verbose(string.Format("Executing role or feature on server: '{0}'", importFormsPowerShellString));
                    string result = PowerShell.RunScript(importFormsPowerShellString);
                    traceLog.Verbose(string.Format("Executing role or feature on server '{0}' returned: '{1}'", importFormsPowerShellString, result));
                    return result;
                }                
            }
        }

        /// <summary>
        /// Calls PowerShellToolsX64.exe to execute a powershell script. Note that the script
        /// could be more than one command (lines), separated by Environment.Newline.
        /// </summary>
        /// <param name="script">A powershell script (multiple commands separated by Environment.Newline)</param>
        /// <param name="traceLog">Trace log that records the call and its output</param>
        /// <returns>returns the results of call, but nothing from Powershell itself</returns>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static string RunPowerShellScriptX64(string script, EzTrace traceLog)
        {
            using (Fax.Applications.ApplicationServices.Get<Fax.Metrics.Performance.ProfilerProvider>(null).Record(string.Format("{0}.RunPowerShellScriptX64({1})", typeof(Server2K8).Name, script)))
            {
                string results = "";
                ProcessStartInfo processInfo = new ProcessStartInfo();

                try
                {
                    // The path is derived from InstallPath under "shared files" and stored in the
                    // static field, so changing InstallPath after the first call has no effect.
                    if (string.IsNullOrEmpty(PowershellPath))
                    {
                        PowershellPath = Path.Combine(InstallPath, @"shared files\PowerShellToolsx64.exe");
                    }

                    traceLog.Verbose(string.Format("Calling  PowerShellToolsx64 '{0}'", script));
                    processInfo.CreateNoWindow = true;
                    // UseShellExecute must be false for standard output to be redirected;
                    // CreateNoWindow keeps the console hidden.
                    processInfo.UseShellExecute = false;
                    processInfo.RedirectStandardOutput = true;

                    processInfo.FileName = PowershellPath;
                    processInfo.Arguments = script;
                    traceLog.Verbose(string.Format("Executing PowerShellToolsx64 '{0}' ", processInfo.FileName));

                    using (Process pStart = Process.Start(processInfo))
                    {
                        // Get the output into a string
                        using (StreamReader reader = pStart.StandardOutput)
                        {
                            // ReadToEnd blocks until the helper closes its output, so this waits
                            // for the helper to finish writing, with no timeout.
                            results = reader.ReadToEnd();
                            traceLog.Verbose(string.Format("PowerShellToolsx64 result '{0}' ", results));
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Any failure, such as a missing executable, is logged and swallowed; the
                    // caller gets whatever output was read before it, and no exception.
                    traceLog.Error(string.Format("Failed to call PowerShellToolsx64 with {0} '{1}' {2}", processInfo.FileName, script, ex.Message));
                }
                return results;
            }
        }
        /// <summary>
        /// Returns true when the query output shows the feature as installed; unsupported features
        /// throw.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static bool ExecutePowerShellQuery(ServerFeature feature, EzTrace traceLog)
        {
            using (Fax.Applications.ApplicationServices.Get<Fax.Metrics.Performance.ProfilerProvider>(null).Record(string.Format("{0}.ExecutePowerShellQuery({1})", typeof(Server2K8).Name, feature)))
            {
                // Matching is by exact substring, so the spacing in the patterns below must match
                // the tool's column layout character for character.
                string result = ExecutePowerShell(feature, traceLog, "-query ");
                string isPresentForWin2xxx;
                string isPresentForWin2012 = "";

                // Two layouts are checked: servermanagercmd prints "[X] Display name  [Id]", while
                // the 6.2 listing puts the id in a padded column; only lines marked "[X]" can
                // match.
                switch (feature)
                {
                    case ServerFeature.ASP:
                        isPresentForWin2xxx = @"[X] ASP  [Web-ASP]";
                        isPresentForWin2012 = @"[X] ASP                                     Web-ASP";
                        break;
                    case ServerFeature.ASPDOTNET:
                        isPresentForWin2xxx = @"[X] ASP.NET  [Web-Asp-Net]";
                        isPresentForWin2012 = @"[X] ASP.NET 3.5                             Web-Asp-Net";
                        break;
                    case ServerFeature.ASPDOTNET45:
                        isPresentForWin2xxx = @"[X] ASP.NET  [Web-Asp-Net]";
                        isPresentForWin2012 = @"[X] ASP.NET 4.5                             Web-Asp-Net45";
                        break;
                    case ServerFeature.DOTNET45:
                        isPresentForWin2xxx = @"[X] .NET Framework 4.5                              NET-Framework-45-Core";
                        isPresentForWin2012 = @"[X] .NET Framework 4.5                              NET-Framework-45-Core";
                        break;
                    case ServerFeature.ISAPIEXT:
                        isPresentForWin2xxx = @"[X] ISAPI Extensions  [Web-ISAPI-Ext]";
                        isPresentForWin2012 = @"[X] ISAPI Extensions                        Web-ISAPI-Ext";
                        break;
                    case ServerFeature.DOTNETTHREEOH:
                        isPresentForWin2xxx = @"[X] .NET Framework 3.0  [NET-Framework-Core]";
                        // For this feature, and for FTPSERVERIIS70 where the initial value is
                        // kept, there is no second pattern, so only the first layout can report it
                        // installed.
                        isPresentForWin2012 = "";
                        break;
                    case ServerFeature.FTPSERVERIIS70:
                        isPresentForWin2xxx = @"[X] FTP Publishing Service  [Web-Ftp-Publishing]";
                        break;
                    case ServerFeature.FTPSERVERIIS75:
                        isPresentForWin2xxx = @"[X] FTP Server  [Web-Ftp-Server]";
                        isPresentForWin2012 = @"[X] FTP Server                                      Web-Ftp-Server";
                        break;
                    case ServerFeature.HTTPREDIRECTION:
                        isPresentForWin2xxx = @"[X] HTTP Redirection  [Web-Http-Redirect]";
                        isPresentForWin2012 = @"[X] HTTP Redirection                        Web-Http-Redirect";
                        break;
                    case ServerFeature.POWERSHELLV2:
                        isPresentForWin2xxx = @"[X] Windows PowerShell 2.0 Engine                   PowerShell-V2";
                        isPresentForWin2012 = @"[X] Windows PowerShell 2.0 Engine                   PowerShell-V2";
                        break;
                    case ServerFeature.WEBWINDOWSAUTH:
                        isPresentForWin2xxx = @"[X] Windows Authentication  [Web-Windows-Auth]";
                        isPresentForWin2012 = @"[X] Windows Authentication                  Web-Windows-Auth";
                        break;
                    default:
                        throw new ApplicationException(string.Format("Unsupported feature {0} for query", feature));
                }

                bool retVal = false;
                // The Length check matters because string.Contains returns true for a zero-length
                // argument; without it the two features above would always count as installed.
                if (result.Contains(isPresentForWin2xxx) || (isPresentForWin2012.Length > 0 && result.Contains(isPresentForWin2012)))
                {
                    traceLog.Verbose(string.Format("Server role: {0} is already installed. No need to install.", feature ));
                    retVal = true;
                }
                else
                {
                    traceLog.Verbose(string.Format("Server role: {0} is NOT installed.", feature));
                }
                
                return retVal;
            }
        }

        /// <summary>
        /// Runs the install and returns true only when the output asks for a reboot; no-change or
        /// success output returns false, and anything else throws with the output in the message.
        /// </summary>
        private static bool ExecutePowerShellInstall(ServerFeature feature, EzTrace traceLog)
        {
            using (Fax.Applications.ApplicationServices.Get<Fax.Metrics.Performance.ProfilerProvider>(null).Record(string.Format("{0}.ExecutePowerShellInstall({1})", typeof(Server2K8).Name, feature)))
            {
                bool rebootRequired = false;
                string result = ExecutePowerShell(feature, traceLog, "-install ");
                // The checks are case-sensitive and run in this order: "NoChange" wins even if a
                // reboot is mentioned, and "reboot" wins over "Success", so a successful install
                // that needs a restart is reported as needing one.
                if (result.Contains("NoChange"))
                {
                    traceLog.Verbose(string.Format("Server role: {0} is already installed. No changes were made.", feature));
                }
                else
                    if (result.Contains("reboot"))
                    {
                        traceLog.Verbose(string.Format("Successfully added role: {0}: reboot is required.", feature));
                        rebootRequired = true;
                    }
                    else
                        if (result.Contains("Succeeded") || result.Contains("Success"))
                        {
                            traceLog.Verbose(string.Format("Successfully added role: {0}.", feature));
                        }
                        else
                        {
                            traceLog.Verbose(string.Format("Installing feature {0} failed with error {1}", feature, result));
                            // Output with none of the markers, including the empty result of a
                            // failed helper call, ends here.
                            throw new ApplicationException(string.Format("Installing feature {0} failed with error {1}", feature, result));
                        }

                return rebootRequired;
            }
        }

        /// <summary>
        /// Returns false without installing when the query already finds the feature; otherwise
        /// returns whether the install asked for a reboot, letting exceptions pass to the caller.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static bool AddServerFeature(ServerFeature feature, EzTrace traceLog)
        {
            if (ExecutePowerShellQuery(feature, traceLog))
            {
                return false;
            }
            
            return ExecutePowerShellInstall(feature, traceLog);
        }

        /// <summary>
        /// Requires version 6.0 and "Server 2008" in the version string; the two checks below use
        /// the version numbers alone, so they do not tell server from client editions.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static bool IsServer()
        {
            return Environment.OSVersion.Version.Major == 6 && 
                    Environment.OSVersion.Version.Minor == 0 && 
                    Environment.OSVersion.VersionString.Contains("Server 2008"); 
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public static bool IsServerR2()
        {
            return Environment.OSVersion.Version.Major == 6 &&
                    Environment.OSVersion.Version.Minor == 1;
        }

        /// <summary>
        /// Decides which route ExecutePowerShell takes; every 6.2 system uses the external helper.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static bool IsServer2012()
        {
            return Environment.OSVersion.Version.Major == 6 &&
                    Environment.OSVersion.Version.Minor == 2;
        }
    }
}
