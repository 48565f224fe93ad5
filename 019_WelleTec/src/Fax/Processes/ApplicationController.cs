using System;
using System.Diagnostics;

namespace Fax.Processes
{
    /// <summary>
    ///     Manages an instance of an application by its executable name.
    /// </summary>
    public class ApplicationController : ProcessController
    {
        /// <summary>
        /// Fallback used when the descriptor leaves StopTimeout at TimeSpan.Zero.
        /// </summary>
        public static readonly TimeSpan DefaultStartTimeout = TimeSpan.FromSeconds( 15 );
        public static readonly TimeSpan DefaultStopTimeout = TimeSpan.FromSeconds( 15 );

        private readonly IApplicationDescriptor descriptor;
        private readonly TimeSpan stopTimeout;
        private Process process;

        /// <summary>
        ///     Descriptor for the application that is the subject of this controller.
        /// </summary>
        protected IApplicationDescriptor Descriptor => descriptor;

        #region Factory

        /// <summary>
        ///     Create controllers for each available application instance with the given name in case we want control
        ///     multiple instances.
        /// </summary>
        public static ProcessControllerCollection CreateControllers( IApplicationDescriptor descriptor, string rootFolder,
            bool createEmptyControllerIfNecessary )
        {
            ProcessControllerCollection controllers = new ProcessControllerCollection();
            // Windows reports process names without the extension. Each running instance found
            // gets its own controller, so several copies can be managed separately.
            Process[] processes = Process.GetProcessesByName( descriptor.ProcessName );
            try
            {
                foreach( Process process in processes )
                {
                    controllers.Add( new ApplicationController( descriptor, rootFolder, process ) );
                }
            }
            catch
            {
                foreach( Process process in processes )
                {
                    process.Dispose();
                }
                throw;
            }

            // Explicitly add an empty placeholder so that the service can be started in case this process is a service started
            // after the server
            if( controllers.Count == 0 )
            {
                // With a null process, OnStart launches ExecutablePath and OnCheckStatus reports
                // NotRunning.
                controllers.Add( new ApplicationController( descriptor, rootFolder, null ) );
            }

            return controllers;
        }

        #endregion

        /// <summary>
        ///     Initialize the service controller instance with the given process ('service'), which may be null indicating that the
        ///     process is not installed.
        /// </summary>
        public ApplicationController( IApplicationDescriptor descriptor, string rootFolder, Process process )
            : base( descriptor, rootFolder )
        {
            this.descriptor = descriptor;
            this.process = process;
            // A zero StopTimeout means the descriptor did not set one, so the 15-second default is
            // used.
            stopTimeout = ( descriptor.StopTimeout != TimeSpan.Zero ) ? descriptor.StopTimeout : DefaultStopTimeout;
        }

        protected override void OnStart()
        {
            // UseShellExecute is false, so FileName must be an executable path, not a document or
            // a URL.
            if( process == null || !ProcessHelper.IsRunning( process ) )
            {
                process?.Dispose();
                process = new Process
                {
                    StartInfo = { FileName = ExecutableFullPath, ErrorDialog = false, UseShellExecute = false, WindowStyle = ProcessWindowStyle.Normal }
                };
            }
            process.Start();
        }

        protected override void OnStop()
        {
            // Try a graceful close first. A null process counts as already stopped, and only a
            // window that did not close within stopTimeout leads to a kill.
            bool wasExited = process == null || ProcessHelper.CloseMainWindow( process, stopTimeout );
            if( !wasExited && process != null )
            {
                ProcessHelper.KillProcess( process );
            }
        }

        protected override ProcessStatus OnCheckStatus()
        {
            ProcessStatus status = ProcessStatus.NotRunning;
            // IsRunning swallows InvalidOperationException, so a Process object that was never
            // started reports NotRunning.
            if( process != null && ProcessHelper.IsRunning( process ) )
            {
                status = ProcessStatus.Running;
            }
            return status;
        }
    }
}
