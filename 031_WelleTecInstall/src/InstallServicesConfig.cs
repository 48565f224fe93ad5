/*
 * Installs, upgrades and removes the server-side services and control panels for a fresh install
 * or an upgrade, with the isUpgrade flag choosing the branch in most public methods. Native
 * control panel modules are first loaded into static handle fields by LoadLibrary, which throws if
 * a module cannot be found. Their exported setup entry points then run through ConfigureCPL, which
 * logs failures and does not rethrow them. Managed services go through InstallDotNetService and
 * InstallDotNetCPL, which point the registered executable path at the install folder and rethrow
 * errors wrapped in a new exception. The Remove methods delete services, and the register methods
 * either write DocTransport registry values or call the fax server's work control panel over its
 * share.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Service;
using WelleTec.Tools.Diagnostics;
using System.IO;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Credentials;
using System.Diagnostics;

namespace WelleTec.Install
{
    /// <summary>
    /// A static class that holds no state besides the shared localizer and the module handles
    /// below, so its methods can be called in any order. The exception is that a native entry point
    /// should only be called after its module has been loaded by the matching Configure method.
    /// </summary>
    public static class InstallServicesConfig
    {
        /// <summary>
        /// One localizer is shared by every method for log and exception text; each lookup passes a
        /// key and the fallback text to show.
        /// </summary>
        private static Localizer loc = new Localizer();
        
		/// <summary>
		/// Each handle is filled by LoadLibrary through a ref argument and checked against
		/// IntPtr.Zero right after. A zero handle at that point means the module was not found and
		/// the step throws.
		/// </summary>
		static IntPtr m_hfaxs_ctlcpl = IntPtr.Zero;
        static IntPtr m_work_ctlcpl = IntPtr.Zero;
        static IntPtr m_gate_ctlcpl = IntPtr.Zero;
		static IntPtr m_transportscpl = IntPtr.Zero;
        static IntPtr m_alertcpl = IntPtr.Zero;
		static IntPtr m_prodcpl = IntPtr.Zero;
		static IntPtr m_sapcpl = IntPtr.Zero;

        /// <summary>
        /// These two delegate shapes let ConfigureCPL accept any install entry point (one int) or
        /// any upgrade entry point (two ints) from the imports below, whichever module exports it.
        /// </summary>
        delegate int CplFunction(int iNoPrompt);
        delegate int CplUpgradeFunction(int iNoPrompt, int iNoCreateService);
        /// <summary>
        /// Every install and upgrade import here uses StdCall. Callers in this class always pass 1
        /// for iNoPrompt, and 0 for iNoCreateService on upgrades.
        /// </summary>
        [DllImport("faxs_ctl.cpl", EntryPoint = "InstallSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int FaxServCpl_InstallSetup([In] int iNoPrompt);
        [DllImport("faxs_ctl.cpl", EntryPoint = "UpgradeSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int FaxServCpl_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);
        [DllImport("faxs_ctl.cpl", EntryPoint = "SetupQueue", CallingConvention = CallingConvention.StdCall)]
        private static extern int FaxServCpl_SetupQueue([In] int iNoPrompt);
        [DllImport("work_ctl.cpl", EntryPoint = "InstallSetup", CallingConvention = CallingConvention.StdCall)]
        private static extern int WorkCpl_InstallSetup([In] int iNoPrompt);
        [DllImport("work_ctl.cpl", EntryPoint = "UpgradeSetup", CallingConvention = CallingConvention.StdCall)]
        private static extern int WorkCpl_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);
        [DllImport("gate_ctl.cpl", EntryPoint = "InstSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int Gate_InstallSetup([In] int iNoPrompt);
        [DllImport("gate_ctl.cpl", EntryPoint = "UpgrSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int Gate_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);
        [DllImport("transports.cpl", EntryPoint = "InstallItSetup", CallingConvention = CallingConvention.StdCall)]
        private static extern int Transports_InstallSetup([In] int iNoPrompt);
        [DllImport("transports.cpl", EntryPoint = "UpgradeItSetup", CallingConvention = CallingConvention.StdCall)]
        private static extern int Transports_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);
        [DllImport("bd_ctl.cpl", EntryPoint = "UpgrSetup", CallingConvention = CallingConvention.StdCall)]
        private static extern int BoardServer_UpgradeSetup([In]int iNoPrompt, [In]int iNoCreateService);
        /// <summary>
        /// This import and the next declare no CallingConvention or CharSet, so the C# defaults
        /// apply: Winapi calling and ANSI marshalling of the three strings.
        /// </summary>
        [DllImport("work_ctl.cpl", EntryPoint = "AddRemoteWorkserver")]
        private static extern int AddRemoteWorkserver([In] string faxServer, [In] string remoteServer, [In] string sharePath);
        [DllImport("work_ctl.cpl", EntryPoint = "RemoveRemoteWorkservers")]
        private static extern int RemoveRemoteWorkservers([In] string faxServer, [In] string remoteServer);
        [DllImport("alert_ctl.cpl", EntryPoint = "InstallSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int AlertCpl_InstallSetup([In] int iNoPrompt);
        [DllImport("alert_ctl.cpl", EntryPoint = "UpgradeSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int AlertCpl_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);
        [DllImport("rfprod_ctl.cpl", EntryPoint = "UpgradeSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int ProductionCpl_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);
        [DllImport("sapwiz.cpl", EntryPoint = "UpgradeSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int SapCpl_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);
        /// <summary>
        /// On fresh install the fax server setup runs first, then the gateways, then the print
        /// queue. On upgrade the print queue runs first, then the two upgrade entry points. The
        /// method returns true on every path that completes, so failures reach the caller only as
        /// exceptions, from LoadLibrary or from the managed service steps.
        /// </summary>
        public static bool ConfigureServer(string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade, Version existingVersion, EzTrace trace)
        {
            trace.Info(loc.Get("ConfigureServerServicesBegin", "Begin configuring server services."));

            // Both modules are loaded before either branch runs. A missing module throws out of
            // this method before any setup entry point is called.
            LoadLibrary("faxs_ctl.cpl", ref  m_hfaxs_ctlcpl, trace);
            LoadLibrary("gate_ctl.cpl", ref m_gate_ctlcpl, trace);

            // Native step failures inside ConfigureCPL are only logged, so the managed service
            // steps below still run after a failed native step.
            if (!isUpgrade)
            {
                ConfigureCPL(loc.Get("InstallFaxserverCpl", "Configuring Fax Server..."), FaxServCpl_InstallSetup, null, trace);
                ConfigureCPL(loc.Get("InstallGatewayCpl", "Configuring Gateways..."), Gate_InstallSetup, null, trace);
                ConfigureCPL(loc.Get("InstallPrintQueueCpl", "Configuring Fax Server Print Queue..."), FaxServCpl_SetupQueue, null, trace);
            }
            else
            {
                // On upgrade the print queue setup runs before the fax server upgrade, the reverse
                // of the fresh-install order above.
                ConfigureCPL(loc.Get("InstallPrintQueueCpl", "Configuring Fax Server Print Queue..."), FaxServCpl_SetupQueue, null, trace);
                ConfigureCPL(loc.Get("UpgradeFaxserverCpl", "Upgrading Fax Server..."), null, FaxServCpl_UpgradeSetup, trace);
                ConfigureCPL(loc.Get("UpgradeGatewayCpl", "Upgrading Gateways..."), null, Gate_UpgradeSetup, trace);
            }

            // These three steps run for both install and upgrade. The first two each install or
            // upgrade a service plus its control panel. The third adds only a control panel, and
            // only on fresh install.
            ConfigureCapaSync(installFolder, serviceAccount, serviceAccountChanged, isUpgrade, trace);
            ConfigureRemoting(installFolder, serviceAccount, serviceAccountChanged, isUpgrade, trace);
            ConfigureEWSService(installFolder, serviceAccount, isUpgrade, trace);

            trace.Info(loc.Get("ConfigureServerServicesEnd", "Completed configuring server services."));
            // Reached only when no exception escaped, so the result is always true.
            return true;
        }

        /// <summary>
        /// Does nothing beyond the begin and end log lines when the tool is not present under
        /// installFolder\SNMP.
        /// </summary>
        public static void ConfigureSnmpServiceRestriction(string installFolder,  EzTrace traceLog)
        {
            traceLog.Info(loc.Get("ConfigureSNMPServiceRestriction", "Begin SNMP firewall update"));

            // Combine appends the relative path, so an installFolder of C:\Prog gives
            // C:\Prog\SNMP\SNMPFirewallTool.exe.
            string strPath = Path.Combine(installFolder, "SNMP\\SNMPFirewallTool.exe");
            if (File.Exists(strPath))
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                try
                {
                    traceLog.Verbose(string.Format("Calling  '{0}'", strPath));

                    // UseShellExecute must be false for RedirectStandardOutput to be allowed.
                    // Without it, Process.Start throws and the catch below logs the failure.
                    psi.CreateNoWindow = true;
                    psi.UseShellExecute = false;
                    psi.RedirectStandardOutput = true;
                    psi.FileName = strPath;

                    traceLog.Verbose(string.Format("Executing  '{0}' ", psi.FileName));
                    using (Process nativeApp = Process.Start(psi))
                    {
                        // ReadToEnd returns only when the tool closes its output, so this call
                        // blocks until the tool has finished writing.
                        using (StreamReader reader = nativeApp.StandardOutput)
                        {
                            string output = reader.ReadToEnd();
                            traceLog.Verbose(string.Format("SNMPFirewallTool result '{0}' ", output));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // psi is created outside the try so its FileName is still available here.
                    // Start and read errors are logged and the method carries on to the completion
                    // message.
                    traceLog.Error(string.Format("Failed to call SNMPFirewallTool with {0} '{1}' ", psi.FileName, ex.Message));
                }
            }

            traceLog.Info(loc.Get("ConfigurePrinterDriverEnd", "Completed SNMP firewall update"));
        }

        /// <summary>
        /// Picks the driver package folder that matches the machine architecture, then runs the
        /// packaged installer executable quietly. It is skipped entirely when that executable is
        /// absent.
        /// </summary>
        public static void ConfigurePrinterDriver(string installFolder, EzTrace traceLog)
        {
            traceLog.Info(loc.Get("ConfigurePrinterDriverBegin", "Begin installing HP 5200 PCL 5 Printer Driver"));

            // The comparison ignores case, so AMD64 or amd64 gives true. Any other value, or the
            // empty default when the registry value is missing, gives false and selects x86.
            bool isX64Arch = (string.Compare(RegistryUtil.GetValue<string>(@"\HKLM\System\CurrentControlSet\Control\Session Manager\Environment", "PROCESSOR_ARCHITECTURE", string.Empty), "AMD64", StringComparison.OrdinalIgnoreCase) == 0);
            string sharedFilesPrinterDirectory = Path.Combine(installFolder, "Shared Files\\HP 5200 Driver");
            // For example, with an installFolder of C:\Prog on an AMD64 machine, the source folder
            // is C:\Prog\Shared Files\HP 5200 Driver\x64.
            string zippedFilesPrinterDirectory = Path.Combine(sharedFilesPrinterDirectory, isX64Arch ? "x64" : "x86");

            string dpinstPath = Path.Combine(zippedFilesPrinterDirectory, "dpinst.exe");

            if (File.Exists(dpinstPath))
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                string dpinstPathCopy = Path.Combine(sharedFilesPrinterDirectory, "dpinst.exe");
                // The copy overwrites any earlier copy in the parent driver folder. It sits
                // outside the try, so a copy failure propagates to the caller instead of being
                // logged.
                File.Copy(dpinstPath, dpinstPathCopy, true);
                try
                {
                    traceLog.Verbose(string.Format("Calling  '{0}'", dpinstPathCopy));

                    psi.CreateNoWindow = true;
                    psi.UseShellExecute = false;
                    psi.RedirectStandardOutput = true;
                    psi.FileName = dpinstPathCopy;
                    // The executable run is the copy in the parent folder, not the one in the
                    // architecture subfolder, and /Q is passed to it as its only argument.
                    psi.Arguments = "/Q";

                    traceLog.Verbose(string.Format("Executing  '{0}' ", psi.FileName));
                    using (Process nativeApp = Process.Start(psi))
                    {
                        // As in the SNMP step, output is read to the end before the process object
                        // is disposed, and then logged at verbose level.
                        using (StreamReader reader = nativeApp.StandardOutput)
                        {
                            string output = reader.ReadToEnd();
                            traceLog.Verbose(string.Format("DPInst result '{0}' ", output));
                        }
                    }
                }
                catch (Exception ex)
                {
                    traceLog.Error(string.Format("Failed to call DPInst with {0} '{1}' ", psi.FileName, ex.Message));
                }
            }

            traceLog.Info(loc.Get("ConfigurePrinterDriverEnd", "Completed installing HP 5200 PCL 5 Printer Driver"));

        }


        /// <summary>
        /// The conversion service is configured whether or not local is set. The work control panel
        /// setup runs only when local is true.
        /// </summary>
        public static void ConfigureWorkserver(bool local, string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade, EzTrace trace)
        {
            trace.Info(loc.Get("ConfigureRemoteServerServicesBegin", "Begin configuring workserver services."));

            LoadLibrary("work_ctl.cpl", ref  m_work_ctlcpl, trace);

            // This call rethrows wrapped errors, so a failure here skips the work control panel
            // step below.
            ConfigureIsoConv(installFolder, serviceAccount, serviceAccountChanged, isUpgrade, trace);

            // The work module is loaded above even when local is false, so a missing module throws
            // before the conversion service step.
            if (local)
            {
                if (!isUpgrade)
                {
                    ConfigureCPL(loc.Get("InstallWorkCPL", "Configuring Work Servers..."), WorkCpl_InstallSetup, null, trace);
                }
                else
                {
                    ConfigureCPL(loc.Get("UpgradeWorkCPL", "Upgrading Work Servers..."), null, WorkCpl_UpgradeSetup, trace);
                }
            }
            trace.Info(loc.Get("ConfigureRemoteServerServicesEnd", "Completed configuring workserver services."));
        }

        /// <summary>
        /// This public overload wraps the private one with begin and end log lines.
        /// </summary>
        public static void ConfigureExchangeConnector(bool local, string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade, EzTrace trace)
        {
            trace.Info(loc.Get("ConfigureExchangeConnector", "Begin configuring Exchange connector service."));

            // The arguments are forwarded in the private overload's order, with trace placed
            // before serviceAccountChanged.
            ConfigureExchangeConnector(installFolder, serviceAccount,isUpgrade, trace, serviceAccountChanged);

            trace.Info(loc.Get("ConfigureExchangeConnector", "Completed configuring Exchange connector service."));
        }

        /// <summary>
        /// The registry key is deleted before the transports module is loaded, so it is gone even
        /// if loading then throws.
        /// </summary>
        public static void ConfigureDocTransport(string installFolder, bool isUpgrade, Version existingVersion, EzTrace trace)
        {
            //clean up RS' registry that causes problem the upgrade
            //remove this key in case it comes from old installation
            RegistryUtil.Delete(@"\HKLM\Software\WelleTec\DocTransport\Transports\DocPlus");

            // A missing transports module throws here, so neither the install nor the upgrade step
            // runs.
            LoadLibrary("transports.cpl", ref m_transportscpl, trace);

            if (!isUpgrade)
            {
                ConfigureCPL(loc.Get("InstallDoctransportCPL", "Configuring DocTransport..."), Transports_InstallSetup, null, trace);
            }
            else
            {
                // The upgrade goes through its own helper, which calls the upgrade entry point
                // directly with 1 and 0, the same values ConfigureCPL would pass.
                UpgradeTransportCPL(loc.Get("TransportsUpgradeSetup", "Upgrading DocTransport..."), trace);
            }

            trace.Info(loc.Get("InfoComplete", "Completed initializing control panels and services."));
        }

        static void ConfigureCapaSync(string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade, EzTrace trace)
        {
            InstallDotNetService(ProductInfo.Service.WelleTecCapaSync, installFolder, serviceAccount, serviceAccountChanged, true, trace, isUpgrade);
        }

        /// <summary>
        /// The conversion service is installed or upgraded with its control panel, and on upgrade
        /// three registry values are then repointed at the new executable location.
        /// </summary>
        static void ConfigureIsoConv(string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade, EzTrace trace)
        {
            InstallDotNetService(ProductInfo.Service.WelleTecIsoConv, installFolder, serviceAccount, serviceAccountChanged, true, trace, isUpgrade);

            if (isUpgrade)
            {
                ServiceInfo isoConvServiceInfo = new WelleTecServiceInfos().CreateServiceInstance(ProductInfo.Service.WelleTecIsoConv);

                //relink to v8.0+ path
                string pattern = "%welletec%\\".TrimEnd('\\');
                // The literal trims to %welletec%, and string.Replace is ordinal and
                // case-sensitive. For example, %welletec%\Bin\x.exe with C:\Prog becomes
                // C:\Prog\Bin\x.exe, because the backslash after the placeholder is kept from the
                // raw path.
                string newLocation = isoConvServiceInfo.ExeRaw.Replace(pattern, installFolder);

                // Each update happens only if that value already exists, so a missing service key
                // or control panel key is left missing.
                UpdateIsoConvRegistryEntry(@"\HKLM\System\CurrentControlSet\Services\RFIsoConv", "ImagePath", newLocation, trace);
                UpdateIsoConvRegistryEntry(@"\HKLM\SOFTWARE\WelleTec\ControlPanelHost\RFIsoConv", "Exe", newLocation, trace);
                UpdateIsoConvRegistryEntry(@"\HKLM\SOFTWARE\WelleTec\ControlPanelHost\RFIsoConv", "IconFile", newLocation, trace);
            }
        }


        static void ConfigureExchangeConnector(string installFolder, ServiceCredentials serviceAccount, bool isUpgrade, EzTrace trace, bool serviceAccountChanged)
        {
            trace.Info("Installing Exchange Service and control panel");
            InstallDotNetService(ProductInfo.Service.WelleTecExchConn, installFolder, serviceAccount, serviceAccountChanged, true, trace, isUpgrade);
        }

        public static void RemoveExchangeConnector(EzTrace trace)
        {
            trace.Info("Removing Exchange Service and control panel");
            new WelleTecServiceInfos().WelleTecExchConn.DeleteService();
        }

        /// <summary>
        /// Overwrites an existing value and logs the change, but never creates a value that is
        /// absent.
        /// </summary>
        static void UpdateIsoConvRegistryEntry(string key, string name, string serviceExe, EzTrace trace)
        {
            if (RegistryUtil.Exists(key, name))
            {
                RegistryUtil.SetValue(key, name, serviceExe);
                trace.Info(string.Format("WelleTec Conversion Engine upgrade: changed registry entry '{0}\\{1}' to '{2}'", key, name, serviceExe));
            }
        }

        static void ConfigureRemoting(string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade, EzTrace trace)
        {
            InstallDotNetService(ProductInfo.Service.WelleTecRpcServer, installFolder, serviceAccount, serviceAccountChanged, true, trace, isUpgrade);
        }

        /// <summary>
        /// No service is installed here, only the control panel, and only on fresh install.
        /// Upgrades leave the control panel as it is.
        /// </summary>
        static void ConfigureEWSService(string installFolder, ServiceCredentials serviceAccount, bool isUpgrade, EzTrace trace)
        {
            if (!isUpgrade)
            {
                InstallDotNetCPL(ProductInfo.Service.WelleTecEWSService, installFolder, trace);
            }
        }

        /// <summary>
        /// Deletes the connector's config file only during an upgrade. The method returns true
        /// whether the file was deleted, was absent or failed to delete.
        /// </summary>
        public static bool DeleteEWSConfigFile(string installFolder, bool isUpgrade, EzTrace trace)
        {
            if (isUpgrade)
            {
                trace.Info("Trying to delete the WelleTec EWS Connector configuration file");

                // Remove existing config file.
                string strPathEWSConnectorConfig = Path.Combine(installFolder, "EWS\\WelleTec.EWS.Connector.exe.config");
                try
                {
                    if (File.Exists(strPathEWSConnectorConfig))
                        File.Delete(strPathEWSConnectorConfig);
                }
                catch (Exception ex)
                {
                    // A delete failure is logged at info level and does not stop the install.
                    trace.Info("Failed to delete WelleTec EWS Connector configuration file " + ex);
                }
            }
            return true;
        }

        public static void RemoveEWSConnector(EzTrace trace)
        {
            trace.Info("Removing EWS Service and control panel");
            new WelleTecServiceInfos().WelleTecEWSService.DeleteService();
        }

        /// <summary>
        /// Unlike the other managed services in this class, this one is set up without a control
        /// panel, because false is passed for addControlPanel.
        /// </summary>
        public static void ConfigureSharepointBridge(string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade, EzTrace trace)
        {
            InstallDotNetService(ProductInfo.Service.WelleTecSharepointBridge, installFolder, serviceAccount, serviceAccountChanged, false, trace, isUpgrade);
        }

        /// <summary>
        /// Loads the alerting module first, which throws if it is missing, and then runs its
        /// install or upgrade entry point.
        /// </summary>
        public static void ConfigureAlerting(string WelleTecServerName, bool isUpgrade, EzTrace trace)
        {
            LoadLibrary("alert_ctl.cpl", ref m_alertcpl, trace);

            if (!isUpgrade)
            {
                ConfigureCPL(loc.Get("InstallAlertingCpl", "Configuring Alerting..."), AlertCpl_InstallSetup, null, trace);
            }
            else
            {
                ConfigureCPL(loc.Get("UpgradeAlertingCpl", "Upgrading Alerting..."), null, AlertCpl_UpgradeSetup, trace);
            }
        }

        /// <summary>
        /// The module is loaded even on fresh install, so a missing module throws there too. Only
        /// an upgrade calls into it.
        /// </summary>
        public static void ConfigureProduction(bool isUpgrade, EzTrace trace)
        {
            LoadLibrary("rfprod_ctl.cpl", ref m_prodcpl, trace);

            if (isUpgrade)
            {
                ConfigureCPL(loc.Get("UpgradeProductionCpl", "Upgrading Integration..."), null, ProductionCpl_UpgradeSetup, trace);
            }
        }

        public static void ConfigureSap(bool isUpgrade, EzTrace trace)
        {
            LoadLibrary("sapwiz.cpl", ref m_sapcpl, trace);

            if (isUpgrade)
            {
                ConfigureCPL(loc.Get("UpgradeSapCpl", "Upgrading SAP..."), null, SapCpl_UpgradeSetup, trace);
            }
        }
        /// <summary>
        /// The alerting service is deleted with no try, so any error from DeleteService reaches the
        /// caller.
        /// </summary>
        public static void RemoveAlerting(EzTrace trace)
        {
            WelleTecServiceInfos serviceProcesses = new WelleTecServiceInfos();

            serviceProcesses.WelleTecAlerting.DeleteService();
        }

        /// <summary>
        /// An install failure here is reported through errorMessage and only logged, so the caller
        /// does not see it.
        /// </summary>
        public static void ConfigureRPC(EzTrace trace)
        {
            WelleTecServiceInfos serviceProcesses = new WelleTecServiceInfos();

            string errorMessage = "";
            if (!serviceProcesses.WelleTecRPCServer.Install(ref errorMessage))
            {
                trace.Error("Failed to create RPC Service: " + errorMessage);
            }
        }
        public static void RemoveAutoReply(EzTrace trace)
        {
            WelleTecServiceInfos serviceProcesses = new WelleTecServiceInfos();

            serviceProcesses.WelleTecAutoReply.DeleteService();
        }
        public static void RemoveRPC(EzTrace trace)
        {
            new WelleTecServiceInfos().WelleTecRPCServer.DeleteService();
        }

        /// <summary>
        /// The three services are deleted in sequence with no try around them, so an exception from
        /// one leaves the later ones in place.
        /// </summary>
        public static void RemoveDocTransport(EzTrace trace)
        {
            WelleTecServiceInfos serviceProcesses = new WelleTecServiceInfos();

            serviceProcesses.WelleTecDocTransport.DeleteService();
            serviceProcesses.WelleTecDocTransportOem.DeleteService();
            serviceProcesses.CantataBostonHost.DeleteService();
        }

        public static void RemoveWorkserver(EzTrace trace)
        {
            WelleTecServiceInfos serviceProcesses = new WelleTecServiceInfos();

            // Only service instances that currently exist are enumerated. The first deletion
            // failure is wrapped and rethrown, which ends the loop and leaves any remaining
            // instances.
            foreach (ServiceInfo instance in serviceProcesses.GetAllServiceInstances(ProductInfo.Service.WelleTecWork).GetExistingServices())
            {
                try
                {
                    instance.DeleteService();
                }
                catch (Exception ex)
                {
                    // The original exception is kept as the inner exception; the outer one carries
                    // only the localized text.
                    throw new Exception(string.Format(loc.Get("RemoveWorkserver.Exception", "An error occurred reconfiguring the workserver service")), ex);
                }
            }
        }

        public static void RemoveSharepointAppConnector(EzTrace trace)
        {
            trace.Info("Removing SharepointApp Service and control panel");
            new WelleTecServiceInfos().WelleTecSharepointAppConnector.DeleteService();
        }

        /// <summary>
        /// Delegates to RegisterWorkserverCPL with register set to true; unregistering below passes
        /// false.
        /// </summary>
        public static void RegisterRemoteWorkserver(string welleTecServerName, string remoteServerName, EzTrace trace)
        {
            RegisterWorkserverCPL(true, welleTecServerName, remoteServerName, trace);
        }

        public static void UnregisterRemoteWorkserver(string welleTecServerName, string remoteServerName, EzTrace trace)
        {
            RegisterWorkserverCPL(false, welleTecServerName, remoteServerName, trace);
        }

        public static void RegisterDocTransport(string welleTecServerName, string remoteServerName, bool isRemoteDocTransport, string remoteImageFolder, string dtQueueServerName, string licensingServerName, EzTrace trace)
        {
            // Passes remove as false, so all three values are written, and the queue server value
            // is taken from dtQueueServerName.
            UpdateDocTransportRegistration(welleTecServerName, remoteServerName, isRemoteDocTransport, remoteImageFolder, dtQueueServerName, licensingServerName, false);
        }

        public static void UnregisterDocTransport(string welleTecServerName, string remoteServerName, bool isRemoteDocTransport, string installFolder, EzTrace trace)
        {
            // Passes remove as true, so only deletions run, and the installFolder and empty
            // strings passed here are never written.
            UpdateDocTransportRegistration(welleTecServerName, remoteServerName, isRemoteDocTransport, installFolder, string.Empty, string.Empty, true);
        }

        /// <summary>
        /// Sets or removes the same three DocTransport values together. imageFolder feeds both
        /// RemoteImage and RemoteBFT. The queue-server argument is written, while
        /// licensingServerName, remoteServerName, welleTecServerName and isRemoteDocTransport are
        /// not used here.
        /// </summary>
        static void UpdateDocTransportRegistration(string welleTecServerName, string remoteServerName, bool isRemoteDocTransport, string imageFolder, string dtQueServerName, string licensingServerName, bool remove)
        {
            // Each of the three values is handled by its own if/else on the same remove flag, so a
            // call always sets all three or removes all three.
            if (remove) RegistryUtil.Delete(@"\HKLM\Software\WelleTec\DocTransport", "RemoteImage");
            else RegistryUtil.SetValue(@"\HKLM\Software\WelleTec\DocTransport", "RemoteImage", imageFolder);

            if (remove) RegistryUtil.Delete(@"\HKLM\Software\WelleTec\DocTransport", "RemoteBFT");
            else RegistryUtil.SetValue(@"\HKLM\Software\WelleTec\DocTransport", "RemoteBFT", imageFolder);

            if (remove) RegistryUtil.Delete(@"\HKLM\Software\WelleTec\DocTransport", "QueueServer");
            else RegistryUtil.SetValue(@"\HKLM\Software\WelleTec\DocTransport", "QueueServer", dtQueServerName);
        }

        #region Utilities

        /// <summary>
        /// When both delegates are non-null, only the install one runs, and when both are null
        /// nothing happens. The native return value is discarded, and exceptions are logged but
        /// never rethrown.
        /// </summary>
        static void ConfigureCPL(string description, CplFunction cplFunction, CplUpgradeFunction cplUpgradeFunction, EzTrace trace)
        {
            try
            {
                // 1 is passed for iNoPrompt. The install path writes no log line of its own before
                // the call; only the upgrade path below does.
                if (cplFunction != null) cplFunction(1);
                else if (cplUpgradeFunction != null)
                {
                    trace.Info(loc.Get("ConfigureCPL", "Executing upgrade:") + description);
                    // 0 is passed for iNoCreateService on every upgrade made through this helper.
                    cplUpgradeFunction(1, 0);
                }
            }
            catch (Exception ex)
            {
                // The description is appended to the localized prefix, so the log reads, for
                // example, Failed to execute:Upgrading Gateways...
                trace.Error(loc.Get("FailedToExecute", "Failed to execute:") + description, ex);
            }
        }

        /// <summary>
        /// Calls the transports upgrade entry point directly with 1 and 0. Its return value is
        /// ignored, and failures are logged with the given description.
        /// </summary>
        static void UpgradeTransportCPL(string description, EzTrace trace)
        {
            try
            {
                // The transports module must already have been loaded by ConfigureDocTransport
                // before this call.
                Transports_UpgradeSetup(1, 0);
            }
            catch (Exception ex)
            {
                trace.Error(loc.Get("UpgradeTransportCPLFailed", "Failed to execute:") + description, ex);
            }
        }

        /// <summary>
        /// Loads the fax server's own Work_CTL.cpl over its WelleTec share before calling it. On
        /// registration the share path handed over is \\server\WelleTec. Failures are logged and
        /// not rethrown.
        /// </summary>
        static void RegisterWorkserverCPL(bool register, string welleTecServerName, string remoteServerName, EzTrace trace)
        {
            try
            {
                LoadServerWorkserverControlPanel(welleTecServerName, trace);
                if (register) AddRemoteWorkserver(welleTecServerName, remoteServerName, string.Format(@"\\{0}\WelleTec", welleTecServerName));
                else RemoveRemoteWorkservers(welleTecServerName, remoteServerName);
            }
            catch (Exception ex)
            {
                trace.Error(loc.Get("RegisterWorkserverCPLFailed", string.Format("Failed to {0} the remote Workserver", register ? "register" : "unregister")), ex);
            }
        }

        /// <summary>
        /// The result is written through the ref handle into the caller's static field, so each
        /// module handle stays in that field after the call. A zero handle throws, and a success is
        /// logged.
        /// </summary>
        static void LoadLibrary(string dllPath, ref IntPtr handle, EzTrace trace)
        {
            // The module is looked up by name through DllUtils, and a zero handle afterwards is
            // treated as a failure to find it.
            DllUtils.FindLibrary(dllPath, ref  handle);
            if (handle == IntPtr.Zero)
            {
                // This exception is not caught by any Configure method that calls LoadLibrary, so
                // it ends that whole configuration step.
                throw new Exception(string.Format(loc.Get("LoadLibraryFailed", "Failed to load library '{0}'."), dllPath));
            }
            trace.Info(string.Format(loc.Get("LoadLibrarySucceeded", "Loaded library '{0}'."), dllPath));
        }

        /// <summary>
        /// Builds a UNC path on the named server and loads the control panel from there. The handle
        /// is kept in a local variable, not a static field.
        /// </summary>
        static void LoadServerWorkserverControlPanel(string welleTecServerName, EzTrace trace)
        {
            // For example, a server named FAX01 gives \\FAX01\WelleTec\Shared Files\Work_CTL.cpl.
            string dllPath = string.Format(@"\\{0}\WelleTec\Shared Files\Work_CTL.cpl", welleTecServerName);
            IntPtr handle = IntPtr.Zero;
            // This uses DllUtils.LoadLibrary with a full path, while the LoadLibrary helper above
            // uses FindLibrary with a bare module name.
            DllUtils.LoadLibrary(dllPath, ref handle);
            if (handle == IntPtr.Zero)
            {
                throw new Exception(string.Format(loc.Get("LoadServerWorkserverCplFailed", "Failed to load workserver control panel '{0}' from server '{1}'."), dllPath, welleTecServerName));
            }
            trace.Info(string.Format(loc.Get("LoadServerWorkserverCplSucceeded", "Loaded workserver control panel '{0}' from server '{1}'."), dllPath, welleTecServerName));
        }

        /// <summary>
        /// Installs a managed service, or upgrades it when it both exists and isUpgrade is set, and
        /// then optionally adds its control panel. Every failure is rethrown as a wrapped
        /// exception, so callers stop at the first failing service.
        /// </summary>
        static void InstallDotNetService(ProductInfo.Service service, string installDir, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool addControlPanel, EzTrace trace, bool isUpgrade)
        {
            ServiceInfo instance = null;
            try
            {
                // A fresh service catalogue is built on every call, so no service lookup is shared
                // between calls.
                WelleTecServiceInfos serviceInfos = new WelleTecServiceInfos(string.Empty);
                instance = serviceInfos.CreateServiceInstance(service);

                //relink to v8.0+ path
                string pattern = "%welletec%\\".TrimEnd('\\');

                // The raw executable path has its placeholder replaced by installDir, using the
                // same ordinal, case-sensitive rewrite as in ConfigureIsoConv.
                string newLocation = instance.ExeRaw.Replace(pattern, installDir);

                ServiceLauncher launcher = new ServiceLauncher(instance.DisplayName, newLocation);

                // The non-short-circuit & means Exists() is evaluated even when isUpgrade is
                // false. An upgrade whose service is missing falls through to a fresh install, and
                // so does a fresh install over an existing service.
                if (instance.Exists() & isUpgrade)
                {
                    if (serviceAccountChanged)
                    {
                        // Credentials are applied on upgrade only when the account changed;
                        // otherwise the parameterless upgrade is used.
                        launcher.UpgradeService(serviceAccount.Auth, serviceAccount.UsernameResolved, serviceAccount.PasswordResolved);
                    }
                    else
                    {
                        launcher.UpgradeService();
                    }

                    trace.Info(string.Format(loc.Get("UpgradedDotNetService", "Upgraded .NET service '{0}'."), instance.DisplayName));
                }
                else
                {
                    // The install path always passes the account's authentication mode, resolved
                    // user name and resolved password.
                    launcher.InstallService(serviceAccount.Auth, serviceAccount.UsernameResolved, serviceAccount.PasswordResolved);
                    trace.Info(string.Format(loc.Get("InstalledDotNetService", "Installed .NET service '{0}'."), instance.DisplayName));
                }

                // The control panel is added only after the service step succeeded. A control
                // panel failure is wrapped a second time by the catch below.
                if (addControlPanel)
                {
                    InstallDotNetCPL(service, installDir, trace);
                }

            }
            catch (Exception ex)
            {
                // The exception names the service instance once it was created, and the enum value
                // before that. The message carries only the inner exception's message, while the
                // whole exception is kept as the inner exception.
                throw new Exception(string.Format(loc.Get("ErrorInstallingDotNetService", "Failed to install .NET service '{0}': {1}"),
                    instance != null ? instance.ToString() : service.ToString(),
                    ex.Message), ex);
            }
        }

        /// <summary>
        /// Resolves the service and rewrites its executable path the same way as
        /// InstallDotNetService, but only creates its control panel. Errors are rethrown wrapped.
        /// </summary>
        static void InstallDotNetCPL(ProductInfo.Service service, string installDir, EzTrace trace)
        {
            ServiceInfo instance = null;
            try
            {
                WelleTecServiceInfos serviceInfos = new WelleTecServiceInfos(string.Empty);
                instance = serviceInfos.CreateServiceInstance(service);

                //relink to v8.0+ path
                string pattern = "%welletec%\\".TrimEnd('\\');
                string newLocation = instance.ExeRaw.Replace(pattern, installDir);

                ServiceLauncher launcher = new ServiceLauncher(instance.DisplayName, newLocation);

                // The launcher is built from the display name and the rewritten path, and this is
                // the only operation called on it here.
                launcher.CreateControlPanel();
                trace.Info(string.Format(loc.Get("InstalledDotNetControlPanel", "Installed .NET control panel for '{0}'."), instance.DisplayName));

            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(loc.Get("ErrorInstallingDotNetControlPanel", "Failed to install .NET control panel for '{0}': {1}"),
                    instance != null ? instance.ToString() : service.ToString(),
                    ex.Message), ex);
            }
        }

        /// <summary>
        /// Uninstalls the service only if it currently exists, so removing a missing service is not
        /// an error. Errors from lookup or uninstall are rethrown wrapped.
        /// </summary>
        public static void UnInstallDotNetService(ProductInfo.Service service, string installDir, EzTrace trace)
        {
            ServiceInfo instance = null;
            try
            {
                WelleTecServiceInfos serviceInfos = new WelleTecServiceInfos(string.Empty);
                instance = serviceInfos.CreateServiceInstance(service);
                string pattern = "%welletec%\\".TrimEnd('\\');
                string newLocation = instance.ExeRaw.Replace(pattern, installDir);
                ServiceLauncher launcher = new ServiceLauncher(instance.DisplayName, newLocation);

                // When the service is absent, nothing is removed and nothing is logged.
                if (instance.Exists())
                {
                    // An empty string is passed as the launcher's uninstall argument.
                    launcher.UninstallService(string.Empty);
                    trace.Info(string.Format(loc.Get("UnInstallDOTNetService", "Uninstall .NET service '{0}'."), instance.DisplayName));
                }

            }
            catch (Exception ex)
            {
                // As in the install helpers, the exception names the instance when it exists, and
                // otherwise the enum value.
                throw new Exception(string.Format(loc.Get("ErrorUnInstallingDotNetService", "Failed to Uninstall .NET service '{0}': {1}"),
                    instance != null ? instance.ToString() : service.ToString(),
                    ex.Message), ex);
            }

        }
        #endregion
    }
}
