/*
 * Installs, upgrades and removes the server's Windows services and their control panels during
 * setup. Native control panel libraries are located through LoadLibrary, which stores each handle
 * in a static field and throws if the library cannot be found. Their exported setup entry points
 * are then called through ConfigureCPL with prompting suppressed, and those calls only log
 * failures. Managed services go through InstallDotNetService, InstallDotNetCPL and
 * UnInstallDotNetService, which replace the %welletec% token in a service's registered executable
 * path with the install folder and rethrow any failure wrapped with the service's name. Most
 * Configure methods pick an install or an upgrade branch from their isUpgrade flag, and registry
 * values for remote DocTransport and IsoConv settings are written or removed alongside.
 */
#region NameSpaces

using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.ServiceProcess;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Service;

#endregion

namespace WelleTec.Install
{
    /// <summary>
    /// Contains methods that configure the WelleTec Server services.
    /// </summary>
    [ComVisible(false)]
    public static class InstallServicesConfig
    {
        #region private Methods

        /// <summary>
        /// Runs the faxserver control panel installer.
        /// </summary>
        [DllImport(@"faxs_ctl.cpl", EntryPoint = "InstallSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int FaxServCpl_InstallSetup([In] int iNoPrompt);

        /// <summary>
        /// Runs the faxserver control panel upgrader.
        /// </summary>
        [DllImport(@"faxs_ctl.cpl", EntryPoint = "UpgradeSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int FaxServCpl_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);

        /// <summary>
        /// Runs the faxserver control panel queue setup
        /// </summary>
        [DllImport(@"faxs_ctl.cpl", EntryPoint = "SetupQueue", CallingConvention = CallingConvention.StdCall)]
        private static extern int FaxServCpl_SetupQueue([In] int iNoPrompt);

        /// <summary>
        /// Runs the workserver control panel installer.
        /// </summary>
        [DllImport(@"work_ctl.cpl", EntryPoint = "InstallSetup", CallingConvention = CallingConvention.StdCall)]
        private static extern int WorkCpl_InstallSetup([In] int iNoPrompt);

        /// <summary>
        /// Runs the workserver control panel upgrader.
        /// </summary>
        [DllImport(@"work_ctl.cpl", EntryPoint = "UpgradeSetup", CallingConvention = CallingConvention.StdCall)]
        private static extern int WorkCpl_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);

        /// <summary>
        /// Runs the gateway control panel installer.
        /// </summary>
        [DllImport(@"gate_ctl.cpl", EntryPoint = "InstSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int Gate_InstallSetup([In] int iNoPrompt);

        /// <summary>
        /// Runs the gateway control panel upgrader.
        /// </summary>
        [DllImport(@"gate_ctl.cpl", EntryPoint = "UpgrSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int Gate_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);

        /// <summary>
        /// Runs the transport control panel installer.
        /// </summary>
        [DllImport(@"transports.cpl", EntryPoint = "InstallItSetup", CallingConvention = CallingConvention.StdCall)]
        private static extern int Transports_InstallSetup([In] int iNoPrompt);

        /// <summary>
        /// Runs the transport control panel upgrader.
        /// </summary>
        [DllImport(@"transports.cpl", EntryPoint = "UpgradeItSetup", CallingConvention = CallingConvention.StdCall)]
        private static extern int Transports_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);

        /// <summary>
        /// Runs the board server control panel upgrader.
        /// </summary>
        [DllImport(@"bd_ctl.cpl", EntryPoint = "UpgrSetup", CallingConvention = CallingConvention.StdCall)]
        private static extern int BoardServer_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);

        /// <summary>
        /// Adds a remote workserver to the fax server.
        /// </summary>
        [DllImport(@"work_ctl.cpl")]
        private static extern int AddRemoteWorkserver([In] string faxServer, [In] string remoteServer, [In] string sharePath);

        /// <summary>
        /// Removes a remote workserver from the fax server.
        /// </summary>
        [DllImport(@"work_ctl.cpl")]
        private static extern int RemoveRemoteWorkservers([In] string faxServer, [In] string remoteServer);

        /// <summary>
        /// Runs the alerting services control panel installer.
        /// </summary>
        [DllImport(@"alert_ctl.cpl", EntryPoint = "InstallSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int AlertCpl_InstallSetup([In] int iNoPrompt);

        /// <summary>
        /// Runs the alerting services control panel upgrader.
        /// </summary>
        [DllImport(@"alert_ctl.cpl", EntryPoint = "UpgradeSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int AlertCpl_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);

        /// <summary>
        /// Runs the production (Integrations) control panel upgrader.
        /// </summary>
        [DllImport(@"rfprod_ctl.cpl", EntryPoint = "UpgradeSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int ProductionCpl_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);

        /// <summary>
        /// Runs the SAP control panel upgrader.
        /// </summary>
        [DllImport(@"sapwiz.cpl", EntryPoint = "UpgradeSet", CallingConvention = CallingConvention.StdCall)]
        private static extern int SapCpl_UpgradeSetup([In] int iNoPrompt, [In] int iNoCreateService);

        #endregion

        #region ComVisible Methods

        /// <summary>
        /// Configures the server services; installs control panels and complete settings.
        /// </summary>
        [ComVisible(false)]
        public static bool ConfigureServer(string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade, Version existingVersion,EzTrace trace)
        {
            trace.Info(s_loc.Get("ConfigureServerServicesBegin", "Begin configuring server services."));
            // LoadLibrary throws when the library cannot be found, and nothing here catches it, so
            // a missing faxs_ctl.cpl or gate_ctl.cpl ends the whole configuration before any
            // control panel entry point is called.
            LoadLibrary("faxs_ctl.cpl", ref m_hfaxs_ctlcpl, trace);
            LoadLibrary("gate_ctl.cpl", ref m_gate_ctlcpl, trace);
            // On a new install, fax server and gateway setup run before the print queue is set up;
            // on upgrade the queue setup runs first and the upgraders follow. Each call goes
            // through ConfigureCPL, which only logs failures, so a failing control panel does not
            // stop the next one.
            if (!isUpgrade) {
                #region ---> Install
                ConfigureCPL(s_loc.Get("InstallFaxserverCpl", "Configuring Fax Server..."), FaxServCpl_InstallSetup, null, trace);
                ConfigureCPL(s_loc.Get("InstallGatewayCpl", "Configuring Gateways..."), Gate_InstallSetup, null, trace);
                ConfigureCPL(s_loc.Get("InstallPrintQueueCpl", "Configuring Fax Server Print Queue..."), FaxServCpl_SetupQueue, null, trace);
                #endregion
            } else {
                #region ---> Upgrade
                // The same queue step that ends the install branch, passed as an install-style
                // function, so ConfigureCPL calls it with iNoPrompt 1 and writes no upgrade
                // message for it.
                ConfigureCPL(s_loc.Get("InstallPrintQueueCpl", "Configuring Fax Server Print Queue..."), FaxServCpl_SetupQueue, null, trace);
                ConfigureCPL(s_loc.Get("UpgradeFaxserverCpl", "Upgrading Fax Server..."), null, FaxServCpl_UpgradeSetup, trace);
                ConfigureCPL(s_loc.Get("UpgradeGatewayCpl", "Upgrading Gateways..."), null, Gate_UpgradeSetup, trace);
                #endregion
            }
            // CapaSync and Remoting rethrow any failure wrapped with the service name, so unlike
            // the control panel steps an error here ends the method with an exception; the EWS
            // step only adds a control panel, and only on a new install.
            ConfigureCapaSync(installFolder, serviceAccount, serviceAccountChanged, isUpgrade, trace);
            ConfigureRemoting(installFolder, serviceAccount, serviceAccountChanged, isUpgrade, trace);
            ConfigureEWSService(installFolder,serviceAccount, isUpgrade, trace);
            trace.Info(s_loc.Get("ConfigureServerServicesEnd", "Completed configuring server services."));
            // true is the only value returned; failures reach the caller as exceptions instead.
            return true;
        }

        /// <summary>
        /// Runs SNMPFirewallTool.exe to update the SNMP firewall settings.
        /// </summary>
        [ComVisible(false)]
        public static void ConfigureSnmpServiceRestriction(string installFolder, EzTrace traceLog)
        {
            // Apart from the two log lines, everything is skipped when SNMPFirewallTool.exe is not
            // present under installFolder\SNMP.
            traceLog.Info(s_loc.Get("ConfigureSNMPServiceRestriction", "Begin SNMP firewall update"));
            var filePath = Path.Combine(installFolder, @"SNMP\SNMPFirewallTool.exe");
            if (File.Exists(filePath))
            {
                // Declared outside the try so the catch block can still log the file name.
                var processInfo = new ProcessStartInfo();
                try
                {
                    traceLog.Verbose(string.Format("Calling  '{0}'", filePath));

                    processInfo.CreateNoWindow = true;
                    // UseShellExecute must be false for standard output to be redirected.
                    processInfo.UseShellExecute = false;
                    processInfo.RedirectStandardOutput = true;
                    processInfo.FileName = filePath;

                    traceLog.Verbose(string.Format("Executing  '{0}' ", processInfo.FileName));
                    using (var proc = Process.Start(processInfo))
                    {
                        using (var standardOut = proc.StandardOutput)
                        {
                            // Reading standard output to the end blocks until the tool closes it,
                            // so the method waits for the tool to finish; only its output is
                            // logged, and the exit code is not read.
                            var result = standardOut.ReadToEnd()  ;

                            traceLog.Verbose(string.Format("SNMPFirewallTool result '{0}' ", result));
                         
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure to start the tool or read its output is logged and swallowed, so
                    // the method returns normally.
                    traceLog.Error(string.Format("Failed to call SNMPFirewallTool with {0} '{1}' ", processInfo.FileName, e.Message));
                }
            }

            traceLog.Info(s_loc.Get("ConfigurePrinterDriverEnd", "Completed SNMP firewall update"));
        }
        /// <summary>
        /// Installs WelleTec Server printer driver.   
        /// </summary>
        [ComVisible(false)]
        public static void ConfigurePrinterDriver(string installFolder, EzTrace traceLog)
        {
            traceLog.Info(s_loc.Get("ConfigurePrinterDriverBegin", "Begin installing HP 5200 PCL 5 Printer Driver"));

            // The machine environment's PROCESSOR_ARCHITECTURE is compared case-insensitively with
            // AMD64: a value of "amd64" selects the x64 folder, while "x86", any other value or a
            // missing value (read as an empty string) selects x86.
            var bIs64BitOS = string.Compare(RegistryUtil.GetValue("\\HKLM\\System\\CurrentControlSet\\Control\\Session Manager\\Environment", "PROCESSOR_ARCHITECTURE", string.Empty), "AMD64", StringComparison.OrdinalIgnoreCase) == 0;
            var dirPath = Path.Combine(installFolder, @"Shared Files\HP 5200 Driver");
            var filePath = Path.Combine(dirPath, bIs64BitOS ? "x64" : "x86");
            // For installFolder C:\WelleTec on a 64-bit system this gives C:\WelleTec\Shared
            // Files\HP 5200 Driver\x64\dpinst.exe.
            filePath = Path.Combine(filePath, "dpinst.exe");
            if (File.Exists(filePath))
            {
                var processInfo = new ProcessStartInfo();
                // The chosen executable is copied one level up, overwriting any earlier copy, and
                // is run from the driver folder itself rather than from the architecture
                // subfolder. The copy is outside the try, so a copy failure propagates to the
                // caller.
                var destPath = Path.Combine(dirPath, "dpinst.exe");
                File.Copy(filePath, destPath, true);

                try
                {
                    traceLog.Verbose(string.Format("Calling  '{0}'", destPath));

                    processInfo.CreateNoWindow = true;
                    processInfo.UseShellExecute = false;
                    processInfo.RedirectStandardOutput = true;
                    processInfo.FileName = destPath;
                    processInfo.Arguments = "/Q";
 
                    traceLog.Verbose(string.Format("Executing  '{0}' ", processInfo.FileName));
                    using (var proc = Process.Start(processInfo))
                    {
                        using (var standardOut = proc.StandardOutput)
                        {
                            var result = standardOut.ReadToEnd();

                            traceLog.Verbose(string.Format("DPInst result '{0}' ", result));

                        }
                    }
                }
                catch (Exception e)
                {
                    // Failures to start the installer or read its output are only logged; the
                    // completion message is written either way.
                    traceLog.Error(string.Format("Failed to call DPInst with {0} '{1}' ", processInfo.FileName, e.Message));
                }
            } 
            
            traceLog.Info(s_loc.Get("ConfigurePrinterDriverEnd", "Completed installing HP 5200 PCL 5 Printer Driver"));
        }
       
        /// <summary>
        /// Configures the workserver services; installs control panels and complete settings.
        /// </summary>
        [ComVisible(false)]
        public static void ConfigureWorkserver(bool local, string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade,  EzTrace trace)
        {
            trace.Info(s_loc.Get("ConfigureRemoteServerServicesBegin", "Begin configuring workserver services."));
            // Throws if work_ctl.cpl cannot be found, before IsoConv is configured.
            LoadLibrary("work_ctl.cpl", ref m_work_ctlcpl, trace);
            // The IsoConv service is configured for local and remote workservers alike, and its
            // failures propagate. Only a local workserver also runs the work control panel's
            // install or upgrade entry point, whose failures are only logged.
            ConfigureIsoConv(installFolder, serviceAccount, serviceAccountChanged, isUpgrade, trace);
            if (local) {

                if (!isUpgrade) {
                    ConfigureCPL(s_loc.Get("InstallWorkCPL", "Configuring Work Servers..."), WorkCpl_InstallSetup, null, trace);
                } else {
                    ConfigureCPL(s_loc.Get("UpgradeWorkCPL", "Upgrading Work Servers..."), null, WorkCpl_UpgradeSetup, trace);
                }
            }
            trace.Info(s_loc.Get("ConfigureRemoteServerServicesEnd", "Completed configuring workserver services."));
        }

        /// <summary>
        /// Configures the exchange connector service; installs complete settings.
        /// </summary>
        [ComVisible(false)]
        public static void ConfigureExchangeConnector(bool local, string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade, EzTrace trace)
        {
            trace.Info(s_loc.Get("ConfigureExchangeConnector", "Begin configuring Exchange connector service."));
            // Delegates to the private overload, whose parameter list puts serviceAccountChanged
            // last rather than after serviceAccount.
            ConfigureExchangeConnector(installFolder, serviceAccount, isUpgrade, trace, serviceAccountChanged);
            trace.Info(s_loc.Get("ConfigureExchangeConnector", "Completed configuring Exchange connector service."));
        }

        /// <summary>
        /// Configures DocTransport
        /// </summary>
        [ComVisible(false)]
        public static void ConfigureDocTransport(string installFolder, bool isUpgrade, Version existingVersion, EzTrace trace)
        {

            // delete the DocPlus transport key if it exists.
            RegistryUtil.Delete(@"\HKLM\Software\WelleTec\DocTransport\Transports\DocPlus");

            // The DocPlus key is removed first, on install and upgrade alike; the library lookup
            // that follows throws if transports.cpl cannot be found.
            LoadLibrary("transports.cpl", ref m_transportscpl, trace);
            if (!isUpgrade) {
                ConfigureCPL(s_loc.Get("InstallDoctransportCPL", "Configuring DocTransport..."), Transports_InstallSetup, null, trace);
            } else {
                // The upgrade runs through UpgradeTransportCPL rather than ConfigureCPL, so no
                // "Executing upgrade" line is logged, but a failure is still only logged.
                UpgradeTransportCPL(s_loc.Get("TransportsUpgradeSetup", "Upgrading DocTransport..."), trace);
            }
            trace.Info(s_loc.Get("InfoComplete", "Completed initializing control panels and services."));
        }

        /// <summary>
        /// Configures the CapaSync service.
        /// </summary>
        private static void ConfigureCapaSync(string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade, EzTrace trace)
            => InstallDotNetService(ProductInfo.Service.CapaSync, installFolder, serviceAccount, serviceAccountChanged, true, trace, isUpgrade);

        /// <summary>
        /// Installs or upgrades the IsoConv .NET service with its control panel. On upgrade it also
        /// points the existing registry entries at the new executable path.
        /// </summary>
        private static void ConfigureIsoConv(string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade, EzTrace trace)
        {
            InstallDotNetService(ProductInfo.Service.IsoConv, installFolder, serviceAccount, serviceAccountChanged, true, trace, isUpgrade);

            if (isUpgrade) {
                // Instance 0 is the same instance that InstallDotNetService creates, so its ExeRaw
                // holds the same tokenised path.
                var serviceInfo = new WelleTecServiceInfos().CreateServiceInstance(ProductInfo.Service.IsoConv, 0);
                // This uses the same %welletec% token replacement as InstallDotNetService, so the
                // registry values match the path the service was just upgraded with.
                string PATH_REPLACE_TRIMMED = @"%welletec%\".TrimEnd('\\');
                var newPath = serviceInfo.ExeRaw.Replace(PATH_REPLACE_TRIMMED, installFolder);
                // UpdateIsoConvRegistryEntry only overwrites values that already exist, so a value
                // that is absent on this machine stays absent rather than being created.
                UpdateIsoConvRegistryEntry(@"\HKLM\System\CurrentControlSet\Services\RFIsoConv", "ImagePath", newPath, trace);
                UpdateIsoConvRegistryEntry(@"\HKLM\SOFTWARE\WelleTec\ControlPanelHost\RFIsoConv", "Exe", newPath, trace);
                UpdateIsoConvRegistryEntry(@"\HKLM\SOFTWARE\WelleTec\ControlPanelHost\RFIsoConv", "IconFile", newPath, trace);
            }
        }

        /// <summary>
        /// Installs or upgrades the ExchangeConnector service and adds its control panel; errors
        /// are rethrown wrapped by InstallDotNetService.
        /// </summary>
        private static void ConfigureExchangeConnector(string installFolder, ServiceCredentials serviceAccount, bool isUpgrade, EzTrace trace, bool serviceAccountChanged)
        {
            trace.Info("Installing Exchange Service and control panel");
            InstallDotNetService(ProductInfo.Service.ExchangeConnector, installFolder, serviceAccount, serviceAccountChanged, true, trace, isUpgrade);

        }


        /// <summary>
        /// Removes the Exchange connector service.
        /// </summary>
        [ComVisible(false)]
        public static void RemoveExchangeConnector(EzTrace trace)
        {
            trace.Info("Removing Exchange Service and control panel");
            // A fresh WelleTecServiceInfos is built for each removal, and nothing is kept between
            // calls. An exception from DeleteService is not caught here.
            var serviceInfos = new WelleTecServiceInfos();
            serviceInfos.WelleTecExchConn.DeleteService();
        }

        /// <summary>
        /// It updates IsoConv registry entries ImagePath,Exe,IconFile for service  
        /// SOFTWARE\WelleTec\ControlPanelHost\RFIsoConv 
        /// SYSTEM\CurrentControlSet\Services\RFIsoConv
        /// </summary> 
        private static void UpdateIsoConvRegistryEntry(string key, string name, string serviceExe, EzTrace trace)
        {
            // Writes only when the value is already present, then logs the key, the value name and
            // the new path.
            if (RegistryUtil.Exists(key, name)) {
                RegistryUtil.SetValue(key, name, serviceExe);
                trace.Info($"WelleTec Conversion Engine upgrade: changed registry entry '{key}\\{name}' to '{serviceExe}'");
            }
        }

        /// <summary>
        /// Configures the Remoting service.
        /// </summary> 
        private static void ConfigureRemoting(string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade, EzTrace trace)
        {
            // Remoting service, with its control panel; when an existing service is upgraded, the
            // account is passed in only if serviceAccountChanged is set.
            InstallDotNetService(ProductInfo.Service.Remoting, installFolder, serviceAccount, serviceAccountChanged, true, trace, isUpgrade);

        }


        /// <summary>
        /// Adds the EWS Service control panel on a new install.
        /// </summary> 
        private static void ConfigureEWSService(string installFolder, ServiceCredentials serviceAccount, bool isUpgrade, EzTrace trace)
        {

            // Only a new install adds the EWS control panel; an upgrade leaves the existing one as
            // it is, and no service is created here.
            if (!isUpgrade)
            {
                InstallDotNetCPL(ProductInfo.Service.EWSService, installFolder, trace);
            }
        }
        /// <summary>
        /// Deletes the WelleTec.EWS.Connector.exe.config file on upgrade.
        /// </summary> 
        /// <param name="installFolder"></param>
        /// <param name="isUpgrade"></param>
        /// <param name="trace"></param>
        /// <returns></returns>
        [ComVisible(false)]
        public static bool DeleteEWSConfigFile(string installFolder, bool isUpgrade, EzTrace trace)
        {

            // Calls that are not upgrades do nothing and still return true.
            if (isUpgrade)
            {
                trace.Info("Trying to delete the WelleTec EWS Connector configuration file");
                // Despite its name, this variable holds the full file path:
                // installFolder\EWS\WelleTec.EWS.Connector.exe.config.
                var configFolder = Path.Combine(installFolder, "EWS", "WelleTec.EWS.Connector.exe.config");
                try
                {
                    // A missing file is not an error; a failed delete is logged at Info level and
                    // swallowed, so the method returns true in every case.
                    if (File.Exists(configFolder))
                    {
                        File.Delete(configFolder);
                    }
                }

                catch (Exception e)
                {
                    trace.Info("Failed to delete WelleTec EWS Connector configuration file " + e);
                }
            }

            return true;
        }

        /// <summary>
        /// Deletes the EWS service through a new WelleTecServiceInfos; any exception from
        /// DeleteService reaches the caller.
        /// </summary>
        [ComVisible(false)]
        public static void RemoveEWSConnector(EzTrace trace)
        {
            trace.Info("Removing EWS Service and control panel");
            var serviceInfos = new WelleTecServiceInfos();
            serviceInfos.WelleTecEWSService.DeleteService();
        }

        /// <summary>
        /// Follows the same path as the other service setups, except that addControlPanel is false,
        /// so no control panel is created for the SharepointApp service.
        /// </summary>
        [ComVisible(false)]
        public static void ConfigureSharepointBridge(string installFolder, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool isUpgrade, EzTrace trace)
            => InstallDotNetService(ProductInfo.Service.SharepointApp, installFolder, serviceAccount, serviceAccountChanged, false, trace, isUpgrade);

        /// <summary>
        /// Locates alert_ctl.cpl, throwing if it is missing, then runs the alerting control panel's
        /// install or upgrade entry point, whose failures are only logged.
        /// </summary>
        [ComVisible(false)]
        public static void ConfigureAlerting(string WelleTecServerName, bool isUpgrade, EzTrace trace)
        {

            LoadLibrary("alert_ctl.cpl", ref m_alertcpl, trace);
            if (!isUpgrade) {
                ConfigureCPL(s_loc.Get("InstallAlertingCpl", "Configuring Alerting..."), AlertCpl_InstallSetup, null, trace);
            } else {
                ConfigureCPL(s_loc.Get("UpgradeAlertingCpl", "Upgrading Alerting..."), null, AlertCpl_UpgradeSetup, trace);
            }
        }

        /// <summary>
        /// The library is looked up on every call, so a missing rfprod_ctl.cpl throws even on a new
        /// install, where nothing else happens; only an upgrade runs the upgrader.
        /// </summary>
        [ComVisible(false)]
        public static void ConfigureProduction(bool isUpgrade, EzTrace trace)
        {
            LoadLibrary("rfprod_ctl.cpl", ref m_prodcpl, trace);
            if (isUpgrade) {
                ConfigureCPL(s_loc.Get("UpgradeProductionCpl", "Upgrading Integration..."), null, ProductionCpl_UpgradeSetup, trace);
            }

        }

        /// <summary>
        /// Same pattern as ConfigureProduction, for sapwiz.cpl: always located, and called only on
        /// upgrade.
        /// </summary>
        [ComVisible(false)]
        public static void ConfigureSap(bool isUpgrade, EzTrace trace)
        {
            LoadLibrary("sapwiz.cpl", ref m_sapcpl, trace);
            if (isUpgrade)
            {
                ConfigureCPL(s_loc.Get("UpgradeSapCpl", "Upgrading SAP..."), null, SapCpl_UpgradeSetup, trace);
            }
        }


        /// <summary>
        /// Removes the alerting service.
        /// </summary>
        /// <param name="traceLog"></param>
        [ComVisible(false)]
        public static void RemoveAlerting(EzTrace traceLog)
        {
            
            // Deletes the alerting service; nothing is written to traceLog.
            var serviceInfos = new WelleTecServiceInfos();
            serviceInfos.WelleTecAlerting.DeleteService() ;

        }



        /// <summary>
        /// Install reports failure through its return value and fills errDesc, which is logged as
        /// an error without throwing.
        /// </summary>
        [ComVisible(false)]
        public static void ConfigureRPC(EzTrace trace)
        {
            string errDesc = "";
            var serviceInfos = new WelleTecServiceInfos();
            if (!serviceInfos.WelleTecRPCServer.Install(ref errDesc)) {
                trace.Error("Failed to create RPC Service: " + errDesc);
            }
        }

        /// <summary>
        /// Deletes the auto reply service; nothing is logged.
        /// </summary>
        [ComVisible(false)]
        public static void RemoveAutoReply(EzTrace trace)
        {
            var serviceInfos = new WelleTecServiceInfos();
            serviceInfos.WelleTecAutoReply.DeleteService();
        }


        /// <summary>
        /// Deletes the RPC server service; nothing is logged.
        /// </summary>
        [ComVisible(false)]
        public static void RemoveRPC(EzTrace trace)
        {
            var serviceInfos = new WelleTecServiceInfos();
            serviceInfos.WelleTecRPCServer.DeleteService();
        }

        [ComVisible(false)]
        public static void RemoveDocTransport(EzTrace trace)
        {
            var serviceInfos = new WelleTecServiceInfos();

            // The three DocTransport-related services are deleted one after another, in the order
            // shown.
            serviceInfos.WelleTecDocTransport.DeleteService();

            serviceInfos.WelleTecDocTransportOem.DeleteService();
            serviceInfos.CantataBostonHost.DeleteService();

        }

        [ComVisible(false)]
        public static void RemoveWorkserver(EzTrace trace)
        {
            var serviceInfos = new WelleTecServiceInfos();
            // Every existing instance of the Work service is deleted, not only instance 0.
            var w = serviceInfos.GetAllServiceInstances(ProductInfo.Service.Work);
            var existing = w.GetExistingServices();

            foreach (ServiceInfo serviceInfo in existing) {

                try {
                    // The first failing deletion ends the loop with a wrapped exception; instances
                    // deleted before it stay deleted, and later ones are not attempted.
                    serviceInfo.DeleteService();
                } catch (Exception e) {
                    // Wrap the exception in a generic one now we can be more specific with logging when this fails.
                    throw new Exception(string.Format(s_loc.Get("RemoveWorkserver.Exception", "An error occurred reconfiguring the workserver service")), e);
                }

            }

        }

        [ComVisible(false)]
        public static void RemoveSharepointAppConnector(EzTrace trace)
        {
            // Deletes the SharepointApp connector service.
            trace.Info("Removing SharepointApp Service and control panel");
            var serviceInfos = new WelleTecServiceInfos();
            serviceInfos.WelleTecSharepointAppConnector.DeleteService();
        }

        /// <summary>
        /// Registers a remote Workserver with the server.
        /// </summary>
        [ComVisible(false)]
        public static void RegisterRemoteWorkserver(string welleTecServerName, string remoteServerName, EzTrace trace)
            => RegisterWorkserverCPL(true, welleTecServerName, remoteServerName, trace);

        /// <summary>
        /// Unregisters a remote Workserver with the server.
        /// </summary>
        [ComVisible(false)]
        public static void UnregisterRemoteWorkserver(string welleTecServerName, string remoteServerName, EzTrace trace)
            => RegisterWorkserverCPL(false, welleTecServerName, remoteServerName, trace);

        /// <summary>
        /// Registers a remote docTransport with the server.  
        /// </summary>
        [ComVisible(false)]
        public static void RegisterDocTransport(string welleTecServerName, string remoteServerName, bool isRemoteDocTransport, string remoteImageFolder, string dtQueueServerName, string licensingServerName, EzTrace trace)
        {
            // Registering writes RemoteImage and RemoteBFT, both from remoteImageFolder, and
            // QueueServer from dtQueueServerName.
            UpdateDocTransportRegistration(welleTecServerName, remoteServerName, isRemoteDocTransport, remoteImageFolder, dtQueueServerName, licensingServerName, false);
        }


        /// <summary>
        /// Unregisters a remote docTransport with the server.
        /// </summary>
        [ComVisible(false)]
        public static void UnregisterDocTransport(string welleTecServerName, string remoteServerName, bool isRemoteDocTransport, string installFolder, EzTrace trace)
        {
            // Removal deletes the same three values; the remove branch does not read the folder or
            // the two empty strings.
            UpdateDocTransportRegistration(welleTecServerName, remoteServerName, isRemoteDocTransport, installFolder, string.Empty, string.Empty, true);
        }

        #endregion


        #region private Methods

        /// <summary>
        /// Each of the three values under HKLM\Software\WelleTec\DocTransport is either deleted
        /// (remove true) or set; with remove false, RemoteImage and RemoteBFT both receive
        /// imageFolder.
        /// </summary>
        private static void UpdateDocTransportRegistration(string welleTecServerName, string remoteServerName, bool isRemoteDocTransport, string imageFolder, string dtQueServerName, string licensingServerName, bool remove)
        {
            if (remove) {
                RegistryUtil.Delete(@"\HKLM\Software\WelleTec\DocTransport", "RemoteImage");
            } else {
                RegistryUtil.SetValue(@"\HKLM\Software\WelleTec\DocTransport", "RemoteImage", imageFolder);
            }

            if (remove) {
                RegistryUtil.Delete(@"\HKLM\Software\WelleTec\DocTransport", "RemoteBFT");
            } else {
                RegistryUtil.SetValue(@"\HKLM\Software\WelleTec\DocTransport", "RemoteBFT", imageFolder);
            }
			
			if (remove) {
                RegistryUtil.Delete(@"\HKLM\Software\WelleTec\DocTransport", "QueueServer");
            } else {
                RegistryUtil.SetValue(@"\HKLM\Software\WelleTec\DocTransport", "QueueServer", dtQueServerName);
            }
        }

        /// <summary>
        /// Configures a control panel.
        /// </summary>
        private static void ConfigureCPL(string description, CplFunction cplFunction, CplUpgradeFunction cplUpgradeFunction, EzTrace trace)
        {
            // Install takes precedence: when cplFunction is set, the upgrade function is ignored,
            // and when both are null nothing runs. Install entry points get iNoPrompt 1; upgraders
            // get iNoPrompt 1 and iNoCreateService 0. Only an exception counts as failure, since
            // the returned int is not examined.
            try {
                if (cplFunction != null) {
                    cplFunction(1);
                } else {
                    if (cplUpgradeFunction != null) {
                        // Only upgrade calls log an "Executing upgrade" line beforehand; install
                        // calls run without one.
                        trace.Info(s_loc.Get("ConfigureCPL", "Executing upgrade:") + description);
                        cplUpgradeFunction(1, 0);
                    }
                }
            } catch (Exception e) {
                // Catching here means errors such as a missing entry point are logged, and the
                // caller carries on with its next step.
                trace.Error(s_loc.Get("FailedToExecute", "Failed to execute:") + description, e);
            }
        }

        private static void UpgradeTransportCPL(string description, EzTrace trace)
        {
            try {
                // Same arguments as ConfigureCPL's upgrade call: no prompt, and iNoCreateService
                // 0.
                Transports_UpgradeSetup(1, 0);
            } catch (Exception e) {
                trace.Error(s_loc.Get("UpgradeTransportCPLFailed", "Failed to execute:") + description, e);
            }
        }

        /// <summary>
        /// Registers or unregisters a remote Workserver CPL with the server.
        /// </summary>
        private static void RegisterWorkserverCPL(bool register, string welleTecServerName, string remoteServerName, EzTrace trace)
        {
            // Everything, including a failure to load the control panel from the server share, is
            // caught and logged, so callers never see an exception from this method.
            string WelleTecPath;
            try {
                // Load the Workserver control panel so the server services are uploaded from this computer
                LoadServerWorkserverControlPanel(welleTecServerName, trace);

                // Register the remote Workserver
                WelleTecPath = "\\\\" + welleTecServerName + "\\WelleTec";
                // For server FAXSRV, the share path passed to AddRemoteWorkserver is
                // \\FAXSRV\WelleTec; unregistering passes only the two server names.
                if (register) {
                    AddRemoteWorkserver(welleTecServerName, remoteServerName, WelleTecPath);
                } else {
                    RemoveRemoteWorkservers(welleTecServerName, remoteServerName);
                }
            } catch (Exception e) {
                trace.Error(s_loc.Get("RegisterWorkserverCPLFailed", $"Failed to {(register ? "register" : "unregister")} the remote Workserver"), e);
            }
        }

        /// <summary>
        /// Loads the specified library.
        /// </summary>
        private static void LoadLibrary(string dllPath, ref IntPtr handle, EzTrace trace)
        {
            // The handle is passed by reference into one of the static fields, so the result
            // outlives this call; a zero handle after the lookup means the library was not found.
            DllUtils.FindLibrary(dllPath, ref handle);
            if (handle == IntPtr.Zero) {
                // Unlike the control panel calls, this failure is thrown, so callers stop before
                // calling into a library that could not be found.
                throw new Exception(string.Format(s_loc.Get("LoadLibraryFailed", "Failed to load library '{0}'."), dllPath));
            }
            trace.Info(string.Format(s_loc.Get("LoadLibrarySucceeded", "Loaded library '{0}'."), dllPath));
        }

        /// <summary>
        /// Loads the Workserver control panel from the WelleTec server.
        /// </summary>
        private static void LoadServerWorkserverControlPanel(string welleTecServerName, EzTrace trace)
        {
            // With welleTecServerName "FAXSRV" this becomes \\FAXSRV\WelleTec\Shared
            // Files\Work_CTL.cpl. The control panel is taken from the server share, not from the
            // local install.
            var workCtlUncPath = string.Format(@"\\{0}\WelleTec\Shared Files\Work_CTL.cpl", welleTecServerName);
            // The handle is local and is not freed, so the library stays loaded in the process
            // after this method returns.
            var handle = IntPtr.Zero;
            DllUtils.LoadLibrary(workCtlUncPath, ref handle);
            if (handle == IntPtr.Zero) {
                throw new Exception(string.Format(s_loc.Get("LoadServerWorkserverCplFailed", "Failed to load workserver control panel '{0}' from server '{1}'."), workCtlUncPath, welleTecServerName));
            }
            trace.Info(string.Format(s_loc.Get("LoadServerWorkserverCplSucceeded", "Loaded workserver control panel '{0}' from server '{1}'."), workCtlUncPath, welleTecServerName));
        }

        #endregion
        #region private Methods

        /// <summary>
        /// Upgrades in place only when isUpgrade is set and the service already exists; in every
        /// other case the service is installed with the given account. serviceAccountChanged
        /// matters only on upgrade, where it decides whether the account is passed in.
        /// </summary>
        private static void InstallDotNetService(ProductInfo.Service service, string installDir, ServiceCredentials serviceAccount, bool serviceAccountChanged, bool addControlPanel, EzTrace trace, bool isUpgrade)
        {
            ServiceInfo serviceInfo = null;
            try {
                var serviceInfos = new WelleTecServiceInfos(string.Empty);
                serviceInfo = serviceInfos.CreateServiceInstance(service, 0);
                // Trimming the backslash leaves "%welletec%". For example, an ExeRaw of
                // "%welletec%\bin\svc.exe" with installDir "D:\WelleTec" becomes
                // "D:\WelleTec\bin\svc.exe". Replace is ordinal and case-sensitive, so any other
                // casing of the token is left unchanged.
                string PATH_REPLACE_TRIMMED = @"%welletec%\".TrimEnd('\\');
                var newPath = serviceInfo.ExeRaw.Replace(PATH_REPLACE_TRIMMED, installDir);
                var launcher = new ServiceLauncher(serviceInfo.DisplayName, newPath);
                // The single & also evaluates Exists() when isUpgrade is false; the outcome is the
                // same as with &&.
                if (serviceInfo.Exists() & isUpgrade) {
                    if (serviceAccountChanged) {
                        launcher.UpgradeService(serviceAccount.Auth, serviceAccount.UsernameResolved, serviceAccount.PasswordResolved);
                    } else {
                        launcher.UpgradeService();
                    }
                    trace.Info(string.Format(s_loc.Get("UpgradedDotNetService", "Upgraded .NET service '{0}'."), serviceInfo.DisplayName));
                } else {
                    // An upgrade of a service that does not exist yet also lands here and installs
                    // it with the supplied credentials.
                    launcher.InstallService(serviceAccount.Auth, serviceAccount.UsernameResolved, serviceAccount.PasswordResolved, null, null);
                    trace.Info(string.Format(s_loc.Get("InstalledDotNetService", "Installed .NET service '{0}'."), serviceInfo.DisplayName));
                }

                if (addControlPanel) {
                    // The control panel is created only after the service step succeeds; any
                    // failure skips it and goes to the catch.
                    InstallDotNetCPL(service, installDir, trace);
                }
            } catch (Exception exc) {
                // The wrapped message names the service by its ServiceInfo when one was created,
                // otherwise by the enum value, and keeps the original exception as the inner one.
                throw new Exception(string.Format(s_loc.Get("ErrorInstallingDotNetService", "Failed to install .NET service '{0}': {1}"), serviceInfo != null ? serviceInfo.ToString() : service.ToString(), exc.Message), exc);
            }
        }


        /// <summary>
        /// Creates only the control panel, using the same instance 0 and path substitution as
        /// InstallDotNetService; errors are rethrown wrapped with the service name.
        /// </summary>
        private static void InstallDotNetCPL(ProductInfo.Service service, string installDir, EzTrace trace)
        {
            ServiceInfo serviceInfo = null;
            try {
                var serviceInfos = new WelleTecServiceInfos(string.Empty);
                serviceInfo = serviceInfos.CreateServiceInstance(service, 0);
                string PATH_REPLACE_TRIMMED = @"%welletec%\".TrimEnd('\\');
                var newPath = serviceInfo.ExeRaw.Replace(PATH_REPLACE_TRIMMED, installDir);
                var launcher = new ServiceLauncher(serviceInfo.DisplayName, newPath);
                launcher.CreateControlPanel(null);
                trace.Info(string.Format(s_loc.Get("InstalledDotNetControlPanel", "Installed .NET control panel for '{0}'."), serviceInfo.DisplayName));
            } catch (Exception exc) {
                throw new Exception(string.Format(s_loc.Get("ErrorInstallingDotNetControlPanel", "Failed to install .NET control panel for '{0}': {1}"), serviceInfo != null ? serviceInfo.ToString() : service.ToString(), exc.Message), exc);
            }
        }

        /// <summary>
        /// Uninstalls service instance 0 if it exists; a missing service is not an error, and
        /// nothing is logged for it. Other failures are rethrown wrapped with the service name.
        /// </summary>
        [ComVisible(false)]
        public static void UnInstallDotNetService(ProductInfo.Service service, string installDir, EzTrace trace)
        {
            ServiceInfo serviceInfo = null;
            try {
                var serviceInfos = new WelleTecServiceInfos(string.Empty);
                serviceInfo = serviceInfos.CreateServiceInstance(service, 0);
                string PATH_REPLACE_TRIMMED = @"%welletec%\".TrimEnd('\\');
                var newPath = serviceInfo.ExeRaw.Replace(PATH_REPLACE_TRIMMED, installDir);
                var launcher = new ServiceLauncher(serviceInfo.DisplayName, newPath);
                if (serviceInfo.Exists()) {
                    launcher.UninstallService(string.Empty);
                    trace.Info(string.Format(s_loc.Get("UnInstallDOTNetService", "Uninstall .NET service '{0}'."), serviceInfo.DisplayName));
                }
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format(s_loc.Get("ErrorUnInstallingDotNetService", "Failed to Uninstall .NET service '{0}': {1}"), serviceInfo != null ? serviceInfo.ToString() : service.ToString(), exc.Message), exc);
            }
        }

        #endregion
        #region private Variables

        /// <summary>
        /// Each user-facing message is looked up here by key, with its English text passed
        /// alongside.
        /// </summary>
        private static readonly Localizer s_loc = new Localizer();
        /// <summary>
        /// Module handles for the native control panels, one per library, each set by LoadLibrary
        /// before that library's entry points are called; nothing in this class frees them.
        /// </summary>
        private static IntPtr m_hfaxs_ctlcpl = IntPtr.Zero;
        private static IntPtr m_work_ctlcpl = IntPtr.Zero;
        private static IntPtr m_gate_ctlcpl = IntPtr.Zero;
        private static IntPtr m_transportscpl = IntPtr.Zero;
        private static IntPtr m_alertcpl = IntPtr.Zero;
        private static IntPtr m_prodcpl = IntPtr.Zero;
        private static IntPtr m_sapcpl = IntPtr.Zero;

        #endregion

        #region function declarations

        /// <summary>
        /// Matches the install entry points' signature, so they can be passed to ConfigureCPL as
        /// method groups.
        /// </summary>
        private delegate int CplFunction(int iNoPrompt);

        /// <summary>
        /// Matches the upgrade entry points, which also take iNoCreateService.
        /// </summary>
        private delegate int CplUpgradeFunction(int iNoPrompt, int iNoCreateService);

        #endregion
    }
}
