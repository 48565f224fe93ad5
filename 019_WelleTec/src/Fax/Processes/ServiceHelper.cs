/*
 * Reads and changes Windows services: their registry ImagePath, running state, start mode, logon,
 * dependencies and configuration, and it also creates and deletes them. Start and Stop send a
 * command through a ServiceController. When asked, they then poll through WaitWhile until the
 * service leaves its transitional states, and they throw on timeout or when the service ends in
 * the wrong state. The configuration methods open a ServiceAccessor for one using block; it holds
 * the service control manager and service handles that the Win32 calls need. Create and Delete
 * build installer objects and hand them to CreateOrDelete, which runs them in a
 * TransactedInstaller. The configuration and install paths catch any failure and rethrow it with a
 * localized message naming the service.
 */
namespace Fax.Processes
{
    using System;
    using System.Collections.Generic;
    using System.Configuration.Install;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;
    using System.Threading;
    using Fax.Localization;
    using Fax.Storage;
    using Fax.Text;

    public static class ServiceHelper
    {
        /// <summary>
        /// Combined with the service name to give its registry key, e.g. "Spooler" gives
        /// HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Spooler.
        /// </summary>
        private const string ServiceKeyFormat = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\{0}";
        private static readonly LocalizedString NoSuchServiceFormat = new LocalizedString(typeof(ServiceHelper), "ServiceDoesNotExist", "The service '{0}' does not exist.");
        /// <summary>
        /// The timeout formats take the service name and the status at the moment the wait gave up;
        /// the unexpected-state formats also take the elapsed time and the status captured around
        /// the command.
        /// </summary>
        private static readonly LocalizedString ServiceStartTimeoutFormat = new LocalizedString(typeof(ServiceHelper), "ServiceStartTimeout", "Service '{0}' did not start in the allotted time.  Service status is {1}.");
        private static readonly LocalizedString ServiceStopTimeoutFormat = new LocalizedString(typeof(ServiceHelper), "ServiceStopTimeout", "Service '{0}' did not stop in the allotted time.  Service status is {1}.");
        private static readonly LocalizedString ServiceStartUnexpectedStateFormat = new LocalizedString(typeof(ServiceHelper), "ServiceStartUnexpectedState", "Service '{0}' did not enter the running state in {1}.  Service status was {2} when it was sent the start command.  Service status is currently {3}.");
        private static readonly LocalizedString ServiceStopUnexpectedStateFormat = new LocalizedString(typeof(ServiceHelper), "ServiceStopUnexpectedState", "Service '{0}' did not enter the stopped state in {1}.  Service status was {2} when it was sent the stop command.  Service status is currently {3}.");

        /// <summary>
        /// Takes the first element of the parsed ImagePath command line and strips its quotes, so
        /// arguments after the executable are dropped; a missing service or ImagePath throws
        /// through GetCommandLine.
        /// </summary>
        public static string GetExecutable(string serviceName)
        {
            var commandLine = GetCommandLine(serviceName);
            var parts = CommandLineBuilder.ParseCommandLine(commandLine);
            return CommandLineBuilder.StripQuotes(parts[0]);
        }

        /// <summary>
        /// Reads ImagePath with an empty string as the third argument; a null or empty result
        /// throws InvalidOperationException, so callers such as GetExecutable only ever get a
        /// non-empty command line.
        /// </summary>
        public static string GetCommandLine(string serviceName)
        {
            var key = GetServiceKey(serviceName);
            var commandLine = Registry.Read<string>(key, "ImagePath", string.Empty);
            if (string.IsNullOrEmpty(commandLine))
            {
                var message = string.Format(new LocalizedString(typeof(ServiceHelper), "ServiceHasBadImagePath", "The service '{0}' has an invalid ImagePath."), serviceName);
                throw new InvalidOperationException(message);
            }

            return commandLine;
        }

        /// <summary>
        /// Writes the new command line into ImagePath as given, without checking it; GetServiceKey
        /// still requires the service key to exist.
        /// </summary>
        public static void SetCommandLine(string serviceName, string commandLine)
        {
            var key = GetServiceKey(serviceName);
            Registry.Write(key, "ImagePath", commandLine);
        }

