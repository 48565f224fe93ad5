/*
 * Controls one Windows service, found by service name, through
 * System.ServiceProcess.ServiceController. A factory builds one controller per listed service
 * whose name matches, or a single placeholder with no service object when none does. The overrides
 * start, stop and check that service. Each override first asks
 * ServiceHelper.TryGetControllerAndStatus for the current status, passing the service object by
 * ref so it can be replaced, then acts on that status.
 */
using System;
using System.ServiceProcess;

namespace Fax.Processes
{
    /// <summary>
    ///     Manages an instance of a service by its service name.
    /// </summary>
    public class ServiceController : ProcessController
    {
        public static readonly TimeSpan DefaultStartTimeout = TimeSpan.FromSeconds( 15 );
        public static readonly TimeSpan DefaultStopTimeout = TimeSpan.FromSeconds( 15 );

        private readonly IServiceDescriptor descriptor;
        /// <summary>
        /// Not readonly because it is passed by ref to ServiceHelper; null for a placeholder.
        /// </summary>
        private System.ServiceProcess.ServiceController controller;
        private readonly TimeSpan startTimeout;
        private readonly TimeSpan stopTimeout;

        public IServiceDescriptor Descriptor => descriptor;

        #region Factory

        public static ProcessControllerCollection CreateControllers( IServiceDescriptor descriptor, string rootFolder, bool createEmptyControllerIfNecessary )
        {
            ProcessControllerCollection controllers = new ProcessControllerCollection();
            // Scans every service returned by GetServices and compares names ignoring case.
            System.ServiceProcess.ServiceController[] processes = System.ServiceProcess.ServiceController.GetServices();
            foreach( System.ServiceProcess.ServiceController process in processes )
            {
                if( String.Compare( process.ServiceName, descriptor.ServiceName, StringComparison.InvariantCultureIgnoreCase ) == 0 )
                {
                    controllers.Add( new ServiceController( descriptor, rootFolder, process ) );
                }
            }

            // Explicitly add an empty placeholder so that the service can be started in case this process is a service started
            // after the server
            if( controllers.Count == 0 )
            {
                controllers.Add( new ServiceController( descriptor, rootFolder, null ) );
            }

            return controllers;
        }

        #endregion

        /// <summary>
        ///     Initialize the service controller instance with the given process descriptor and service 
        /// </summary>
        public ServiceController( IServiceDescriptor descriptor, string rootFolder, System.ServiceProcess.ServiceController controller )
            : base( descriptor, rootFolder )
        {
            this.descriptor = descriptor;
            this.controller = controller;
            // A zero timeout in the descriptor, which is its default from ProcessDescriptor,
            // selects the 15 s default; e.g. a StartTimeout of 30 s is kept as 30 s.
            startTimeout = ( descriptor.StartTimeout != TimeSpan.Zero ) ? descriptor.StartTimeout : DefaultStartTimeout;
            stopTimeout = ( descriptor.StopTimeout != TimeSpan.Zero ) ? descriptor.StopTimeout : DefaultStopTimeout;
        }

        /// <summary>
        ///     Return the status of the process associated with this controller.
        /// </summary>
        protected override ProcessStatus OnCheckStatus()
        {
            ProcessStatus status = ProcessStatus.NotRunning;
            ServiceControllerStatus sc;
            // Any status other than Stopped, including StartPending, StopPending and Paused, is
            // reported as Running; a service the helper cannot find is NotRunning.
            if( ServiceHelper.TryGetControllerAndStatus( descriptor.ServiceName, ref controller, out sc ) &&
                    sc != ServiceControllerStatus.Stopped )
            {
                status = ProcessStatus.Running;
            }

            return status;
        }

        /// <summary>
        ///     Start the process associated with this controller.
        /// </summary>
        protected override void OnStart()
        {
            ServiceControllerStatus status;
            if( !ServiceHelper.TryGetControllerAndStatus( descriptor.ServiceName, ref controller, out status ) )
            {
                throw new InvalidOperationException( string.Format( "Service '{0}' does not exist.", descriptor.ServiceName ) );
            }
            
            // Start is issued only from Stopped; in any other state the method only waits.
            // WaitForStatus throws System.ServiceProcess.TimeoutException if Running is not
            // reached within startTimeout.
            if( status == ServiceControllerStatus.Stopped )
            {
                controller.Start();
            }

            controller.WaitForStatus( ServiceControllerStatus.Running, startTimeout );
        }

        /// <summary>
        ///     Stop the process associated with this controller.
        /// </summary>
        protected override void OnStop()
        {
            ServiceControllerStatus status;
            if( !ServiceHelper.TryGetControllerAndStatus( descriptor.ServiceName, ref controller, out status ) )
            {
                throw new InvalidOperationException( string.Format( "Service '{0}' does not exist.", descriptor.ServiceName ) );
            }

            if( controller != null )
            {
                // Skips the Stop call when the service is already stopped or stopping, but the
                // wait still runs. The method returns only once Stopped is reached, or the timeout
                // throws.
                if( status != ServiceControllerStatus.Stopped && status != ServiceControllerStatus.StopPending )
                {
                    controller.Stop();
                }

                controller.WaitForStatus( ServiceControllerStatus.Stopped, stopTimeout );
            }
        }
    }
}
