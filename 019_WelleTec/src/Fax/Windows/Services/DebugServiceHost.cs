using System;
using System.ServiceProcess;
using System.Threading.Tasks;
using Fax.Diagnostics;

namespace Fax.Windows.Services
{
	/// <summary>Emulation of the functionality of a <seealso cref="ScmServiceHost"/> that provides a starting point for debugging surrounding the <seealso cref="ScmServiceHost"/> and <seealso cref="ServiceProcess"/> API.</summary>
	public abstract class DebugServiceHost : IServiceHost
	{
		private readonly Log log = new Log("Service Log Yet Again", "");
		private ServiceProcess process;
		private ServiceControllerStatus status = ServiceControllerStatus.Stopped;

		/// <see cref="IServiceHost.Run"/>
		public void Run(ServiceProcess serviceProcess)
		{
			this.process = serviceProcess;
			this.OnRun();
		}

		/// <summary>Called once the host has been given the service process to run.</summary>
		protected abstract void OnRun();

		/// <see cref="IServiceHost.RequestStop"/>
		public void RequestStop()
		{
			// Runs the stop on another task so a request made from inside the service process does
			// not wait on its own stop.
			Task.Factory.StartNew(this.Stop);
		}

		/// <see cref="IServiceHost.RequestAdditionalTime"/>
		public void RequestAdditionalTime(int milliseconds) {}

		/// <summary>Emulates a native service host processing a service start request from the operating system, using <paramref name="args"/> as if passed in from the SCM.</summary>
		public void Start(string[] args)
		{
			try
			{
				this.Status = ServiceControllerStatus.StartPending;
				Process.Start(args);
				this.Status = ServiceControllerStatus.Running;
			}
			catch (Exception e)
			{
				// A failed start is logged and left as Stopped instead of being thrown, so callers
				// only learn of it through the status.
				this.log.Error(LogLevel.Critical, e);
				this.Status = ServiceControllerStatus.Stopped;
			}
		}

		/// <summary>Emulates a native service host processing a service stop request from the operating system.</summary>
		public void Stop()
		{
			try
			{
				this.Status = ServiceControllerStatus.StopPending;
				Process.Stop();
				this.Status = ServiceControllerStatus.Stopped;
			}
			catch (Exception)
			{
				// A failed stop still ends in Stopped and is not logged.
				this.Status = ServiceControllerStatus.Stopped;
			}
		}

		/// <summary>The status of the executing service instance, including run, stop pending, stopped, etc.</summary>
		public ServiceControllerStatus Status
		{
			get { return this.status; }

			private set
			{
				// The field is set before the event fires so handlers read the new status.
				this.status = value;
				this.OnStatusChanged();
			}
		}

		/// <summary>Notifies of <see cref="Status"/> changes such as stopping, stopped, running, etc.</summary>
		protected virtual void OnStatusChanged()
		{
			var statusChanged = this.StatusChanged;
			if (statusChanged != null)
			{
				statusChanged(this);
			}
		}

		/// <summary>Notifies of <see cref="Status"/> changes such as stopping, stopped, running, etc.</summary>
		public event DebugServiceHostStatusChangedHandler StatusChanged;

		/// <summary>The service process run by this host.</summary>
		public ServiceProcess Process { get { return this.process; } }
	}
}
