/*
 * Runs a ServiceProcess under the Windows Service Control Manager through ServiceBase. Run stores
 * the process and then enters ServiceBase.Run, which blocks while the service runs. The SCM's
 * start and stop callbacks are forwarded to the process.
 */
using System.ServiceProcess;

using Fax.Processes;

namespace Fax.Windows.Services {
    /// <summary>
    /// An implementation of IServiceHost that interacts with the Windows Service Control 
    /// Manager.
    /// </summary>
    public class ScmServiceHost :ServiceBase, IServiceHost {

        private ServiceProcess process;

        public ScmServiceHost(string serviceName)
            {
            this.ServiceName = serviceName;
            // With AutoLog off, ServiceBase writes no start or stop entries to the event log.
            this.AutoLog = false;
            }

        public void Run(ServiceProcess serviceProcess) {
            this.process = serviceProcess;
            // The process must be assigned before this call, because OnStart reads it.
            ServiceBase.Run(this);
        }

        protected override void OnStart(string[] args) {
            process.Start(args);
        }

        protected override void OnStop() {
            process.Stop();
        }

        public void RequestStop() {
            // ServiceBase.Stop runs OnStop; running it on a task lets the caller return without
            // waiting for the stop.
            System.Threading.Tasks.Task.Factory.StartNew(Stop);
        }

        void IServiceHost.RequestAdditionalTime(int milliseconds) {
            // Forwards to ServiceBase.RequestAdditionalTime, which asks the SCM to extend the
            // timeout of a pending start or stop.
            this.RequestAdditionalTime(milliseconds);
        }
    }
}
