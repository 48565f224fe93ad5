/*
 * Wraps one Windows service, on the local machine or on the computer in Computer, as a process
 * entry that can be refreshed, started, stopped, installed, uninstalled, given new credentials and
 * deleted. Instance methods build a ServiceController from Computer and the descriptor name, copy
 * its state into Status, and drive start or stop through one shared polling loop bounded by a
 * deadline. Install and uninstall go through a TransactedInstaller, while the static helpers call
 * the Service Control Manager directly through advapi32 handles. Refresh, Start and Stop lock the
 * instance, and Stop records the prior state so that a later restoring Start can skip a service
 * that was not running.
 */
namespace WelleTec.Tools.Configuration
{
    using Fax.Machine;
    using WelleTec.Tools.Credentials;
    using WelleTec.Tools.Diagnostics;
    using WelleTec.Tools.Processes;
    using WelleTec.Tools.Registry;
    using WelleTec.Tools.Service;
    using WelleTec.Tools.Text;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;
    using System.Threading;

    [Serializable]
    public class ServiceInfo : ProcessInfo
    {
        /// <summary>
        /// Names of services this one depends on, handed to the installer as ServicesDependedOn;
        /// within this class it is only read, by AddRemoveService.
        /// </summary>
        protected string[] depends;
        /// <summary>
        /// Target machine; null or empty means the local machine, which GetServiceController maps
        /// to ".". Although readonly, the constructor may replace it with a value read from the
        /// registry.
        /// </summary>
        public readonly string Computer;
        /// <summary>
        /// Combined with Computer and the service type to build RegKey.
        /// </summary>
        public int Instance;
        /// <summary>
        /// Full access to the Service Control Manager; the helpers below also pass it as the access
        /// mask when opening a single service.
        /// </summary>
        private const int SC_MANAGER_ALL_ACCESS = 0xf003f;
        private const int SERVICE_CONFIG_DESCRIPTION = 1;
        /// <summary>
        /// Service type passed to CreateService: the service runs in a process of its own.
        /// </summary>
        private const int SERVICE_WIN32_OWN_PROCESS = 0x10;

        /// <summary>
        /// The descriptor is copied through ProcessDescriptor.CreateService before the base class
        /// receives it.
        /// </summary>
        public ServiceInfo(ProcessDescriptor desc, int instance, string computer) : base(ProcessDescriptor.CreateService(desc.Exe, desc.Display, desc.Publisher, desc.Name, desc.StartOrder, desc.StopOrder, desc.Service, desc.MaxInstances, desc.StartMode, desc.Description, desc.RemoteRegValueName))
        {
            this.Computer = computer;
            this.Instance = instance;
            // RegKey is built from the Computer assigned above, so the lookup reads the registry
            // of the passed-in computer. The value found there replaces Computer; if it is absent,
            // the passed-in computer stays as the default.
            if (!string.IsNullOrEmpty(desc.RemoteRegValueName))
            {
                this.Computer = RegistryUtil.GetValue<string>(this.RegKey, desc.RemoteRegValueName, this.Computer);
            }
        }