        /// <summary>
        /// Throws ArgumentNullException for a null name, and InvalidOperationException when the
        /// formatted key does not exist, so the read and write methods act only on a key that
        /// existed when checked.
        /// </summary>
        private static string GetServiceKey(string serviceName)
        {
            if (serviceName == null)
            {
                throw new ArgumentNullException("serviceName");
            }

            var key = string.Format(ServiceKeyFormat, serviceName);
            if (!Registry.Exists(key))
            {
                var message = string.Format(NoSuchServiceFormat, serviceName);
                throw new InvalidOperationException(message);
            }

            return key;
        }

        /// <summary>
        /// Passes a null controller, so a fresh one is created and then dropped; the service counts
        /// as existing when its status can be read without an InvalidOperationException.
        /// </summary>
        public static bool Exists(string serviceName)
        {
            System.ServiceProcess.ServiceController controller = null;
            ServiceControllerStatus status;
            return TryGetControllerAndStatus(serviceName, ref controller, out status);
        }

        /// <summary>
        /// Refreshes the given controller, or a new one when it is null, and reads its status. On
        /// success the controller is passed back for reuse. An InvalidOperationException, as thrown
        /// for a service that cannot be found, returns false with a null controller.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public static bool TryGetControllerAndStatus(string serviceName, ref System.ServiceProcess.ServiceController controller, out ServiceControllerStatus status)
        {
            try
            {
                var lastController = controller ?? new System.ServiceProcess.ServiceController(serviceName);
                lastController.Refresh();
                status = lastController.Status;
                controller = lastController;
                return true;
            }
            catch (InvalidOperationException)
            {
                status = ServiceControllerStatus.Stopped; // Doesn't really matter, but feels more accurate than the default ("ContinuePending")
                controller = null;
                return false;
            }
        }

        /// <summary>
        /// Sends the start command if needed and, when waiting, polls first while the service is
        /// Stopped and then while it is StartPending. Both waits measure from one startTime, so
        /// they share the timeout: with 30 s, spending 10 s leaving Stopped leaves 20 s for
        /// StartPending.
        /// </summary>
        public static void Start(string serviceName, bool waitUntilRunning, TimeSpan timeout)
        {
            var controller = Start(serviceName);

            if (waitUntilRunning)
            {
                controller.Refresh();
                // Captured after the start command was sent and used only in the final error
                // message.
                var previousState = controller.Status;
                var startTime = DateTime.Now;

                // Wait while in the stopped state
                WaitWhile(
                    serviceName,
                    ServiceStartTimeoutFormat,
                    controller,
                    startTime,
                    timeout,
                    delegate(ServiceControllerStatus status)
                    {
                        return status == ServiceControllerStatus.Stopped;
                    });

                // Wait while in the start pending state
                WaitWhile(
                    serviceName,
                    ServiceStartTimeoutFormat,
                    controller,
                    startTime,
                    timeout,
                    delegate(ServiceControllerStatus status)
                    {
                        return status == ServiceControllerStatus.StartPending;
                    });

                // Each wait ends as soon as the status leaves its state, so a service that goes
                // from StartPending back to Stopped, or into any status other than Running, is
                // reported here.
                if (controller.Status != ServiceControllerStatus.Running)
                {
                    throw new Exception(string.Format(
                        ServiceStartUnexpectedStateFormat,
                        serviceName,
                        DateTime.Now - startTime,
                        previousState,
                        controller.Status));
                }
            }
        }

