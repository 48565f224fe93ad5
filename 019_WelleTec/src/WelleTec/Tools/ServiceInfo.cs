/*
 * Controls one instance of a Windows service on the local machine or a named computer. It can
 * query, start, stop, install, uninstall and delete the service, and change its logon account.
 * Start, Stop and Refresh lock the object and first call GetServiceAndUpdateStatus, which returns
 * a ServiceController and sets the shared Status. Start and Stop then pass that controller to
 * DoOperation, which polls until the goal state or a deadline. Install and Uninstall use the .NET
 * installer classes with credentials from ProductInfo. Account changes, deletion and existence
 * checks call the Service Control Manager directly through advapi32. Stop records
 * StatusBeforeStop, and Start with restore reads it to decide whether to start the service again.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Collections;
using System.Runtime;
using System.Runtime.Remoting;
using System.Threading;
using WelleTec.Tools.Creds;
using WelleTec.Tools.Diagnostics;

namespace WelleTec.Tools
{
    [Serializable]
    public class ServiceInfo : ProcessInfo
    {
        private const int SC_MANAGER_ALL_ACCESS = 0xF003F;

        /// <summary>
        /// Passed unchanged to ServiceInstaller.ServicesDependedOn when the service is installed.
        /// </summary>
        protected string[] depends;

        /// <summary>
        /// Null or empty means the local machine: GetServiceController maps it to ".". The
        /// constructor may replace it with a value read from the registry.
        /// </summary>
        public readonly string Computer = string.Empty;
        /// <summary>
        /// Selects which registry key RegKey returns, so it must be set before RegKey is read.
        /// </summary>
        public int Instance;

        /// <summary>
        /// SetLastError = true on these imports lets Marshal.GetLastWin32Error report why
        /// OpenSCManager or OpenService returned a zero handle.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, int dwDesiredAccess);
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, int dwDesiredAccess);
        /// <summary>
        /// Marshalled as Unicode so the account name and password strings reach the wide-character
        /// API intact.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern Boolean ChangeServiceConfig(IntPtr hService, uint nServiceType, uint nStartType, uint nErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName);
        [DllImport("advapi32.dll")]
        static extern Boolean CloseServiceHandle(IntPtr hSCObject);
        [DllImport("advapi32.dll")]
        static extern Boolean DeleteService(IntPtr hService);

        /// <summary>
        /// Describes a WelleTec service process.
        /// </summary>
        /// <param name="desc"></param>
        /// <param name="instance"></param>
        /// <param name="computer"></param>
        public ServiceInfo(ProcessDescriptor desc, int instance, string computer)
            : base(ProcessDescriptor.CreateService(
                desc.Exe, desc.Display, desc.Publisher, desc.Name, desc.StartOrder, desc.StopOrder,
                desc.Service, desc.MaxInstances, desc.StartMode, desc.Description, desc.RemoteRegValueName))
        {
            // Computer and Instance are assigned first because the RegKey lookup below depends on
            // both.
            Computer = computer;
            Instance = instance;

            // When the descriptor names a registry value, the target computer comes from that
            // value under this instance's RegKey. The constructor argument is the default if the
            // value is absent.
            if (!string.IsNullOrEmpty(desc.RemoteRegValueName))
                Computer = Registry.RegistryUtil.GetValue<string>(RegKey, desc.RemoteRegValueName, Computer);
        }

        /// <summary>
        /// maxTime is ignored; a refresh only re-reads the service state and updates Status.
        /// </summary>
        public override void Refresh(TimeSpan maxTime)
        {
            lock (this)
            {
                GetServiceAndUpdateStatus();
            }
        }

        /// <summary>
        /// Starts or stops a service. This function handles any in-between states by waiting 
        /// for them to complete.
        /// </summary>
        /// <param name="sc"></param>
        /// <param name="goalStatus"></param>
        /// <param name="intermediateStatus"></param>
        /// <param name="dtEndTime"></param>
        /// <returns></returns>
        private bool DoOperation(ServiceController sc, ServiceControllerStatus goalStatus, ServiceControllerStatus intermediateStatus, DateTime dtEndTime)
        {
            // Works in phases. First it waits out any pending state. Then, if the service is not
            // already at the goal, it issues Start or Stop and waits up to 10 seconds for the goal
            // state. Finally it keeps waiting while the service shows the intermediate status. The
            // first and last waits end at dtEndTime; the middle one ends at whichever comes first.
            // For example, with a 5-second budget, the middle wait is cut to the 5-second
            // deadline.
            var result = false;

            if (sc != null)
            {
                // wait for service to get out of whatever state it's in
                while (((sc.Status == ServiceControllerStatus.ContinuePending) ||
                         (sc.Status == ServiceControllerStatus.PausePending) ||
                         (sc.Status == ServiceControllerStatus.StartPending) ||
                         (sc.Status == ServiceControllerStatus.StopPending)) && (DateTime.Now < dtEndTime))
                {
                    // Polls every 250 ms. sc.Refresh is needed because ServiceController caches
                    // Status until it is refreshed.
                    Thread.Sleep(250);
                    sc.Refresh();
                }

                if (sc.Status != goalStatus)
                {
                    if (goalStatus == ServiceControllerStatus.Running)
                    {
                        // this 'string[] strArgs = {"service"};' is surprisingly important!
                        string[] strArgs = { "service" };
                        sc.Start(strArgs);
                    }
                    else
                    {
                        try
                        {
                            // Stop can throw if the service stopped on its own in the meantime.
                            // The catch re-reads the state and rethrows only if the service is
                            // still not Stopped.
                            sc.Stop();
                        }
                        catch (Exception)
                        {
                            sc.Refresh();
                            if (sc.Status != ServiceControllerStatus.Stopped)
                                throw;

                            //no problem!! It's stopped!
                        }
                    }

                    //wait until state changes....let it go 10 seconds then give up (you would hope)
                    var dtWaitUntil = DateTime.Now;
                    dtWaitUntil = dtWaitUntil.AddSeconds(10);

                    // The 10-second wait never runs past the caller's overall deadline.
                    if (dtWaitUntil > dtEndTime)
                        dtWaitUntil = dtEndTime;

                    while ((sc.Status != goalStatus) && (DateTime.Now < dtWaitUntil))
                    {
                        Thread.Sleep(250);
                        sc.Refresh();
                    }

                    // A service can still be in StartPending or StopPending after the 10-second
                    // wait. This loop lets it finish within the remaining time, without issuing
                    // the command again.
                    while ((sc.Status == intermediateStatus) && (DateTime.Now < dtEndTime))
                    {
                        Thread.Sleep(250);
                        sc.Refresh();
                    }
                }

                // True only if the service reached exactly the goal state; a timeout gives false
                // rather than an exception.
                result = sc.Status == goalStatus;
            }
            // Every state other than Stopped, including pending states, counts as Running. A null
            // controller counts as Stopped.
            if (sc != null && sc.Status != ServiceControllerStatus.Stopped)
                Status = ProcessInfoStatus.Running;
            else
                Status = ProcessInfoStatus.Stopped;

            return result;
        }

        public override void Stop(TimeSpan maxTime)
        {
            lock (this)
            {
                try
                {
                    EzTrace.ProcessTrace.Verbose(string.Format("Stopping {0}", DisplayName));

                    var dtEndTime = DateTime.Now + maxTime;
                    var sc = GetServiceAndUpdateStatus();

                    // Saved before stopping so that a later Start(restore: true) restarts only a
                    // service that was running before this Stop.
                    StatusBeforeStop = Status;

                    // The boolean result is discarded; Stop throws only if a call inside throws,
                    // not when the deadline passes.
                    DoOperation(sc, ServiceControllerStatus.Stopped, ServiceControllerStatus.StopPending, dtEndTime);

                    EzTrace.ProcessTrace.Verbose(string.Format("Stopped {0}", DisplayName));
                }
                catch (Exception exc)
                {
                    EzTrace.ProcessTrace.Verbose(string.Format("Failed to stop {0}", DisplayName));
                    // Every failure, including status-read failures, is rethrown as a
                    // ProcessException naming the display name and the exe's file name without
                    // extension.
                    throw new ProcessException(string.Format("Unable to stop {0} ({1}): {2}",
                                                             Descriptor.Display, Path.GetFileNameWithoutExtension(Descriptor.Exe), exc.Message), Descriptor.Exe);
                }
            }
        }

        public override bool Start(bool restore, TimeSpan maxTime)
        {
            var result = false;

            lock (this)
            {
                try
                {
                    EzTrace.ProcessTrace.Verbose(string.Format("Starting {0}", DisplayName));

                    var dtEndTime = DateTime.Now + maxTime;
                    var sc = GetServiceAndUpdateStatus();

                    // With restore set, the service is started only if the last Stop found it
                    // running. Otherwise nothing is done and false is returned.
                    if (!restore || StatusBeforeStop == ProcessInfoStatus.Running)
                        result = DoOperation(sc, ServiceControllerStatus.Running, ServiceControllerStatus.StartPending, dtEndTime);

                    EzTrace.ProcessTrace.Verbose(string.Format("Started {0}", DisplayName));
                }
                catch (Exception exc)
                {
                    EzTrace.ProcessTrace.Verbose(string.Format("Failed to start {0}", DisplayName));

                    string msg = exc.Message;
                    // The inner exception's message is appended on a new line, since service start
                    // failures often carry their cause there.
                    if (exc.InnerException != null)
                        msg += "\n" + exc.InnerException.Message;

                    throw new ProcessException(string.Format("Unable to start {0} ({1}): {2}",
                                                             Descriptor.Display, Path.GetFileNameWithoutExtension(Descriptor.Exe), msg), Descriptor.Exe);
                }
            }
            return result;
        }

        protected ServiceController GetServiceAndUpdateStatus()
        {
            // Set to Stopped first, so Status stays Stopped if reading the controller's state
            // throws below.
            Status = ProcessInfoStatus.Stopped;

            var sc = GetServiceController();
            try
            {
                // Reading ServiceController.Status is where a missing service or unreachable
                // computer surfaces as an exception.
                if (sc.Status != ServiceControllerStatus.Stopped)
                    Status = ProcessInfoStatus.Running;
            }
            catch (Exception exc)
            {
                throw new ProcessException(string.Format("Unable to determine status of {0} ({1}): {2}",
                                                         Descriptor.Display, Path.GetFileNameWithoutExtension(Descriptor.Exe), exc.Message), Descriptor.Exe);
            }
            return sc;
        }

        public bool Exists()
        {
            try
            {
                // Exceptions from the Service Control Manager calls are wrapped in a
                // ProcessException. A missing service returns false rather than throwing.
                return DoesServiceExist(Computer, Descriptor.Name);
            }
            catch (Exception exc)
            {
                throw new ProcessException(string.Format("Unable to check status of {0} ({1}): {2}",
                                                         Descriptor.Display, Path.GetFileNameWithoutExtension(Descriptor.Exe), exc.Message), Descriptor.Exe);
            }
        }

        private enum ServiceErrors
        {
            /// <summary>
            /// The Win32 error code that DoesServiceExist treats as a plain "no" instead of a
            /// failure.
            /// </summary>
            ServiceDoesNotExist = 1060
        };

        /// <summary>
        /// Installs or uninstalls through a TransactedInstaller, so a failing install step rolls
        /// back the steps before it. On failure it logs a warning, puts the inner exception's
        /// message (or the outer one) in errorMessage and returns false. A non-empty rfServiceArgs
        /// is then written to the registry either way.
        /// </summary>
        protected bool AddRemoveService(ref string errorMessage, bool install, string rfServiceArgs)
        {
            var returnValue = true;
            var strArgs = new[] { "" };
            try
            {
                // The installer context reads the assemblypath parameter to get the executable
                // path registered for the service. The entry is inserted in front of the initial
                // empty argument.
                strArgs = CommandLine.Insert(strArgs, 0, string.Format(@"/assemblypath={0}", ExeFullName));

                var spi = new ServiceProcessInstaller();
                // The account type, user name and password come from the credentials stored in
                // ProductInfo for this computer and service.
                ServiceCredentials sc = GetServiceCredentials();
                spi.Account = sc.Auth;
                spi.Username = sc.UsernameResolved;
                spi.Password = sc.PasswordResolved;

                var si = new ServiceInstaller();
                si.ServiceName = Descriptor.Name;
                si.StartType = Descriptor.StartMode;
                si.DisplayName = Descriptor.Display;
                si.ServicesDependedOn = depends;
                si.Description = Descriptor.Description;

                var i = new Installer();
                i.Installers.Add(si);
                i.Installers.Add(spi);

                var ti = new TransactedInstaller();
                ti.Installers.Add(i);
                ti.Context = new InstallContext(null, strArgs);

                if (install)
                {
                    // Install needs a state dictionary, even an empty one, which the transacted
                    // installer fills during the install.
                    ti.Install(new Hashtable());
                }
                else
                {
                    // Uninstall accepts a null saved state.
                    ti.Uninstall(null);
                }
            }
            catch (Exception exc)
            {
                EzTrace.ProcessTrace.Warning("Installing/uninstalling service", exc);
                errorMessage = exc.InnerException != null ? exc.InnerException.Message : exc.Message;
                returnValue = false;
            }

            //Fix up the registry
            if (rfServiceArgs != string.Empty)
            {
                const string InstanceRegKeyTemplate = @"\HKLM\System\CurrentControlSet\Services\{0}";
                Registry.RegistryUtil.SetValue(string.Format(InstanceRegKeyTemplate, Descriptor.Name), "AppParameters", rfServiceArgs);
            }

            return returnValue;
        }

        public bool Install(ref string errorMessage)
        {
            return AddRemoveService(ref errorMessage, true, string.Empty);
        }

        public bool Install(ref string errorMessage, string rfServiceArgs)
        {
            return AddRemoveService(ref errorMessage, true, rfServiceArgs);
        }

        public bool Uninstall(ref string errorMessage)
        {
            return AddRemoveService(ref errorMessage, false, string.Empty);
        }

        /// <summary>
        /// Returns a new controller on each call, so its cached Status reflects this call only.
        /// </summary>
        public System.ServiceProcess.ServiceController GetServiceController()
        {
            string srvMachineName = Computer;
            if (srvMachineName == null || srvMachineName == string.Empty) srvMachineName = ".";
            return new ServiceController(Descriptor.Name, srvMachineName);
        }

        public ServiceCredentials GetServiceCredentials()
        {
            return ProductInfo.GetServiceCredentials(Computer, Descriptor.Service);
        }

        public void SetServiceCredentials(ServiceCredentials creds)
        {
            ProductInfo.SetServiceCredentials(Computer, Descriptor.Service, creds);
        }

        /// <summary>
        /// Updates and saves the service credentials.
        /// </summary>
        /// <param name="creds"></param>
        public void UpdateServiceCredentials(ServiceCredentials creds)
        {
            // For an installed service the account is changed first. If that fails,
            // InvalidOperationException is thrown and the new credentials are not saved. An
            // uninstalled service only gets its credentials saved, to be used at install time.
            if (Exists())
            {
                string errorMessage = null;
                if (!ChangeAccount(Computer, Descriptor.Name, creds, ref errorMessage))
                    throw new InvalidOperationException(errorMessage);
            }

            // Save the credentials.
            SetServiceCredentials(creds);
        }

        public void DeleteService()
        {
            if (Exists())
                DeleteService(Computer, Descriptor.Name);
        }

        /// <summary>
        /// Changes only the logon account and password. uint.MaxValue is SERVICE_NO_CHANGE for the
        /// service type, start type and error control, and the null string arguments leave those
        /// settings unchanged. Failures are reported through strErrorMessage with a false result
        /// rather than thrown.
        /// </summary>
        public static bool ChangeAccount(string strMachineName, string strServiceName, ServiceCredentials creds, ref string strErrorMessage)
        {
            bool bReturn = false;
            var handle = OpenSCManager(strMachineName, null, SC_MANAGER_ALL_ACCESS);

            if (handle != IntPtr.Zero)
            {
                var hService = OpenService(handle, strServiceName, SC_MANAGER_ALL_ACCESS);
                if (hService != IntPtr.Zero)
                {
                    //Here comes the action
                    if (ChangeServiceConfig(hService, uint.MaxValue, uint.MaxValue, uint.MaxValue, null, null, IntPtr.Zero, null, creds.UsernameResolved, creds.PasswordResolved, null))
                    {
                        bReturn = true;
                        // Accounts other than LocalSystem are also granted the "log on as a
                        // service" right, which the service needs to start under that account.
                        if (creds.Auth != ServiceAccount.LocalSystem)
                        {
                            LSA.SetRight(creds.UsernameResolved, "SeServiceLogonRight");
                        }
                    }
                    else
                    {
                        // The message is built from the last Win32 error, read straight after the
                        // failed ChangeServiceConfig call.
                        Exception ex = new Win32Exception(Marshal.GetLastWin32Error());
                        strErrorMessage = string.Format("Unable to change service account: {0}", ex.Message);
                    }
                    CloseServiceHandle(hService);
                }
                else
                {
                    strErrorMessage = string.Format("Unable to change service account because the service '{0}' could not be opened.", strServiceName);
                }
                CloseServiceHandle(handle);
            }
            else
            {
                strErrorMessage = "Unable to change service account because the Service Control Manager could not be opened.";
            }

            return bReturn;
        }

        /// <summary>
        /// Unlike ChangeAccount, every failure here throws a Win32Exception whose message includes
        /// the last Win32 error code. The method returns true only when DeleteService succeeds.
        /// </summary>
        public static bool DeleteService(string strMachineName, string strServiceName)
        {
            IntPtr scmHandle;
            IntPtr hService;

            bool isDeleted = false;
            scmHandle = OpenSCManager(strMachineName, null, SC_MANAGER_ALL_ACCESS);
            if (scmHandle != IntPtr.Zero)
            {
                hService = OpenService(scmHandle, strServiceName, SC_MANAGER_ALL_ACCESS);
                if (hService != IntPtr.Zero)
                {
                    if (DeleteService(hService))
                        isDeleted = true;
                    else
                        throw new Win32Exception(string.Format("Unable to delete service: {0}",
                                                               Marshal.GetLastWin32Error()));

                    CloseServiceHandle(hService);
                }
                else
                {
                    throw new Win32Exception(string.Format(
                        "Unable to delete the service because the service '{0}' could not be opened. {1}",
                        strServiceName, Marshal.GetLastWin32Error()));
                }
                CloseServiceHandle(scmHandle);
            }
            else
            {
                throw new Win32Exception(string.Format("Unable to delete the service because the Service Control Manager could not be opened. {0}",
                                                       Marshal.GetLastWin32Error()));
            }
            return isDeleted;
        }

        /// <summary>
        /// Returns true when the service can be opened and false only for the ServiceDoesNotExist
        /// error. Any other error, including failure to open the Service Control Manager, throws a
        /// Win32Exception.
        /// </summary>
        public static bool DoesServiceExist(string strMachineName, string strServiceName)
        {
            var scmHandle = IntPtr.Zero;
            var serviceHandle = IntPtr.Zero;

            try
            {
                scmHandle = OpenSCManager(strMachineName, null, SC_MANAGER_ALL_ACCESS);
                if (scmHandle != IntPtr.Zero)
                {
                    serviceHandle = OpenService(scmHandle, strServiceName, SC_MANAGER_ALL_ACCESS);
                    if (serviceHandle != IntPtr.Zero)
                        return true;

                    // Read before the finally block runs, so CloseServiceHandle cannot overwrite
                    // the error code.
                    var error = Marshal.GetLastWin32Error();
                    if (error == (int)ServiceErrors.ServiceDoesNotExist)
                        return false;

                    throw new Win32Exception(error);
                }
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            finally
            {
                // Both handles are closed on every exit path: the early returns and the throws.
                if (scmHandle != IntPtr.Zero)
                    CloseServiceHandle(scmHandle);
                if (serviceHandle != IntPtr.Zero)
                    CloseServiceHandle(serviceHandle);
            }
        }

        public string RegKey
        {
            // Depends on Computer, the service kind and Instance, so each instance of the same
            // service has its own key.
            get { return ProductInfo.GetServiceRegKey(Computer, Descriptor.Service, Instance); }
        }

        public int MaxInstances
        {
            get { return Descriptor.MaxInstances; }
        }

        public override string ToString()
        {
            // An empty Computer prints "(local)". Status None drops the bracketed status. For
            // example, a running local service yields the base text followed by " on (local)
            // (Running)".
            return base.ToString() + " on " + (string.IsNullOrEmpty(Computer) ? "(local)" : Computer) +
                " " + (Status == ProcessInfoStatus.None ? string.Empty : "(" + Status + ")");
        }
    }
}
