/*
 * Installs Windows server roles and features by turning a ServerFeature value into
 * servermanagercmd arguments and running them either as an in-process PowerShell script or, on
 * Windows version 6.2, through a separate 64-bit helper executable. AddServerFeature is the entry
 * point. It first runs a -query pass and searches the text output for the feature marked [X]. Only
 * when that search fails does it run an -install pass, whose output decides whether a reboot is
 * needed. The public static PowershellPath and InstallPath fields are shared state that locate the
 * helper, so InstallPath must be set before the first 6.2 call unless PowershellPath is set
 * directly. The execute, query and install methods each run inside a profiler scope and write
 * their steps to the EzTrace log.
 */
using System;
using System.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.PowerShell;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Registry;
using System.IO;


namespace WelleTec.Install.Base
{
    public class Server2K8
    {
        private static readonly Localizer loc = new Localizer();
        /// <summary>
        /// Full path of the 64-bit helper. When it is left empty, RunPowerShellScriptX64 builds it
        /// from InstallPath on first use and keeps that value for all later calls.
        /// </summary>
        public static string PowershellPath = "";
        /// <summary>
        /// Folder the helper path is built from. It is read only while PowershellPath is still
        /// empty.
        /// </summary>
        public static string InstallPath = "";

        /// <summary>
        /// Compares the machine-wide PROCESSOR_ARCHITECTURE value stored in the registry with
        /// AMD64, ignoring case. An empty string is passed as the fallback value, and an empty
        /// string does not equal AMD64.
        /// </summary>
        private static bool Is64Bit()
        {
            bool is64 = string.Compare(RegistryUtil.GetValue<string>(@"\HKLM\System\CurrentControlSet\Control\Session Manager\Environment",
                "PROCESSOR_ARCHITECTURE", string.Empty), "AMD64", true) == 0;
            return is64; 
        }

        //
        // Run a servermanager command for the given feature
        //
        private static string ExecutePowerShell(ServerFeature feature, EzTrace traceLog, string args)
        {
            // The profiler scope is named from the class, method, feature and verb, for example
            // Server2K8.ExecutePowerShell(ASP, -query ).
            using (Fax.Applications.ApplicationServices.Get<Fax.Metrics.Performance.ProfilerProvider>().Record(string.Format("{0}.{1}({2}, {3})", typeof(Server2K8).Name, System.Reflection.MethodBase.GetCurrentMethod().Name, feature, args)))
            {
                // Appends the feature's servermanager identifier to the caller's verb, so ASP with
                // "-query " becomes "-query web-asp". A feature not listed here throws
                // ApplicationException before any process is started.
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
                        throw new ApplicationException(String.Format("Unsupported feature {0} for installation", feature));
                }

                //Explicitly call sysnative so when wow64 calls this it works
                string cmd = (Is64Bit() ? " $env:path =\"$($env:path);$($env:systemroot)\\sysnative\"" :
                            " $env:path =\"$($env:path);$($env:systemroot)\\system32\"") + Environment.NewLine;
                // The script is two lines: the PATH extension above, then servermanagercmd with
                // the verb and identifier.
                cmd += "servermanagercmd " + args; //Any server feature for 2008 server

                // On 6.2 the built script is not run. Only the bare arguments, such as "-query
                // web-asp", go to the 64-bit helper, and cmd appears solely in the log message.
                if (IsServer2012())
                {
                    string result = RunPowerShellScriptX64(args, traceLog);
                    traceLog.Verbose(string.Format("Executing role or feature on server (x64) '{0}' returned: '{1}'",
                                                      cmd, result));
                    return result;
                }
                else
                {
                    traceLog.Verbose(string.Format("Executing role or feature on server: '{0}'",
                     cmd));
                    // On other versions the two-line script runs through the PowerShell helper,
                    // and its text output is returned for the caller to search.
                    string result = PowerShell.RunScript(cmd);
                    traceLog.Verbose(string.Format("Executing role or feature on server '{0}' returned: '{1}'",
                                                      cmd, result));

                    return result;
                }
            }
        }


        //
        //Some servermanager commands are only available to 64 bit processes,
        //so they are run through a 64 bit helper executable
        //

