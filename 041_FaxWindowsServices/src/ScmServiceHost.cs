/*
 * Runs a ServiceProcess under the Windows service control manager by subclassing ServiceBase. Run
 * stores the process and blocks in ServiceBase.Run, and the manager's start and stop requests are
 * then forwarded to the process.
 */
using System.Threading.Tasks;
using System.ServiceProcess;

namespace Fax.Windows.Services
{
	public class ScmServiceHost : ServiceBase, IServiceHost
	{
		ServiceProcess process;
		
		public ScmServiceHost(string serviceName)
		{
			ServiceName = serviceName;
			// ServiceBase will not write start and stop entries to the event log on its own.
			AutoLog = false;
		}

		public void Run(ServiceProcess serviceProcess)
		{
			process = serviceProcess;
			Run(this);
		}

		protected override void OnStart(string[] args)
		{
			process.Start(args);
		}

		protected override void OnStop()
		{
			process.Stop();
		}

		public void RequestStop()
		{
			Task.Factory.StartNew(Stop);
		}

		void IServiceHost.RequestAdditionalTime(int millisecondsUntilNextNotification)
		{
			RequestAdditionalTime(millisecondsUntilNextNotification);
		}
	}
}
