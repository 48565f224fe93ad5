namespace Fax.Windows.Services
{
	/// <summary>
	/// The work of a Windows service, independent of the host that runs it.
	/// </summary>
	public abstract class ServiceProcess
	{
		protected ServiceProcess(IExtendedServiceDescriptor descriptor)
		{
			this.Descriptor = descriptor;
		}

		/// <summary>Describes the service this process implements.</summary>
		public IExtendedServiceDescriptor Descriptor { get; private set; }

		/// <summary>The host running this process; set by <see cref="Run"/>.</summary>
		public IServiceHost Host { get; private set; }

		/// <summary>Runs this process in <paramref name="host"/>.</summary>
		public void Run(IServiceHost host)
		{
			this.Host = host;
			host.Run(this);
		}

		/// <summary>Called by the host when the service starts.</summary>
		public void Start(string[] args)
		{
			this.OnStart(args);
		}

		/// <summary>Called by the host when the service stops.</summary>
		public void Stop()
		{
			this.OnStop();
		}

		protected abstract void OnStart(string[] args);

		protected abstract void OnStop();
	}
}
