using System;
using System.ServiceProcess;

namespace Fax.Processes
{
    /// <summary>
    /// Extension of <see cref="ProcessController" /> that controls
    /// Windows nativee services.
    /// </summary>
    public class ServiceController : ProcessController
    {
        #region Constants and Fields

        public static readonly TimeSpan DefaultStartTimeout = TimeSpan.FromSeconds(15);

        public static readonly TimeSpan DefaultStopTimeout = TimeSpan.FromSeconds(15);

        private readonly IServiceDescriptor descriptor;

        private System.ServiceProcess.ServiceController controller;

        private readonly TimeSpan startTimeout;

        private readonly TimeSpan stopTimeout;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The controller may be null when no installed service matches. Each operation looks it up
        /// again through ServiceHelper.
        /// </summary>
        public ServiceController(IServiceDescriptor descriptor, string rootFolder, System.ServiceProcess.ServiceController controller)
            : base(descriptor, rootFolder)
        {
            this.descriptor = descriptor;
            this.controller = controller;

            // A zero timeout on the descriptor means "not set", and the 15 second defaults apply.
            this.startTimeout = descriptor.StartTimeout != TimeSpan.Zero ? descriptor.StartTimeout : DefaultStartTimeout;
            this.stopTimeout = descriptor.StopTimeout != TimeSpan.Zero ? descriptor.StopTimeout : DefaultStopTimeout;
        }

        #endregion

        #region Properties

        public IServiceDescriptor Descriptor
        {
            get
            {
                return this.descriptor;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a <see cref="ServiceController" /> from the specified descriptor.
        /// </summary>
        /// <param name="descriptor">The instance of a <see cref="IServiceDescriptor" /> that defines the service.</param>
        /// <param name="rootFolder">The path to the root installation that will be used to resolve relative executable paths.</param>
        /// <param name="createEmptyControllerIfNecessary">If set to <c>true</c> always returns a non-empty <see cref="ProcessControllerCollection" />.</param>
        /// <returns>Returns a new <see cref="ServiceController" /> collection.</returns>
        public static ProcessControllerCollection CreateControllers(
            IServiceDescriptor descriptor, string rootFolder, bool createEmptyControllerIfNecessary)
        {
            var controllers = new ProcessControllerCollection();

            // Every installed service is enumerated, and the names are compared without regard to
            // case.
            var serviceControllers = System.ServiceProcess.ServiceController.GetServices();
            foreach (var serviceController in serviceControllers)
            {
                if (string.Compare(serviceController.ServiceName, descriptor.ServiceName, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    controllers.Add(new ServiceController(descriptor, rootFolder, serviceController));
                }
            }

            // An empty result is always replaced by one controller with a null service controller.
            if (controllers.Count == 0)
            {
                controllers.Add(new ServiceController(descriptor, rootFolder, null));
            }

            return controllers;
        }

        #endregion

        #region Methods

        protected override ProcessStatus OnCheckStatus()
        {
            ServiceControllerStatus status;
            // Any state other than Stopped, including StartPending and StopPending, is reported as
            // Running.
            if (ServiceHelper.TryGetControllerAndStatus(this.descriptor.ServiceName, ref this.controller, out status)
                && status != ServiceControllerStatus.Stopped)
            {
                return ProcessStatus.Running;
            }

            return ProcessStatus.NotRunning;
        }

        protected override void OnStart()
        {
            ServiceControllerStatus status;
            if (!ServiceHelper.TryGetControllerAndStatus(this.descriptor.ServiceName, ref this.controller, out status))
            {
                throw new InvalidOperationException(string.Format("Service '{0}' does not exist.", this.descriptor.ServiceName));
            }

            if (status == ServiceControllerStatus.Stopped)
            {
                this.controller.Start();
            }

            // This waits up to startTimeout for Running. WaitForStatus throws a timeout
            // exception if the service does not get there in time.
            this.controller.WaitForStatus(ServiceControllerStatus.Running, this.startTimeout);
        }

        protected override void OnStop()
        {
            ServiceControllerStatus status;
            if (!ServiceHelper.TryGetControllerAndStatus(this.descriptor.ServiceName, ref this.controller, out status))
            {
                throw new InvalidOperationException(string.Format("Service '{0}' does not exist.", this.descriptor.ServiceName));
            }

            if (this.controller != null)
            {
                if (status != ServiceControllerStatus.Stopped && status != ServiceControllerStatus.StopPending)
                {
                    this.controller.Stop();
                }

                // This waits up to stopTimeout for Stopped, and throws on timeout.
                this.controller.WaitForStatus(ServiceControllerStatus.Stopped, this.stopTimeout);
            }
        }

        #endregion
    }
}
