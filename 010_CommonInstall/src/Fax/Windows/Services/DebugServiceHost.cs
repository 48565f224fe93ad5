/*
 * Runs a ServiceProcess inside the current process without the Service Control Manager and tracks
 * the service status itself. Run stores the process and then calls the subclass's OnRun. Start and
 * Stop move the status through the pending states to Running or Stopped. Each status change raises
 * StatusChanged on the calling thread. Run must be called before Start or Stop, because those
 * methods use Process.
 */
using System;
using System.ServiceProcess;

using Fax.Diagnostics;

namespace Fax.Windows.Services {

    /// <summary>
    /// Implements a process that hosts a service in debug mode.
    /// </summary>
    public abstract class DebugServiceHost : IServiceHost {

        readonly Log log = new Log("Service Log Yet Again", "");
        private ServiceProcess process;
        /// <summary>
        /// The status starts as Stopped, so a controller's CanStart is true before the first start.
        /// </summary>
        private ServiceControllerStatus status = ServiceControllerStatus.Stopped;


        protected abstract void OnRun();

        public void Run(ServiceProcess serviceProcess) {
            this.process = serviceProcess;
            OnRun();
        }

        public void RequestStop() {
            // Queues Stop on a task and returns at once, without waiting for the process to stop.
            System.Threading.Tasks.Task.Factory.StartNew(Stop);
        }


        #region Host members

        public void Start(string[] args) {
            try {
                this.Status = ServiceControllerStatus.StartPending;
                this.Process.Start(args);
                this.Status = ServiceControllerStatus.Running;
            } catch (Exception ex) {
                // A failed start is logged and not rethrown, and the status falls back to Stopped
                // so the host can be started again.
                this.log.Error(LogLevel.Critical, ex);
                this.Status = ServiceControllerStatus.Stopped;
            }
        }

        public void Stop() {
            try {
                this.Status = ServiceControllerStatus.StopPending;
                this.Process.Stop();
                this.Status = ServiceControllerStatus.Stopped;
            } catch (Exception) {
                // A failed stop is swallowed without logging, but the status still ends as
                // Stopped.
                this.Status = ServiceControllerStatus.Stopped;
            }
        }

        public void RequestAdditionalTime(int milliseconds) {
        }

        public ServiceControllerStatus Status {
            get {
                return this.status;
            }
            // Every assignment raises StatusChanged, so one Start or Stop raises two events: the
            // pending state and then the final state.
            private set {
                this.status = value;
                OnStatusChanged();
            }
        }

        protected virtual void OnStatusChanged() {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null dereference.
            DebugServiceHostStatusChangedHandler eh = StatusChanged;
            if (eh != null)
                eh(this);
        }

        public event DebugServiceHostStatusChangedHandler StatusChanged;

        public ServiceProcess Process {
            get { return process; }
        }

        #endregion
    }
}