        public static string RunPowerShellScriptX64(string script, EzTrace traceLog)
        {
            using (Fax.Applications.ApplicationServices.Get<Fax.Metrics.Performance.ProfilerProvider>().Record(string.Format("{0}.{1}({2})", typeof(Server2K8).Name, System.Reflection.MethodBase.GetCurrentMethod().Name, script)))
            {
                // Stays empty if anything below throws, because the catch only logs. Callers then
                // see empty output: the query treats it as not installed, and the install step
                // rejects it with an ApplicationException.
                string result = "";
                ProcessStartInfo start = new ProcessStartInfo();
                try
                {
                    // Lazily resolves the helper under InstallPath. An empty InstallPath leaves a
                    // relative path, which is resolved against the current directory.
                    if (String.IsNullOrEmpty(PowershellPath))
                        PowershellPath = Path.Combine(InstallPath, "shared files\\PowerShellToolsx64.exe");

                    traceLog.Verbose(string.Format("Calling  PowerShellToolsx64 '{0}'", script));
                    // Enter the executable to run, including the complete path
                    start.CreateNoWindow = true;
                    // Shell execution must be off for standard output to be redirected.
                    start.UseShellExecute = false;
                    start.RedirectStandardOutput = true;
                    start.FileName = PowershellPath;
                    start.Arguments = script;

                    traceLog.Verbose(string.Format("Executing PowerShellToolsx64 '{0}' ", start.FileName));
                    // Run the external process & wait for it to finish
                    using (Process proc = Process.Start(start))
                    {
                        using (StreamReader reader = proc.StandardOutput)
                        {
                            // Reads until the helper closes its output, which blocks until it has
                            // written everything. The exit code is never examined, so only this
                            // text reports the outcome.
                            result = reader.ReadToEnd();

                            traceLog.Verbose(string.Format("PowerShellToolsx64 result '{0}' ", result));
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    // Log error.
                    traceLog.Error(string.Format("Failed to call PowerShellToolsx64 with {0} '{1}' {2}", start.FileName, script, ex.Message));
                }

                return result;
            }

        }


        /// <summary>
        /// returns true if the feature is already installed
        /// </summary>
        /// <returns></returns>
        public static bool ExecutePowerShellQuery(ServerFeature feature, EzTrace traceLog)
        {
            using (Fax.Applications.ApplicationServices.Get<Fax.Metrics.Performance.ProfilerProvider>().Record(string.Format("{0}.{1}({2})", typeof(Server2K8).Name, System.Reflection.MethodBase.GetCurrentMethod().Name, feature)))
            {
                // The trailing space in the verb separates it from the identifier that
                // ExecutePowerShell appends.
                string result = ExecutePowerShell(feature, traceLog, "-query ");

                string searchText;
                string searchText2 = "";
                // Each feature has two patterns for the two output layouts the query can produce:
                // the display name followed by the identifier in brackets, or the name padded into
                // a column before the bare identifier. Contains is an ordinal substring test, so
                // the spacing must match the tool's output exactly. Both patterns include the [X]
                // marker, so a listed but unchecked feature counts as not installed.
                switch (feature)
                {
                    case ServerFeature.ASP:
                        searchText = "[X] ASP  [Web-ASP]";
                        searchText2 = "[X] ASP                                     Web-ASP";
                        break;
                    case ServerFeature.ASPDOTNET:
                        searchText = "[X] ASP.NET  [Web-Asp-Net]";
                        searchText2 = "[X] ASP.NET 3.5                             Web-Asp-Net";
                        break;
                    // ASPDOTNET45 shares its bracketed pattern with ASPDOTNET, so the bracketed
                    // ASP.NET line satisfies either query.
                    case ServerFeature.ASPDOTNET45:
                        searchText = "[X] ASP.NET  [Web-Asp-Net]";
                        searchText2 = "[X] ASP.NET 4.5                             Web-Asp-Net45";
                        break;
                    case ServerFeature.DOTNET45:
                        searchText = "[X] .NET Framework 4.5                              NET-Framework-45-Core";
                        searchText2 = "[X] .NET Framework 4.5                              NET-Framework-45-Core";
                        break;
                    case ServerFeature.ISAPIEXT:
                        searchText = "[X] ISAPI Extensions  [Web-ISAPI-Ext]";
                        searchText2 = "[X] ISAPI Extensions                        Web-ISAPI-Ext";
                        break;
                    case ServerFeature.DOTNETTHREEOH:
                        searchText = "[X] .NET Framework 3.0  [NET-Framework-Core]";
                        searchText2 = searchText;
                        break;
                    case ServerFeature.FTPSERVERIIS70: //Not a real feature in 2012
                        searchText = "[X] FTP Publishing Service  [Web-Ftp-Publishing]";
                        searchText2 = searchText;
                        break;
                    case ServerFeature.FTPSERVERIIS75:
                        searchText = "[X] FTP Server  [Web-Ftp-Server]"; //Does not exist in version 08
                        searchText2 = "[X] FTP Server                                      Web-Ftp-Server";
                        break;
                    case ServerFeature.HTTPREDIRECTION:
                        searchText = "[X] HTTP Redirection  [Web-Http-Redirect]";
                        searchText2 = "[X] HTTP Redirection                        Web-Http-Redirect";
                        break;
                    case ServerFeature.POWERSHELLV2:
                        searchText = "[X] Windows PowerShell 2.0 Engine                   PowerShell-V2";
                        searchText2 = "[X] Windows PowerShell 2.0 Engine                   PowerShell-V2";
                        break;
                    case ServerFeature.WEBWINDOWSAUTH:
                        searchText = "[X] Windows Authentication  [Web-Windows-Auth]";
                        searchText2 = "[X] Windows Authentication                  Web-Windows-Auth";
                        break;
                    default:
                        throw new ApplicationException(string.Format("Unsupported feature {0} for query", feature));
                }

                // This flag becomes true when a pattern is found. The method therefore returns
                // true for an installed feature, which is how AddServerFeature reads it.
                bool requiresInstall = false;
                if (result.Contains(searchText) || result.Contains(searchText2))
                {
                    traceLog.Verbose(string.Format("Server role: {0} is already installed. No need to install.", feature));
                    requiresInstall = true;
                }
                else
                    traceLog.Verbose(string.Format("Server role: {0} is NOT installed.", feature));
                return requiresInstall;
            }

        }

        private static bool ExecutePowerShellInstall(ServerFeature feature, EzTrace traceLog)
        {
            using (Fax.Applications.ApplicationServices.Get<Fax.Metrics.Performance.ProfilerProvider>().Record(string.Format("{0}.{1}({2})", typeof(Server2K8).Name, System.Reflection.MethodBase.GetCurrentMethod().Name, feature)))
            {
                bool rebootRequired = false;
                string result = ExecutePowerShell(feature, traceLog, "-install ");
                // The checks run in this order, so NoChange wins over everything else, and output
                // that mentions both a reboot and success reports a reboot. All tests are
                // case-sensitive.
                if (result.Contains("NoChange"))
                {
                    traceLog.Verbose(string.Format("Server role: {0} is already installed. No changes were made.", feature));
                }
                else if (result.Contains("reboot"))
                {
                    traceLog.Verbose(string.Format("Successfully added role: {0}: reboot is required.", feature));
                    rebootRequired = true;
                }
                else if (result.Contains("Succeeded") || result.Contains("Success"))
                {
                    traceLog.Verbose(string.Format("Successfully added role: {0}.", feature));
                }
                else
                {
                    traceLog.Verbose(string.Format("Installing feature {0} failed with error {1}", feature, result));
                    // Any other output, including the empty string from a failed helper run, is
                    // treated as a failure and aborts with the full output in the message.
                    throw new ApplicationException(string.Format("Installing feature {0} failed with error {1}", feature, result));
                }
                return rebootRequired;
            }
        }

        /// <summary>
        /// Given a server feature name, update the server role if needed.  Returns true if the server needs a reboot after adding a feature.
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="traceLog"></param>
        /// <returns></returns>
        public static bool AddServerFeature(ServerFeature feature, EzTrace traceLog)
        {
            // Querying first means an installed feature is never reinstalled. Only the install
            // path can report that a reboot is needed.
            if (ExecutePowerShellQuery(feature, traceLog) == true)
            {
                //Feature is already installed, no changes required, return false
                return false; //No reboot required
            }
            else
                return ExecutePowerShellInstall(feature, traceLog);
        }

        /// <summary>
        /// Currently this only checks if the OS is Server 2008 or Server 2008 R2
        /// Other server editions will be checked later
        /// </summary>
        /// <returns></returns>
        public static bool IsServer()
        {
            // Requires version 6.0 and the text Server 2008 in the version string, so a 6.0 system
            // without that text is excluded.
            return (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 0 &&
                    Environment.OSVersion.VersionString.Contains("Server 2008"));
        }
        public static bool IsServerR2()
        {
            // Checks the version number only, so any 6.1 system matches.
            return (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1);
        }
        public static bool IsServer2012()
        {
            // The same 6.2 test selects the 64-bit helper route in ExecutePowerShell.
            return (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 2);
        }
    }
}