        /// <summary>
        /// Handles returned by the manager and service entry points are released with
        /// CloseServiceHandle.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint="OpenSCManager", SetLastError=true)]
        private static extern nint OpenSCManager(string lpMachineName, string lpDatabaseName, int dwDesiredAccess);
        [DllImport("advapi32.dll", EntryPoint="OpenService", SetLastError=true)]
        private static extern nint OpenService(nint hSCManager, string lpServiceName, int dwDesiredAccess);
        /// <summary>
        /// Callers pass uint.MaxValue (SERVICE_NO_CHANGE) for the numeric settings and null for
        /// strings, which leaves those settings as they are.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint="ChangeServiceConfig", CharSet=CharSet.Unicode, SetLastError=true)]
        private static extern bool ChangeServiceConfig(nint hService, uint nServiceType, uint nStartType, uint nErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, nint lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName);
        [DllImport("advapi32.dll", EntryPoint="CloseServiceHandle")]
        private static extern bool CloseServiceHandle(nint hSCObject);
        [DllImport("advapi32.dll", EntryPoint="DeleteService")]
        private static extern bool DeleteService(nint hService);
        [DllImport("advapi32.dll", EntryPoint="LockServiceDatabase")]
        private static extern nint LockServiceDatabase(nint hSCManager);
        [DllImport("advapi32.dll", EntryPoint="UnlockServiceDatabase")]
        private static extern bool UnlockServiceDatabase(nint scLock);
        [DllImport("advapi32.dll", EntryPoint="CreateService", CharSet=CharSet.Auto, SetLastError=true)]
        private static extern nint CreateService(nint hSCManager, string lpServiceName, string lpDisplayName, ServiceRights dwDesiredAccess, int dwServiceType, ServiceBootFlag dwStartType, ServiceError dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, nint lpdwTagId, string lpDependencies, string lp, string lpPassword);
        [DllImport("advapi32.dll", EntryPoint="ChangeServiceConfig2")]
        private static extern bool ChangeServiceDescription(nint hService, int dwInfoLevel, [MarshalAs(UnmanagedType.Struct)] ref SERVICE_DESCRIPTION lpInfo);

        /// <summary>
        /// Only re-reads the service state into Status; the query does not wait, so maxTime goes
        /// unused.
        /// </summary>
        public override void Refresh(TimeSpan maxTime)
        {
            lock (this)
            {
                this.GetServiceAndUpdateStatus();
            }
        }

        /// <summary>
        /// Drives the service toward goalStatus before dtEndTime and reports whether it got there.
        /// It waits out any pending state, polling every 250 ms, then calls Start with the single
        /// argument "service" or calls Stop. It then polls for the goal for up to 10 seconds and
        /// keeps polling while the service reports intermediateStatus. Status becomes Running for
        /// any state other than Stopped, including pending ones, and Stopped when sc is null.
        /// </summary>
        private bool DoOperation(ServiceController sc, ServiceControllerStatus goalStatus, ServiceControllerStatus intermediateStatus, DateTime dtEndTime)
        {
            bool flag = false;
            if (sc != null)
            {
                // Lets a transition already under way settle first, so the decision below is based
                // on a state that is no longer changing.
                while (((sc.Status == ServiceControllerStatus.ContinuePending) || (sc.Status == ServiceControllerStatus.PausePending) || ((sc.Status == ServiceControllerStatus.StartPending) || (sc.Status == ServiceControllerStatus.StopPending))) && (DateTime.Now < dtEndTime))
                {
                    Thread.Sleep(250);
                    sc.Refresh();
                }
                if (sc.Status != goalStatus)
                {
                    if (goalStatus == ServiceControllerStatus.Running)
                    {
                        string[] args = new string[] { "service" };
                        sc.Start(args);
                    }
                    else
                    {
                        // A Stop call that throws is tolerated when the service reports Stopped
                        // anyway; otherwise throw; rethrows the original exception with its stack
                        // trace.
                        try
                        {
                            sc.Stop();
                        }
                        catch (Exception)
                        {
                            sc.Refresh();
                            if (sc.Status != ServiceControllerStatus.Stopped)
                            {
                                throw;
                            }
                        }
                    }
                    DateTime now = DateTime.Now;
                    // The first window is capped at 10 seconds and never extends past the overall
                    // deadline. Example: with 30 seconds left it ends 10 s from now; with 4
                    // seconds left it ends at the deadline.
                    DateTime dtFirstWaitEnd = now.AddSeconds(10.0);
                    if (dtFirstWaitEnd > dtEndTime)
                    {
                        dtFirstWaitEnd = dtEndTime;
                    }
                    // If the goal is not reached in this window, the next loop waits on only while
                    // the service stays in intermediateStatus. Any other state ends the wait, and
                    // the result is false.
                    while ((sc.Status != goalStatus) && (DateTime.Now < dtFirstWaitEnd))
                    {
                        Thread.Sleep(250);
                        sc.Refresh();
                    }
                    while ((sc.Status == intermediateStatus) && (DateTime.Now < dtEndTime))
                    {
                        Thread.Sleep(250);
                        sc.Refresh();
                    }
                }
                flag = sc.Status == goalStatus;
            }
            // A null controller counts as stopped.
            if ((sc != null) && (sc.Status != ServiceControllerStatus.Stopped))
            {
                this.Status = ProcessInfoStatus.Running;
            }
            else
            {
                this.Status = ProcessInfoStatus.Stopped;
            }
            return flag;
        }

