using System;
using System.ServiceProcess;
using System.Management;
using System.Configuration.Install;

namespace WelleTec.Tools.Service
{
    /// <summary>
    /// The possible commands to act on the service.
    /// </summary>
    public enum ManagerCommand
    {
        /// <summary>
        /// Start the service.
        /// </summary>
        Start,
        /// <summary>
        /// Stop the service.
        /// </summary>
        Stop,
        /// <summary>
        /// Pause the service.
        /// </summary>
        Pause,
        /// <summary>
        /// Resume the service.
        /// </summary>
        Resume,
    }

    /// <summary>
    /// The possible ways to run the service.
    /// </summary>
    public enum ManagerRunMode
    {
        /// <summary>
        /// Run as a service.
        /// </summary>
        Service,
        /// <summary>
        /// Install the service.
        /// </summary>
        Install,
        /// <summary>
        /// Uninstall the service.
        /// </summary>
        Uninstall,
        /// <summary>
        /// Install the control panel for the service.
        /// </summary>
        InstallControlPanel,
        /// <summary>
        /// Start the service from a command line.
        /// </summary>
        Start,
        /// <summary>
        /// Stop the service from a command line.
        /// </summary>
        Stop,
        /// <summary>
        /// Run diagnostics for this servier from a command line.
        /// </summary>
        Diagnostics,
        Status,
        /// <summary>
        /// Display the control panel for the service.
        /// </summary>
        ControlPanel,
        /// <summary>
        /// Upgrade the service and control panel.
        /// </summary>
        Upgrade,
        Localize,
        /// <summary>
        /// Display the command line usage for starting this service.
        /// </summary>
        Usage,
    }

    /// <summary>
    /// stateOld is the status before the change, so handlers can see what the service changed from.
    /// </summary>
    public delegate void ManagerStateChangedEventHandler(Manager mgr, ServiceControllerStatus stateOld);

    /// <summary>
    /// Action taken by the service control manager when the service fails.
    /// </summary>
    public enum RecoverAction
    {
        /// <summary>
        /// None is 0, the value of an unset recovery action.
        /// </summary>
        None,
        Restart,
        Reboot,
        RunCommand,
    }

    /// <summary>
    /// Single is 0, the value of an unset mode.
    /// </summary>
    public enum ServiceInstanceMode
    {
        Single=0,
        Multiple=1
    }

    /// <summary>
    /// Implicit numbering gives Boot 0 through Disabled 4, the same order as the Win32 service
    /// start types, so members must not be reordered.
    /// </summary>
    public enum ServiceStartModeEx
    {
        Boot = 0,
        System,
        Automatic,
        Manual,
        Disabled
    }

    /// <summary>
    /// Flag bits. A further feature would take the next power of two, e.g. 0x02.
    /// </summary>
    [Flags()]
    public enum ServiceFeatures
    {
        None = 0x00,
        SupportsPauseAndContinue = 0x01
    }

	/// <summary>
	/// Command-line argument names. The values mix letter case (FaxServer, serviceArgs, ShowLog),
	/// so callers must use the exact spelling unless the parser ignores case.
	/// </summary>
	public static class ServiceArguments
	{
		public const string WelleTecServerArgument = "FaxServer";
        public const string InstallArgument = "install";
        public const string UpgradeArgument = "upgrade";
        public const string UninstallArgument = "uninstall";
        public const string UserNameArgument = "username";
        public const string PasswordArgument = "password";
        public const string NoPasswordArgument = "nopassword";
        public const string LocalSystemArgument = "localsystem";
        public const string LocalServiceArgument = "localservice";
        public const string NetworkServiceArgument = "networkservice";
        public const string ServiceArgumentsArgument = "serviceArgs";
        public const string InstallControlPanelArgument = "addcpl";
        public const string QuietArgument = "quiet";
        public const string ResultFileArgument = "result";
        public const string ErrorFileArgument = "error";

        public const string ShowLogArgument = "ShowLog";
	}

}