        /// <summary>
        /// Follows the same sequence as the single-timeout overload, but each wait measures from
        /// the moment it begins. startingTimeout covers leaving Stopped and startedTimeout covers
        /// leaving StartPending, so 10 s and 60 s allow up to 70 s in all.
        /// </summary>
        public static void Start(string serviceName, bool waitUntilRunning, TimeSpan startingTimeout, TimeSpan startedTimeout)
        {
            var controller = Start(serviceName);

            if (waitUntilRunning)
            {
                controller.Refresh();
                var previousState = controller.Status;
                var startTime = DateTime.Now;

                // Wait while in the stopped state
                WaitWhile(
                    serviceName,
                    ServiceStartTimeoutFormat,
                    controller,
                    DateTime.Now,
                    startingTimeout,
                    delegate(ServiceControllerStatus status)
                    {
                        return status == ServiceControllerStatus.Stopped;
                    });

                // Wait while in the start pending state
                WaitWhile(
                    serviceName,
                    ServiceStartTimeoutFormat,
                    controller,
                    DateTime.Now,
                    startedTimeout,
                    delegate(ServiceControllerStatus status)
                    {
                        return status == ServiceControllerStatus.StartPending;
                    });

                if (controller.Status != ServiceControllerStatus.Running)
                {
                    // The elapsed time reported here runs from before both waits, so it covers the
                    // whole start.
                    throw new Exception(string.Format(
                        ServiceStartUnexpectedStateFormat,
                        serviceName,
                        DateTime.Now - startTime,
                        previousState,
                        controller.Status));
                }
            }
        }

        /// <summary>
        /// Sends Start only when the service is neither Running nor StartPending, so a service that
        /// is already started or starting is left alone.
        /// </summary>
        private static System.ServiceProcess.ServiceController Start(string serviceName)
        {
            var result = new System.ServiceProcess.ServiceController(serviceName);
            result.Refresh();
            if (result.Status != ServiceControllerStatus.Running && result.Status != ServiceControllerStatus.StartPending)
            {
                result.Start();
            }

            return result;
        }

        /// <summary>
        /// Captures the status before acting and sends Stop unless the service is already Stopped
        /// or StopPending. It then optionally waits out Running and StopPending, with both waits
        /// sharing one timeout measured from a single startTime.
        /// </summary>
        public static void Stop(string serviceName, bool waitUntilStopped, TimeSpan timeout)
        {
            var controller = new System.ServiceProcess.ServiceController(serviceName);
            controller.Refresh();
            var previousState = controller.Status;

            if (controller.Status != ServiceControllerStatus.Stopped && controller.Status != ServiceControllerStatus.StopPending)
            {
                controller.Stop();
            }

            if (waitUntilStopped)
            {
                var startTime = DateTime.Now;

                // Wait while in the running state
                WaitWhile(
                    serviceName,
                    ServiceStopTimeoutFormat,
                    controller,
                    startTime,
                    timeout,
                    delegate(ServiceControllerStatus status)
                    {
                        return status == ServiceControllerStatus.Running;
                    });

                // Wait while in the stop pending state
                WaitWhile(
                    serviceName,
                    ServiceStopTimeoutFormat,
                    controller,
                    startTime,
                    timeout,
                    delegate(ServiceControllerStatus status)
                    {
                        return status == ServiceControllerStatus.StopPending;
                    });

                // Any status other than Stopped after both waits, such as one that left
                // StopPending for another state, is reported with the status captured before the
                // stop command.
                if (controller.Status != ServiceControllerStatus.Stopped)
                {
                    throw new Exception(string.Format(
                        ServiceStopUnexpectedStateFormat,
                        serviceName,
                        DateTime.Now - startTime,
                        previousState,
                        controller.Status));
                }
            }
        }

        /// <summary>
        /// Reads the status through a new controller, which fetches it on first access, and then
        /// disposes it. Unlike IsRunning, it does not catch the InvalidOperationException raised
        /// for an unknown service.
        /// </summary>
        public static ServiceControllerStatus Query(string serviceName)
        {
            using (var controller = new System.ServiceProcess.ServiceController(serviceName))
            {
                return controller.Status;
            }
        }

