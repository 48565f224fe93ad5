using System;
using System.ComponentModel;
using System.ServiceProcess;
using Fax.Localization;

namespace Fax.Windows.Services
{
	/// <summary>A remote control (virtual model of <see cref="System.ServiceProcess.ServiceController"/>) for a <seealso cref="DebugServiceHost"/>.</summary>
	public class DebugHostController
	{
		private enum WorkerCommand
		{
			Start,
			Stop
		}

		private struct WorkerMessage
		{
			private readonly CommandCompletionHandler handler;
			private readonly WorkerCommand command;
			private readonly string[] startArgs;
			private ServiceControllerStatus status;

			public WorkerMessage(CommandCompletionHandler handler, WorkerCommand command, string[] startArgs)
			{
				this.handler = handler;
				this.command = command;
				this.startArgs = startArgs;
				// Overwritten with the host status after the command runs, so this value never
				// reaches the handler.
				this.status = ServiceControllerStatus.Running;
			}

			public CommandCompletionHandler Handler
			{
				get { return handler; }
			}

			public WorkerCommand Command
			{
				get { return command; }
			}

			public string[] StartArgs
			{
				get { return startArgs; }
			}

			public ServiceControllerStatus Status
			{
				get { return status; }
				set { this.status = value; }
			}
		}

		/// <summary>Starts the related service asynchronously. Partially emulates the remote calls made by the Windows Service Control Manager to start related Windows Services.</summary>
		/// <param name="handler">An optional method to handle completion of the command.</param>
		/// <param name="args">An optional argument.</param>
		public void StartAsync(CommandCompletionHandler handler, string[] args)
		{
			// Starting is only allowed from Stopped; any pending or running state throws before a
			// worker is made.
			if (!CanStart)
			{
				throw new InvalidOperationException(string.Format("Cannot start when service status is {0}.", Host.Status));
			}

			var worker = this.GetWorker();
			worker.RunWorkerAsync(new WorkerMessage(handler, WorkerCommand.Start, args));
		}

		/// <summary>Stops the related service asynchronously. Partially emulates the remote calls made by the Windows Service Control Manager to stop Windows Services.</summary>
		/// <param name="handler">An optional method to handle completion of the command.</param>
		public void StopAsync(CommandCompletionHandler handler)
		{
			// Stopping is only allowed from Running.
			if (!CanStop)
			{
				throw new InvalidOperationException(string.Format("Cannot stop when service status is {0}.", Host.Status));
			}

			var worker = this.GetWorker();
			worker.RunWorkerAsync(new WorkerMessage(handler, WorkerCommand.Stop, null));
		}

		/// <summary>The executing service can be started.</summary>
		public bool CanStart
		{
			get { return Host.Status == ServiceControllerStatus.Stopped; }
		}

		/// <summary>The executing service can be stopped.</summary>
		public bool CanStop
		{
			get { return Host.Status == ServiceControllerStatus.Running; }
		}

		/// <summary>The debug host controlled by this instance.</summary>
		public DebugServiceHost Host { get; set; }

		private BackgroundWorker GetWorker()
		{
			// A new worker is made for each command, so two commands sent close together may run
			// at the same time.
			var worker = new BackgroundWorker();
			worker.DoWork += this.WorkerDoWork;
			worker.RunWorkerCompleted += this.WorkerRunWorkerCompleted;
			return worker;
		}

		private void WorkerDoWork(object sender, DoWorkEventArgs e)
		{
			// Worker threads do not get the default culture on their own, so it is set before the
			// host runs localized code.
			LocalizationHelper.AssignDefaultCulture();
			var message = (WorkerMessage)e.Argument;
			switch (message.Command)
			{
				case WorkerCommand.Start:
					Host.Start(message.StartArgs);
					break;
				case WorkerCommand.Stop:
					Host.Stop();
					break;
				default:
					throw new InvalidOperationException(string.Format("Unknown command '{0}'.", message.Command));
			}

			// The status is read after the command ends, so the handler sees the outcome, such as
			// Stopped after a failed start.
			message.Status = Host.Status;
			e.Result = message;
		}

		private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				// A failure in the work is thrown again on the completion path with the first
				// error kept as the inner exception.
				throw new Exception("Async command failed.", e.Error);
			}

			var message = (WorkerMessage)e.Result;
			if (message.Handler != null)
			{
				message.Handler(this.Host, message.Status);
			}
		}
	}
}