        /// <summary>
        /// Stops the service within maxTime and records StatusBeforeStop for a later Start with
        /// restore set. Failures become a ProcessException naming the display name and the
        /// executable's base name. The exception is services whose display name contains the text
        /// tested below: for those, matching processes are killed instead and nothing is thrown.
        /// </summary>
        public override void Stop(TimeSpan maxTime)
        {
            lock (this)
            {
                try
                {
                    EzTrace.ProcessTrace.Verbose(string.Format("Stopping {0}", this.DisplayName));
                    DateTime time = DateTime.Now + maxTime;
                    ServiceController sc = this.GetServiceAndUpdateStatus();
                    // Captured before stopping, so a restoring Start can tell whether the service
                    // was running.
                    this.StatusBeforeStop = this.Status;
                    // The boolean result is not checked here; only exceptions count as a failed
                    // stop.
                    this.DoOperation(sc, ServiceControllerStatus.Stopped, ServiceControllerStatus.StopPending, time);
                    EzTrace.ProcessTrace.Verbose(string.Format("Stopped {0}", this.DisplayName));
                }
                catch (Exception exception)
                {
                    // For this service, a failed stop falls back to killing every process with
                    // that name, pausing 2 seconds after each kill. Errors while killing are only
                    // traced.
                    if (this.DisplayName.Contains("DocTransport"))
                    {
                        Process[] processes = Process.GetProcessesByName("DocTransport");
                        int count = processes.Length;
                        EzTrace.ProcessTrace.Verbose(string.Format("Cantata found {0} Processes", count));
                        try
                        {
                            if (count > 0)
                            {
                                for (int i = 0; i < count; i++)
                                {
                                    EzTrace.ProcessTrace.Verbose(string.Format("Cantata killing {0}", processes[i].ProcessName));
                                    processes[i].Kill();
                                    Thread.Sleep(2000);
                                }
                            }
                        }
                        catch (Exception killException)
                        {
                            EzTrace.ProcessTrace.Verbose(string.Format("Cantata error killing DocTransport {0}", killException.Message));
                        }
                    }
                    else
                    {
                        EzTrace.ProcessTrace.Verbose(string.Format("Failed to stop {0}", this.DisplayName));
                        throw new ProcessException(string.Format("Unable to stop {0} ({1}): {2}", base.Descriptor.Display, Path.GetFileNameWithoutExtension(base.Descriptor.Exe), exception.Message), base.Descriptor.Exe);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the service within maxTime and returns whether it reached Running. Any exception,
        /// including one from GetServiceAndUpdateStatus, is rethrown as a ProcessException whose
        /// message adds the inner exception's message on a new line.
        /// </summary>
        public override bool Start(bool restore, TimeSpan maxTime)
        {
            bool flag = false;
            lock (this)
            {
                try
                {
                    EzTrace.ProcessTrace.Verbose(string.Format("Starting {0}", this.DisplayName));
                    DateTime time = DateTime.Now + maxTime;
                    ServiceController sc = this.GetServiceAndUpdateStatus();
                    // Skips only when restoring and the service was not Running before the last
                    // Stop. Example: restore true with StatusBeforeStop Stopped skips the start
                    // and returns false; restore false always attempts the start.
                    if (!(restore && (this.StatusBeforeStop != ProcessInfoStatus.Running)))
                    {
                        flag = this.DoOperation(sc, ServiceControllerStatus.Running, ServiceControllerStatus.StartPending, time);
                    }
                    EzTrace.ProcessTrace.Verbose(string.Format("Started {0}", this.DisplayName));
                }
                catch (Exception exception)
                {
                    EzTrace.ProcessTrace.Verbose(string.Format("Failed to start {0}", this.DisplayName));
                    string message = exception.Message;
                    if (exception.InnerException != null)
                    {
                        message = message + "\n" + exception.InnerException.Message;
                    }
                    throw new ProcessException(string.Format("Unable to start {0} ({1}): {2}", base.Descriptor.Display, Path.GetFileNameWithoutExtension(base.Descriptor.Exe), message), base.Descriptor.Exe);
                }
            }
            return flag;
        }

        /// <summary>
        /// Sets Status to Stopped first, then to Running for any other reported state, so a failed
        /// read leaves it Stopped. Errors from reading the controller's status, such as for a
        /// service that cannot be found, are wrapped in a ProcessException.
        /// </summary>
        protected ServiceController GetServiceAndUpdateStatus()
        {
            base.Status = ProcessInfoStatus.Stopped;
            ServiceController serviceController = this.GetServiceController();
            try
            {
                if (serviceController.Status != ServiceControllerStatus.Stopped)
                {
                    base.Status = ProcessInfoStatus.Running;
                }
            }
            catch (Exception exception)
            {
                throw new ProcessException(string.Format("Unable to determine status of {0} ({1}): {2}", base.Descriptor.Display, Path.GetFileNameWithoutExtension(base.Descriptor.Exe), exception.Message), base.Descriptor.Exe);
            }
            return serviceController;
        }

        /// <summary>
        /// Asks the Service Control Manager on Computer whether the descriptor's service name is
        /// registered. Any error other than the service not existing is rethrown as a
        /// ProcessException.
        /// </summary>
        public bool Exists()
        {
            try
            {
                return DoesServiceExist(this.Computer, base.Descriptor.Name);
            }
            catch (Exception exception)
            {
                throw new ProcessException(string.Format("Unable to check status of {0} ({1}): {2}", base.Descriptor.Display, Path.GetFileNameWithoutExtension(base.Descriptor.Exe), exception.Message), base.Descriptor.Exe);
            }
        }

        /// <summary>
        /// Installs or uninstalls through a TransactedInstaller. It combines a process installer
        /// carrying the resolved credentials with a service installer carrying the descriptor's
        /// name, start mode, display name, dependencies, description and a Restart failure action
        /// of 60000. Errors are traced and give false, with errorMessage set to the inner
        /// exception's message when there is one. A non-empty rfServiceArgs is then written as
        /// AppParameters under the service's key, whatever the outcome and for uninstall too.
        /// </summary>
        protected bool AddRemoveService(ref string errorMessage, bool install, string rfServiceArgs, string machineName = null)
        {
            bool flag = true;
            string[] args = new string[] { "" };
            try
            {
                // The executable is handed to the install context as a /assemblypath argument
                // inserted in front of the initial empty argument.
                args = CommandLine.Insert(args, 0, $"/assemblypath={this.ExeFullName}");
                ServiceProcessInstaller installer = new ServiceProcessInstaller();
                ServiceCredentials serviceCredentials = this.GetServiceCredentials();
                installer.Account = serviceCredentials.Auth;
                installer.Username = serviceCredentials.UsernameResolved;
                installer.Password = serviceCredentials.PasswordResolved;
                ServiceInstallerEx serviceInstaller = new ServiceInstallerEx();
                serviceInstaller.ServiceName = base.Descriptor.Name;
                serviceInstaller.StartType = base.Descriptor.StartMode;
                serviceInstaller.DisplayName = base.Descriptor.Display;
                serviceInstaller.ServicesDependedOn = this.depends;
                serviceInstaller.Description = base.Descriptor.Description;
                // Add failure actions to all services.
                serviceInstaller.FailureActions.Add(new FailureAction(RecoverAction.Restart, 60000));
                // Grouping both installers under one parent lets the transaction install or roll
                // back the service and its account settings together.
                Installer parentInstaller = new Installer();
                parentInstaller.Installers.Add(serviceInstaller);
                parentInstaller.Installers.Add(installer);
                TransactedInstaller transactedInstaller = new TransactedInstaller();
                transactedInstaller.Installers.Add(parentInstaller);
                transactedInstaller.Context = new InstallContext(null, args);
                if (install)
                {
                    transactedInstaller.Install(new Hashtable());
                }
                else
                {
                    transactedInstaller.Uninstall(null);
                }
            }
            catch (Exception exception)
            {
                EzTrace.ProcessTrace.Warning("Installing/uninstalling service", exception);
                if (exception.InnerException != null)
                {
                    errorMessage = exception.InnerException.Message;
                }
                else
                {
                    errorMessage = exception.Message;
                }
                flag = false;
            }
            // Only string.Empty skips the write; a null value is not equal to it and still reaches
            // SetValue.
            if (rfServiceArgs != string.Empty)
            {
                string pathKey = @"\HKLM\System\CurrentControlSet\Services\{0}";
                RegistryUtil.SetValue(string.Format(pathKey, base.Descriptor.Name), "AppParameters", rfServiceArgs);
            }

            return flag;
        }

        /// <summary>
        /// No extra parameters, so AddRemoveService skips the AppParameters write.
        /// </summary>
        public bool Install(ref string errorMessage)
        {
            return this.AddRemoveService(ref errorMessage, true, string.Empty, null);
        }

        public bool Install(ref string errorMessage, string rfServiceArgs, string machineName = null)
        {
            return this.AddRemoveService(ref errorMessage, true, rfServiceArgs, machineName);
        }

        /// <summary>
        /// string.Empty keeps AddRemoveService from writing AppParameters during removal.
        /// </summary>
        public bool Uninstall(ref string errorMessage)
        {
            return this.AddRemoveService(ref errorMessage, false, string.Empty, null);
        }

        /// <summary>
        /// ServiceController treats "." as the local machine, which covers a null or empty
        /// Computer.
        /// </summary>
        public ServiceController GetServiceController()
        {
            string machineName = this.Computer;
            if ((machineName == null) || (machineName == string.Empty))
            {
                machineName = ".";
            }
            return new ServiceController(base.Descriptor.Name, machineName);
        }

        /// <summary>
        /// Credentials are stored per computer and service type, so instances of the same service
        /// type on one computer share them.
        /// </summary>
        public ServiceCredentials GetServiceCredentials()
        {
            return ProductInfo.GetServiceCredentials(this.Computer, base.Descriptor.Service);
        }

        public void SetServiceCredentials(ServiceCredentials creds)
        {
            ProductInfo.SetServiceCredentials(this.Computer, base.Descriptor.Service, creds);
        }

        /// <summary>
        /// For an installed service, the logon account is changed first and the credentials are
        /// stored afterward. If the change fails, an InvalidOperationException carries the message
        /// and nothing is stored. For a service that is not registered, the credentials are only
        /// stored.
        /// </summary>
        public void UpdateServiceCredentials(ServiceCredentials creds)
        {
            if (this.Exists())
            {
                string strErrorMessage = null;
                if (!ChangeAccount(this.Computer, base.Descriptor.Name, creds, ref strErrorMessage))
                {
                    throw new InvalidOperationException(strErrorMessage);
                }
            }
            this.SetServiceCredentials(creds);
        }

        /// <summary>
        /// Creates the service only when it is not registered yet, then applies the default failure
        /// action on the same computer.
        /// </summary>
        public void InstallService(ProductInfo.Service serviceType)
        {
            if (!this.Exists())
            {
                InstallService(serviceType, this.Computer, base.Descriptor.Name, this.DisplayName);
                this.UpdateFailureActions(this.Computer);
            }
        }

        /// <summary>
        /// Deletes only a registered service; a missing one is left as it is without error.
        /// </summary>
        public void DeleteService()
        {
            if (this.Exists())
            {
                DeleteService(this.Computer, base.Descriptor.Name);
            }
        }

        /// <summary>
        /// Opens the manager and then the service, changes only the display name, and closes the
        /// handles in reverse order. Returns true on success; otherwise strErrorMessage states
        /// which step failed.
        /// </summary>
        public static bool ChangeDisplayName(string strMachineName, string strServiceName, string strNewDisplayName, ref string strErrorMessage)
        {
            bool flag = false;
            nint hSCManager = OpenSCManager(strMachineName, null, SC_MANAGER_ALL_ACCESS);
            if (hSCManager != IntPtr.Zero)
            {
                nint hService = OpenService(hSCManager, strServiceName, SC_MANAGER_ALL_ACCESS);
                if (hService != IntPtr.Zero)
                {
                    if (ChangeServiceConfig(hService, uint.MaxValue, uint.MaxValue, uint.MaxValue, null, null, IntPtr.Zero, null, null, null, strNewDisplayName))
                    {
                        flag = true;
                    }
                    else
                    {
                        // GetLastWin32Error is read straight after the failed call, before any
                        // other call can overwrite it.
                        Win32Exception exception = new Win32Exception(Marshal.GetLastWin32Error());
                        strErrorMessage = string.Format("Unable to change service displayname: {0}", exception.Message);
                    }
                    CloseServiceHandle(hService);
                }
                else
                {
                    strErrorMessage = string.Format("Unable to change service displayname because the service '{0}' could not be opened.", strServiceName);
                }
                CloseServiceHandle(hSCManager);
            }
            else
            {
                strErrorMessage = "Unable to change service displayname because the Service Control Manager could not be opened.";
            }
            return flag;
        }

        /// <summary>
        /// Follows the same open/change/close pattern as ChangeDisplayName but sets the logon user
        /// name and password. After a successful change, any account other than LocalSystem is
        /// granted the service logon right through LSA.SetRight, whose return value does not affect
        /// the result.
        /// </summary>
        public static bool ChangeAccount(string strMachineName, string strServiceName, ServiceCredentials creds, ref string strErrorMessage)
        {
            bool flag = false;
            nint hSCManager = OpenSCManager(strMachineName, null, SC_MANAGER_ALL_ACCESS);
            if (hSCManager != IntPtr.Zero)
            {
                nint hService = OpenService(hSCManager, strServiceName, SC_MANAGER_ALL_ACCESS);
                if (hService != IntPtr.Zero)
                {
                    if (ChangeServiceConfig(hService, uint.MaxValue, uint.MaxValue, uint.MaxValue, null, null, IntPtr.Zero, null, creds.UsernameResolved, creds.PasswordResolved, null))
                    {
                        flag = true;
                        if ((creds.Auth != ServiceAccount.LocalSystem) && (LSA.SetRight(creds.UsernameResolved, "SeServiceLogonRight") != 0))
                        {
                        }
                    }
                    else
                    {
                        Win32Exception exception = new Win32Exception(Marshal.GetLastWin32Error());
                        strErrorMessage = string.Format("Unable to change service account: {0}", exception.Message);
                    }
                    CloseServiceHandle(hService);
                }
                else
                {
                    strErrorMessage = string.Format("Unable to change service account because the service '{0}' could not be opened.", strServiceName);
                }
                CloseServiceHandle(hSCManager);
            }
            else
            {
                strErrorMessage = "Unable to change service account because the Service Control Manager could not be opened.";
            }
            return flag;
        }

        /// <summary>
        /// Creates a demand-start service with normal error control, unless a service of that name
        /// can already be opened. The binary path joins InstallDir, read from the target machine's
        /// registry, with the executable for the service type, and the service database lock is
        /// taken before the check and create. Returns false only when CreateService fails; an
        /// unreachable manager throws a Win32Exception with the last error code in its message.
        /// </summary>
        public static bool InstallService(ProductInfo.Service serviceType, string strMachineName, string strServiceName, string strDisplayname)
        {
            bool flag = true;
            nint scLock = IntPtr.Zero;
            nint hSCManager = IntPtr.Zero;
            // Registry path with the target machine's name in front, so the install directory
            // comes from that machine rather than the local one.
            string pathKey = $"\\\\{strMachineName}\\HKLM\\Software\\WelleTec\\Install";
            string installDir=RegistryUtil.GetValue<string>(pathKey, "InstallDir", "");
            string lpBinaryPathName = "";
            string lpDescription = "";
            var serviceInfo = new RfServiceInfo(serviceType);

            lpBinaryPathName = Path.Combine(installDir, serviceInfo.ExeName);
            lpDescription = serviceInfo.Description;
            hSCManager = OpenSCManager(strMachineName, null, SC_MANAGER_ALL_ACCESS);
            if (hSCManager != IntPtr.Zero)
            {
                scLock = LockServiceDatabase(hSCManager);
                nint hService = OpenService(hSCManager, strServiceName, 0x16);
                if (hService == IntPtr.Zero)
                {
                    // No account name is given, so Windows sets the service to run as LocalSystem.
                    hService = CreateService(hSCManager, strServiceName, strDisplayname, (ServiceRights.ChangeConfig | ServiceRights.QueryStatus) | ServiceRights.Start, SERVICE_WIN32_OWN_PROCESS, ServiceBootFlag.DemandStart, ServiceError.Normal, lpBinaryPathName, null, IntPtr.Zero, null, null, null);
                    if (hService == IntPtr.Zero)
                    {
                        flag = false;
                    }
                }
                // The database lock is released before the manager handle is closed.
                if (scLock != IntPtr.Zero)
                {
                    UnlockServiceDatabase(scLock);
                    scLock = IntPtr.Zero;
                }
                CloseServiceHandle(hSCManager);
                hSCManager = IntPtr.Zero;
            }
            else
            {
                throw new Win32Exception($"Unable to install the service because the Service Control Manager could not be opened. {Marshal.GetLastWin32Error()}");
            }
            return flag;
        }

        public int MaxInstances
        {
            get
            {
                return base.Descriptor.MaxInstances;
            }
        }

        /// <summary>
        /// Maps a service type to its executable path, relative to the install directory, and its
        /// description. Only one service type is filled in; for any other type both fields stay
        /// null.
        /// </summary>
        private class RfServiceInfo
        {
            public string ExeName;
            public string Description;
            private ProductInfo.Service serviceType;

            public RfServiceInfo(ProductInfo.Service serviceType)
            {
                this.serviceType = serviceType;
                if (serviceType == ProductInfo.Service.SAPConnector)
                {
                    // SAP Service has a space in the name. Need the exe name so we use it instead of the RF Display name.
                    ExeName = @"SAP\sapgate.exe";
                    Description = "A module which automates the delivery of documents from a SAP system.";
                }
            }
        }

        /// <summary>
        /// Opens the manager and the service, deletes the service if it is still registered, and
        /// returns true. A failed open of either handle or a failed delete throws a Win32Exception
        /// carrying the last error code.
        /// </summary>
        public static bool DeleteService(string strMachineName, string strServiceName)
        {
            nint hSCObject = OpenSCManager(strMachineName, null, SC_MANAGER_ALL_ACCESS);
            if (hSCObject != IntPtr.Zero)
            {
                nint hService = OpenService(hSCObject, strServiceName, SC_MANAGER_ALL_ACCESS);
                if (hService != IntPtr.Zero)
                {
                    bool flag;
                    // This existence check uses the machine named by strMachineName.
                    if (DoesServiceExist(strMachineName, strServiceName))
                    {
                        if (!DeleteService(hService))
                        {
                            throw new Win32Exception($"Unable to delete service: {Marshal.GetLastWin32Error()}");
                        }
                        flag = true;
                    }
                    else
                    {
                        flag = true;
                    }
                    CloseServiceHandle(hService);
                    hService = IntPtr.Zero;
                    CloseServiceHandle(hSCObject);
                    return flag;
                }
                throw new Win32Exception($"Unable to delete the service because the service '{strServiceName}' could not be opened. {Marshal.GetLastWin32Error()}");
            }
            throw new Win32Exception($"Unable to delete the service because the Service Control Manager could not be opened. {Marshal.GetLastWin32Error()}");
        }

        /// <summary>
        /// Returns true when the service can be opened, and false only when opening fails with
        /// ServiceDoesNotExist. Any other failure of either open throws a Win32Exception. The
        /// finally block closes whichever handles were obtained, on both the normal and the
        /// throwing path.
        /// </summary>
        public static bool DoesServiceExist(string strMachineName, string strServiceName)
        {
            nint hSCManager = IntPtr.Zero; nint hService = IntPtr.Zero;
            bool result;
            try
            {
                hSCManager = OpenSCManager(strMachineName, null, SC_MANAGER_ALL_ACCESS);
                if (hSCManager != IntPtr.Zero)
                {
                    hService = OpenService(hSCManager, strServiceName, SC_MANAGER_ALL_ACCESS);
                    if (hService != IntPtr.Zero)
                    {
                        result = true;
                    }
                    else
                    {
                        // Read straight away, while it still holds the error that SetLastError
                        // captured for the failed OpenService.
                        int lastWin32Error = Marshal.GetLastWin32Error();
                        if (lastWin32Error == (int)ServiceErrors.ServiceDoesNotExist)
                        {
                            result = false;
                        }
                        else
                        {
                            throw new Win32Exception(lastWin32Error);
                        }
                    }
                }
                else
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                if (hSCManager != IntPtr.Zero)
                {
                    CloseServiceHandle(hSCManager);
                }
                if (hService != IntPtr.Zero)
                {
                    CloseServiceHandle(hService);
                }
            }

            return result;
        }


        /// <summary>
        /// Default policy: Restart with 60000, the same action AddRemoveService attaches at install
        /// time.
        /// </summary>
        public void UpdateFailureActions(string Computer = null)
        {
            this.UpdateFailureActions(new FailureAction( RecoverAction.Restart,60000), Computer);
        }


        /// <summary>
        /// Uses a ServiceInstallerEx only to reapply failure actions to the existing service on
        /// machineName, with the single given action in the list.
        /// </summary>
        public void UpdateFailureActions(FailureAction failureAction, string machineName = null)
        {
            var si = new ServiceInstallerEx
            {
                ServiceName = this.Descriptor.Name,
                Computer = machineName
            };

            si.FailureActions.Add(failureAction);
            si.UpdateServiceConfig();
        }


        /// <summary>
        /// Rebuilt on every read, so it follows later changes to Instance.
        /// </summary>
        public string RegKey
        {
            get
            {
                return ProductInfo.GetServiceRegKey(this.Computer, base.Descriptor.Service, this.Instance);
            }
        }

        /// <summary>
        /// True for an empty computer name or for one that MachineHelper recognises as this
        /// machine.
        /// </summary>
        public bool IsLocal
        {
            get
            {
                return (string.IsNullOrEmpty(this.Computer) || MachineHelper.IsLocal(this.Computer));
            }
        }

        /// <summary>
        /// Appends the computer, or "(local)" when none is set.
        /// </summary>
        public override string ToString()
        {
            // Status is shown in parentheses only when it is known.
            return (base.ToString() + " on " + (string.IsNullOrEmpty(this.Computer) ? "(local)" : this.Computer) + " " + ((base.Status == ProcessInfoStatus.Unknown) ? string.Empty : $"({base.Status})"));
        }

        private struct SERVICE_DESCRIPTION
        {
            public string lpDescription;
        }

        /// <summary>
        /// Start types in the Win32 numbering, passed unchanged to CreateService.
        /// </summary>
        public enum ServiceBootFlag
        {
            Start = 0,
            SystemStart = 1,
            AutoStart = 2,
            DemandStart = 3,
            Disabled = 4
        }

        /// <summary>
        /// Error-control levels passed unchanged to CreateService.
        /// </summary>
        public enum ServiceError
        {
            Ignore = 0,
            Normal = 1,
            Severe = 2,
            Critical = 3
        }

        /// <summary>
        /// The Win32 error code DoesServiceExist treats as "not registered" rather than as a
        /// failure.
        /// </summary>
        private enum ServiceErrors
        {
            ServiceDoesNotExist = 0x424
        }

        /// <summary>
        /// Access-right bit flags; values combined with | form the access CreateService requests.
        /// </summary>
        [Flags]
        public enum ServiceRights
        {
            AllAccess = 0xf01ff,
            EnumerateDependants = 8,
            UserDefinedControl = 0x100,
            Interrogate = 0x80,
            PauseContinue = 0x40,
            ChangeConfig = 2,
            Delete = 0x10000,
            QueryConfig = 1,
            QueryStatus = 4,
            Start = 0x10,
            Stop = 0x20,
            StandardRightsRequired = 0xf0000,
        }
    }
}
