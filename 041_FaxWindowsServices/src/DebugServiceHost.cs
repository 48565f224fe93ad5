/*
 * Runs a ServiceProcess in-process instead of under the service control manager, stepping through
 * the same statuses a real service passes through. Run stores the process and hands control to the
 * subclass's OnRun. Each status change raises StatusChanged, whose subscriber list is updated
 * without locks.
 */
using System;
using System.Threading.Tasks;
using System.ServiceProcess;
using Fax.Diagnostics;
using Fax.Localization;

namespace Fax.Windows.Services
{
	public abstract class DebugServiceHost : IServiceHost
	{
		private readonly Log log = new Log("Service Log Yet Again", "");
		ServiceProcess process;
		ServiceControllerStatus status = ServiceControllerStatus.Stopped;
		DebugServiceHostStatusChangedHandler statusChanged;

		protected abstract void OnRun();

		public void Run(ServiceProcess serviceProcess)
		{
			process = serviceProcess;
			OnRun();
		}

		public void RequestStop()
		{
			// Stop runs on a thread-pool task, so the caller returns before the status reaches
			// Stopped.
			Task.Factory.StartNew(Stop);
		}

		public void RequestAdditionalTime(int milliseconds) { }

		public void Start(string[] args)
		{
			try
			{
				// Status moves to StartPending and then Running, firing StatusChanged each time.
				// Any exception from Process.Start is logged and the status falls back to Stopped
				// instead of propagating.
				Status = ServiceControllerStatus.StartPending;
				Process.Start(args);
				Status = ServiceControllerStatus.Running;
			}
			catch(Exception e)
			{
				log.Error(LogLevel.Normal, e);
				Status = ServiceControllerStatus.Stopped;
			}
		}

		public void Stop()
		{
			try
			{
				Status = ServiceControllerStatus.StopPending;
				Process.Stop();
				Status = ServiceControllerStatus.Stopped;
			}
			catch(Exception)
			{
				// A failing Process.Stop is swallowed and the status still ends as Stopped.
				Status = ServiceControllerStatus.Stopped;
			}
		}

		public ServiceControllerStatus Status
		{
			get
			{
				return status;
			}
			private set
			{
				status = value;
				OnStatusChanged();
			}
		}

		protected virtual void OnStatusChanged()
		{
			// Reading the field once into a local means a handler removed on another thread
			// between the check and the call cannot leave a null to invoke.
			var method = statusChanged;
			if(method != null)
			{
				method.Invoke(this);
			}
		}

		public event DebugServiceHostStatusChangedHandler StatusChanged
		{
			add
			{
				var method = statusChanged;
				DebugServiceHostStatusChangedHandler test;
				// Retries until CompareExchange finds statusChanged unchanged since it was read,
				// so concurrent add and remove calls cannot drop each other's handlers.
				do
				{
					test = method;
					var combined = (DebugServiceHostStatusChangedHandler) Delegate.Combine(test, value);
					method = System.Threading.Interlocked.CompareExchange(ref statusChanged, combined, test);
				}
				while(method != test);
			}
			remove
			{
				var method = statusChanged;
				DebugServiceHostStatusChangedHandler test;
				do
				{
					test = method;
					var combined = (DebugServiceHostStatusChangedHandler) Delegate.Remove(test, value);
					method = System.Threading.Interlocked.CompareExchange(ref statusChanged, combined, test);
				}
				while(method != test);
			}
		}

		public ServiceProcess Process { get { return process; } }
	}
}