        /// <summary>
        /// Turns a missing service into an InvalidOperationException with the no-such-service
        /// message instead of returning false, so callers can tell a missing service from a stopped
        /// one.
        /// </summary>
        public static bool IsRunning(string serviceName)
        {
            System.ServiceProcess.ServiceController controller = null;
            ServiceControllerStatus status;
            if (!TryGetControllerAndStatus(serviceName, ref controller, out status))
            {
                var message = string.Format(NoSuchServiceFormat, serviceName);
                throw new InvalidOperationException(message);
            }

            return status == ServiceControllerStatus.Running;
        }

        /// <summary>
        /// Changes only the start type. NoChange for service type and error control, and null for
        /// the strings and dependencies, leave those settings as they are. The enum value is passed
        /// straight through as the Win32 start type, e.g. ServiceStartMode.Manual is 3.
        /// </summary>
        public static void ChangeStartMode(string serviceName, ServiceStartMode serviceStartMode)
        {
            try
            {
                using (var accessor = new ServiceAccessor(serviceName))
                {
                    accessor.Open();

                    if (!ServiceAccessor.ChangeServiceConfig(
                            accessor.Handle,
                            ServiceAccessor.NoChange,
                            (uint)serviceStartMode,
                            ServiceAccessor.NoChange,
                            null,
                            null,
                            IntPtr.Zero,
                            null,
                            null,
                            null,
                            null))
                    {
                        // The parameterless Win32Exception picks up the last Win32 error, which
                        // SetLastError on the import preserves; the catch below wraps it with the
                        // service name.
                        throw new System.ComponentModel.Win32Exception();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including Open failing for a missing service, surfaces as a plain
                // Exception that carries only the inner message text, not the original exception.
                throw new Exception(new LocalizedString(typeof(ServiceHelper), "ChangeStartMode.Error", @"Unable to change start mode for service ""{0}"" ({1})", serviceName, ex.Message));
            }
        }

        public static void ChangeLogon(string serviceName, string account, string password)
        {
            try
            {
                using (var accessor = new ServiceAccessor(serviceName))
                {
                    accessor.Open();

                    if (!account.Contains(@"\"))
                    {
                        account = @".\" + account;
                    }

                    if (!ServiceAccessor.ChangeServiceConfig(
                            accessor.Handle,
                            ServiceAccessor.NoChange,
                            ServiceAccessor.NoChange,
                            ServiceAccessor.NoChange,
                            null,
                            null,
                            IntPtr.Zero, // Unchanged tag
                            null, // Unchanged dependencies
                            account,
                            password,
                            null))
                    {
                        throw new System.ComponentModel.Win32Exception();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(new LocalizedString(typeof(ServiceHelper), "ChangeLogon.Error", @"Unable to change credentials for service ""{0}"" ({1})", serviceName, ex.Message));
            }
        }

        /// <summary>
        /// Replaces the whole dependency list rather than adding to it; a null sequence makes
        /// string.Join throw, which the catch wraps like any other failure.
        /// </summary>
        public static void ChangeDependencies(string serviceName, IEnumerable<string> dependencies)
        {
            try
            {
                using (var accessor = new ServiceAccessor(serviceName))
                {
                    accessor.Open();

                    // Double \0 required at the end of the dependency list
                    var dependenciesString = string.Join("\0", dependencies) + "\0\0";

                    // For ["RpcSs", "Tcpip"] the string is "RpcSs\0Tcpip\0\0". An empty sequence
                    // gives just "\0\0", which begins with a terminator and so clears all
                    // dependencies, whereas a null argument would leave them unchanged.
                    if (!ServiceAccessor.ChangeServiceConfig(
                            accessor.Handle,
                            ServiceAccessor.NoChange,
                            ServiceAccessor.NoChange,
                            ServiceAccessor.NoChange,
                            null,
                            null,
                            IntPtr.Zero, // Unchanged tag
                            dependenciesString,
                            null,
                            null,
                            null))
                    {
                        throw new System.ComponentModel.Win32Exception();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(new LocalizedString(typeof(ServiceHelper), "ChangeDependencies.Error", @"Unable to change dependencies for service ""{0}"" ({1})", serviceName, ex.Message));
            }
        }

        /// <summary>
        /// Opens the service and copies its configuration into a ServiceConfig before the
        /// accessor's Dispose frees the native buffer; the result holds only managed strings, so it
        /// stays valid afterwards.
        /// </summary>
        public static ServiceConfig GetConfig(string serviceName)
        {
            try
            {
                using (var accessor = new ServiceAccessor(serviceName))
                {
                    accessor.Open();
                    return accessor.QueryConfig();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(new LocalizedString(typeof(ServiceHelper), "GetConfig.Error", @"Unable to change credentials for service ""{0}"" ({1})", serviceName, ex.Message));
            }
        }

        /// <summary>
        /// Requires a username and a non-null password only for ServiceAccount.User, so an empty
        /// password is accepted; other account kinds skip these checks.
        /// </summary>
        public static void Create(
            string exePath,
            string serviceName,
            string displayName,
            string description,
            ServiceStartMode defaultStartMode,
            string[] servicesDependedOn,
            ServiceAccount account,
            string username,
            string password)
        {
            if (account == ServiceAccount.User)
            {
                if (string.IsNullOrEmpty(username))
                {
                    throw new InvalidOperationException(new LocalizedString(typeof(ServiceHelper), "UsernameMissing", "The service account username cannot be null or empty."));
                }

                if (password == null)
                {
                    throw new InvalidOperationException(new LocalizedString(typeof(ServiceHelper), "PasswordMissing", "The service account password cannot be null."));
                }
            }

            var serviceProcessInstaller = new ServiceProcessInstaller
            {
                Account = account,
                Username = username,
                Password = password,
            };

            // Sets three failure actions, each a restart after 0.5 minutes (30 seconds), with the
            // failure count reset after one day.
            var serviceInstaller = new ServiceInstallerEx
            {
                ServiceName = serviceName,
                StartType = defaultStartMode,
                DisplayName = displayName,
                ServicesDependedOn = servicesDependedOn,
                Description = description,
                FailureActions = new List<FailureAction>
                {
                    new FailureAction(RecoverAction.Restart, TimeSpan.FromMinutes(0.5)),
                    new FailureAction(RecoverAction.Restart, TimeSpan.FromMinutes(0.5)),
                    new FailureAction(RecoverAction.Restart, TimeSpan.FromMinutes(0.5)),
                },
                FailCountResetTime = TimeSpan.FromDays(1),
            };

            CreateOrDelete(true, exePath, serviceProcessInstaller, serviceInstaller);
        }

        /// <summary>
        /// Builds bare installers that carry only the service name and passes a null path, since
        /// CreateOrDelete checks the executable only when creating.
        /// </summary>
        public static void Delete(string serviceName)
        {
            var serviceProcessInstaller = new ServiceProcessInstaller();
            var serviceInstaller = new ServiceInstaller { ServiceName = serviceName };

            CreateOrDelete(false, null, serviceProcessInstaller, serviceInstaller);
        }

        /// <summary>
        /// Runs both installers inside a TransactedInstaller, which rolls all of them back if any
        /// fails during install. Every failure, including the name and executable checks, is
        /// rethrown as an InvalidOperationException with a create- or delete-specific message and
        /// the original as inner exception.
        /// </summary>
        private static void CreateOrDelete(bool create, string exePath, ServiceProcessInstaller serviceProcessInstaller, ServiceInstaller serviceInstaller)
        {
            try
            {
                if (string.IsNullOrEmpty(serviceInstaller.ServiceName))
                {
                    throw new Exception(new LocalizedString(typeof(ServiceHelper), "CreateOrDelete.NoServiceName", "No service name was specified."));
                }

                // For Delete exePath is null, so the option reads "/assemblypath=";
                // /LogToConsole=false keeps installer logging off the console.
                var options = new[] { "/assemblypath=" + exePath, "/LogToConsole=false" };

                if (create && !File.Exists(exePath))
                {
                    throw new InvalidOperationException(string.Format(new LocalizedString(typeof(ServiceHelper), "CreateOrDelete.ExeDoesNotExist", "Service executable '{0}' does not exist."), exePath));
                }

                var installer = new TransactedInstaller
                {
                    Context = new InstallContext(null, options),
                };

                installer.Installers.Add(serviceInstaller);
                installer.Installers.Add(serviceProcessInstaller);

                if (create)
                {
                    // The empty Hashtable is the saved-state dictionary that the installers fill
                    // during Install; Uninstall is given null for it.
                    installer.Install(new System.Collections.Hashtable());
                }
                else
                {
                    installer.Uninstall(null);
                }
            }
            catch (Exception ex)
            {
                var message = string.Format(
                    create ? new LocalizedString(typeof(ServiceHelper), "Create.Failed", "Unable to create the '{0}' service.") : new LocalizedString(typeof(ServiceHelper), "Delete.Failed", "Unable to delete the '{0}' service."),
                    serviceInstaller.ServiceName);

                throw new InvalidOperationException(message, ex);
            }
        }

        /// <summary>
        /// Refreshes before each check and polls every 250 ms while the condition holds. It throws
        /// TimeoutException once more than timeout has passed since startTime. A status that
        /// already fails the condition returns at once without sleeping.
        /// </summary>
        private static void WaitWhile(string serviceName, string errorMessage, System.ServiceProcess.ServiceController controller, DateTime startTime, TimeSpan timeout, Func<ServiceControllerStatus, bool> condition)
        {
            controller.Refresh();
            while (condition(controller.Status))
            {
                if (DateTime.Now - startTime > timeout)
                {
                    throw new System.ServiceProcess.TimeoutException(string.Format(errorMessage, serviceName, controller.Status));
                }

                Thread.Sleep(250);
                controller.Refresh();
            }
        }

        /// <summary>
        /// Wraps a service control manager handle and a service handle for one service. Open must
        /// run before Handle or QueryConfig are used. Dispose frees the config buffer and closes
        /// both handles.
        /// </summary>
        private class ServiceAccessor : IDisposable
        {
            private const int ERROR_INSUFFICIENT_BUFFER = 122;

            /// <summary>
            /// Passed for each numeric ChangeServiceConfig setting that should stay as it is.
            /// </summary>
            public const uint NoChange = 0xFFFFFFFF;
            private const uint ServiceQueryConfig = 0x00000001;
            private const uint ServiceChangeConfig = 0x00000002;

            /// <summary>
            /// Requests full access to the service control manager, so Open fails with access
            /// denied unless the caller holds that right.
            /// </summary>
            private const uint ScManagerAllAccess = 0x000F003F;

            private readonly string serviceName;
            private IntPtr scManagerHandle;
            /// <summary>
            /// Native buffer filled by QueryConfig and kept so that Dispose can free it.
            /// </summary>
            private IntPtr pConfig;

            public ServiceAccessor(string serviceName)
            {
                this.serviceName = serviceName;
            }

            /// <summary>
            /// Zero until Open succeeds, and zero again after Dispose.
            /// </summary>
            public IntPtr Handle { get; private set; }

            /// <summary>
            /// Strings are marshaled as UTF-16; a null string or zero pointer argument leaves the
            /// matching setting unchanged.
            /// </summary>
            [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool ChangeServiceConfig(
                IntPtr hService,
                uint nServiceType,
                uint nStartType,
                uint nErrorControl,
                string lpBinaryPathName,
                string lpLoadOrderGroup,
                IntPtr lpdwTagId,
                [In] string lpDependencies,
                string lpServiceStartName,
                string lpPassword,
                string lpDisplayName);

            [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            private static extern IntPtr OpenService(
                IntPtr hScManager,
                string lpServiceName,
                uint dwDesiredAccess);

            [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern IntPtr OpenSCManager(
                string machineName,
                string databaseName,
                uint dwAccess);

            [DllImport("advapi32.dll")]
            private static extern bool CloseServiceHandle(IntPtr hScObject);

            [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern bool QueryServiceConfig(
                IntPtr hService,
                IntPtr lpServiceConfig,
                int cbBufSize,
                out int pcbBytesNeeded);

            /// <summary>
            /// Mirrors the Win32 QUERY_SERVICE_CONFIG layout. The string fields are read from
            /// pointers into the same buffer. lpDependencies stays an IntPtr because the list holds
            /// embedded terminators that LPWStr marshaling would cut off after the first name.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            private struct QUERY_SERVICE_CONFIG
            {
                [MarshalAs(UnmanagedType.U4)]
                public ServiceType dwServiceType;
                [MarshalAs(UnmanagedType.U4)]
                public ServiceStartMode dwStartType;
                public int dwErrorControl;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string lpBinaryPathName;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string lpLoadOrderGroup;
                public int dwTagId;
                public IntPtr lpDependencies;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string lpServiceStartName;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string lpDisplayName;
            }

            /// <summary>
            /// Opens the local service control manager's active database (both names null) and then
            /// the service with change- and query-config rights. Either failure throws a
            /// Win32Exception with the last error, leaving any handle already obtained for Dispose
            /// to close.
            /// </summary>
            public void Open()
            {
                scManagerHandle = OpenSCManager(null, null, ScManagerAllAccess);
                if (scManagerHandle == IntPtr.Zero)
                {
                    throw new System.ComponentModel.Win32Exception();
                }

                Handle = OpenService(scManagerHandle, serviceName, ServiceChangeConfig | ServiceQueryConfig);
                if (Handle == IntPtr.Zero)
                {
                    throw new System.ComponentModel.Win32Exception();
                }
            }

            /// <summary>
            /// Calls QueryServiceConfig twice. The first call, with no buffer, only learns the
            /// needed size; any error other than ERROR_INSUFFICIENT_BUFFER throws. The second call
            /// fills a buffer of that size, which stays in pConfig until Dispose.
            /// </summary>
            public ServiceConfig QueryConfig()
            {
                int bufferSize;

                if (!QueryServiceConfig(Handle, IntPtr.Zero, 0, out bufferSize))
                {
                    var err = Marshal.GetLastWin32Error();
                    if (err != ERROR_INSUFFICIENT_BUFFER)
                    {
                        throw new System.ComponentModel.Win32Exception();
                    }
                }

                pConfig = Marshal.AllocHGlobal(bufferSize);

                if (!QueryServiceConfig(Handle, pConfig, bufferSize, out bufferSize))
                {
                    throw new System.ComponentModel.Win32Exception();
                }

                var serviceConfig = (QUERY_SERVICE_CONFIG)Marshal.PtrToStructure(pConfig, typeof(QUERY_SERVICE_CONFIG));

                // Walks the double-null-terminated list: each UTF-16 name takes Length * 2 bytes
                // plus a 2-byte terminator, so "RpcSs" advances 12 bytes, and the empty string at
                // the final terminator ends the loop.
                var dependencies = new List<string>();
                var pDependency = serviceConfig.lpDependencies;
                if (pDependency != IntPtr.Zero)
                {
                    while (true)
                    {
                        var dependency = Marshal.PtrToStringUni(pDependency);
                        if (dependency.Length == 0)
                        {
                            break;
                        }

                        dependencies.Add(dependency);
                        pDependency += (dependency.Length * 2) + 2;
                    }
                }

                return new ServiceConfig(
                    serviceName,
                    serviceConfig.lpServiceStartName,
                    serviceConfig.dwStartType,
                    serviceConfig.lpBinaryPathName,
                    dependencies.ToArray());
            }

            /// <summary>
            /// Zeroing each field after release means a second Dispose does nothing; the service
            /// handle closes before the manager handle that opened it.
            /// </summary>
            public void Dispose()
            {
                if (pConfig != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pConfig);
                    pConfig = IntPtr.Zero;
                }

                if (Handle != IntPtr.Zero)
                {
                    CloseServiceHandle(Handle);
                    Handle = IntPtr.Zero;
                }

                if (scManagerHandle != IntPtr.Zero)
                {
                    CloseServiceHandle(scManagerHandle);
                    scManagerHandle = IntPtr.Zero;
                }
            }
        }
    }
}
