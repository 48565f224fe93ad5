using System.ServiceProcess;
using System.Threading.Tasks;

namespace Fax.Windows.Services
{
	/// <summary>Derives from <see cref="System.ServiceProcess.ServiceBase"/> to provide an extensibility model and Service Control Manager (SCM) diagnositcs.</summary>
	public class ScmServiceHost : System.ServiceProcess.ServiceBase, IServiceHost
	{
		private ServiceProcess process;

		/// <summary>Creates a new instance of the class using <paramref name="serviceName" /> when mapping the service to the process.</summary>
		public ScmServiceHost(string serviceName)
		{
			this.ServiceName = serviceName;
			// Automatic event log entries are turned off; logging is left to the service process.
			this.AutoLog = false;
		}

		/// <see cref="IServiceHost.Run"/>
		public void Run(ServiceProcess serviceProcess)
		{
			this.process = serviceProcess;
			// Blocks until the service manager ends the service, so it must be called from the
			// process entry point.
			System.ServiceProcess.ServiceBase.Run(this);
		}

		/// <see cref="ServiceBase.OnStart"/>
		protected override void OnStart(string[] args)
		{
			this.process.Start(args);
		}

		/// <see cref="ServiceBase.OnStop"/>
		protected override void OnStop()
		{
			this.process.Stop();
		}

		/// <see cref="IServiceHost.RequestStop"/>
		public void RequestStop()
		{
			// Stop is called on another task so a request from within a service callback does not
			// block that callback.
			Task.Factory.StartNew(this.Stop);
		}

		/// <see cref="IServiceHost.RequestAdditionalTime"/>
		void IServiceHost.RequestAdditionalTime(int milliseconds)
		{
			this.RequestAdditionalTime(milliseconds);
		}
	}
}
