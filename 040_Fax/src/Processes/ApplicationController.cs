using System;
using System.Diagnostics;
using System.ServiceProcess;

namespace Fax.Processes
{
    /// <summary>
    /// Extension of <see cref="ProcessController" /> that controls
    /// normal executable applications.
    /// </summary>
    public class ApplicationController : ProcessController
    {
        #region Constants and Fields

        public static readonly TimeSpan DefaultStartTimeout = TimeSpan.FromSeconds(15);

        public static readonly TimeSpan DefaultStopTimeout = TimeSpan.FromSeconds(15);

        private readonly IApplicationDescriptor descriptor;

        private readonly TimeSpan stopTimeout;

        private Process process;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The process may be null, meaning no running instance was found. OnStart then creates one
        /// and OnStop and OnCheckStatus treat it as not running.
        /// </summary>
        public ApplicationController(IApplicationDescriptor descriptor, string rootFolder, Process process)
            : base(descriptor, rootFolder)
        {
            this.descriptor = descriptor;
            this.process = process;

            // A zero StopTimeout on the descriptor means "not set", so the 15 second default is
            // used instead.
            this.stopTimeout = descriptor.StopTimeout != TimeSpan.Zero ? descriptor.StopTimeout : DefaultStopTimeout;
        }

        #endregion

        #region Properties

        protected IApplicationDescriptor Descriptor
        {
            get
            {
                return this.descriptor;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates <see cref="ApplicationController" />s from the specified descriptor.
        /// </summary>
        /// <param name="descriptor">The instance of a <see cref="IApplicationDescriptor" /> that defines the application.</param>
        /// <param name="rootFolder">The path to the root installation that will be used to resolve relative executable paths.</param>
        /// <param name="createEmptyControllerIfNecessary">If set to <c>true</c> always returns a non-empty <see cref="ProcessControllerCollection" />.</param>
        /// <returns>Returns a new <see cref="ApplicationController" /> collection.</returns>
        public static ProcessControllerCollection CreateControllers(
            IApplicationDescriptor descriptor, string rootFolder, bool createEmptyControllerIfNecessary)
        {
            // Collects one controller per running process that matches the descriptor's process
            // name. If none match, it returns a single controller with no process.
            var controllers = new ProcessControllerCollection();

            // The lookup uses the descriptor's ProcessName, which is matched against process names
            // without the ".exe" extension.
            var processes = Process.GetProcessesByName(descriptor.ProcessName);
            try
            {
                foreach (var controller in processes)
                {
                    controllers.Add(new ApplicationController(descriptor, rootFolder, controller));
                }
            }
            catch
            {
                foreach (var controller in processes)
                {
                    controller.Dispose();
                }
                throw;
            }

            // An empty result is always replaced by one controller with a null process, so callers
            // can still start the application through it.
            if (controllers.Count == 0)
            {
                controllers.Add(new ApplicationController(descriptor, rootFolder, null));
            }

            return controllers;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reuses an attached process object while it runs. Otherwise it builds one from
        /// ExecutableFullPath with no error dialog and no shell execution.
        /// </summary>
        protected override void OnStart()
        {
            if (process == null || !ProcessHelper.IsRunning(process))
            {
                process?.Dispose();
                process = new Process
                {
                    StartInfo =
                 {
                     FileName = this.ExecutableFullPath,
                     ErrorDialog = false,
                     UseShellExecute = false,
                     WindowStyle = ProcessWindowStyle.Normal
                 },
                };
            }
            // Start throws if the executable cannot be launched, and the exception reaches the
            // caller.
            process.Start();
        }

        /// <summary>
        /// First tries a graceful close through the main window within stopTimeout, and kills the
        /// process only if that fails. A null process counts as already closed.
        /// </summary>
        protected override void OnStop()
        {
            var isClosed = this.process == null || ProcessHelper.CloseMainWindow(this.process, this.stopTimeout);
            if (!isClosed)
            {
                if (this.process != null)
                {
                    ProcessHelper.KillProcess(this.process);
                }
            }
        }

        /// <summary>
        /// Without an attached process the status is always NotRunning, even if a matching process
        /// was started elsewhere.
        /// </summary>
        protected override ProcessStatus OnCheckStatus()
        {
            var status = ProcessStatus.NotRunning;

            if (this.process != null)
            {
                if (ProcessHelper.IsRunning(this.process))
                {
                    status = ProcessStatus.Running;
                }
            }

            return status;
        }

        #endregion
    }
}
