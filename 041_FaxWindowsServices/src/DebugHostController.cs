/*
 * Drives a DebugServiceHost by running each start or stop on a fresh BackgroundWorker thread, so
 * the caller is not blocked while the host changes state. StartAsync or StopAsync checks the host
 * status and packs the handler, command and arguments into a WorkerMessage. WorkerDoWork runs the
 * command in the background and records the host's resulting status in the message.
 * WorkerRunWorkerCompleted then passes that status to the handler. Host must be set before either
 * call.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;
using Fax.Localization;

namespace Fax.Windows.Services
{
	public class DebugHostController
	{
		public void StartAsync(CommandCompletionHandler handler, string[] args)
		{
			// Starting is allowed only from Stopped. Any other status throws at once rather than
			// queuing work.
			if(!CanStart) throw new InvalidOperationException(string.Format("Cannot start when service status is {0}.", Host.Status));
			var worker = GetWorker();
			worker.RunWorkerAsync(new WorkerMessage(handler, WorkerCommand.Start, args));
		}

		public void StopAsync(CommandCompletionHandler handler)
		{
			if(!CanStop) throw new InvalidOperationException(string.Format("Cannot start when service status is {0}.", Host.Status));
			var worker = GetWorker();
			worker.RunWorkerAsync(new WorkerMessage(handler, WorkerCommand.Stop, null));
		}

		public bool CanStart { get { return Host.Status == ServiceControllerStatus.Stopped; } }

		/// <summary>
		/// Stopping is allowed only from Running, so a host still in StartPending cannot be stopped
		/// yet.
		/// </summary>
		public bool CanStop { get { return Host.Status == ServiceControllerStatus.Running; } }

		public DebugServiceHost Host { get; set; }

		/// <summary>
		/// Each call builds a new worker, so two commands issued back to back run on separate
		/// threads and nothing here orders them.
		/// </summary>
		BackgroundWorker GetWorker()
		{
			var worker = new BackgroundWorker();
			worker.DoWork += WorkerDoWork;
			worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
			return worker;
		}

		enum WorkerCommand
		{
			Start,
			Stop
		}

		/// <summary>
		/// Being a struct, the message is copied into e.Argument and e.Result, and the copy stored
		/// in e.Result is the one that carries the updated Status.
		/// </summary>
		struct WorkerMessage
		{
			readonly CommandCompletionHandler handler;
			readonly WorkerCommand command;
			readonly string[] startArgs;
			ServiceControllerStatus status;

			public WorkerMessage(CommandCompletionHandler handler, WorkerCommand command, string[] startArgs)
			{
				this.handler = handler;
				this.command = command;
				this.startArgs = startArgs;
				status = ServiceControllerStatus.Running;
			}

			public CommandCompletionHandler Handler { get { return handler; } }

			public WorkerCommand Command { get { return command; } }

			public string[] StartArgs { get { return startArgs; } }

			public ServiceControllerStatus Status { get { return status; } set { status = value; } }
		}

		void WorkerDoWork(object sender, DoWorkEventArgs e)
		{
			// The worker thread does not get the caller's culture setup, so localized text
			// produced during start or stop uses the default culture.
			LocalizationHelper.AssignDefaultCulture();

			var message = (WorkerMessage) e.Argument;
			switch(message.Command)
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
			// Host.Start and Host.Stop catch their own failures and set Stopped, so a failed start
			// shows up in this status rather than as an error.
			message.Status = Host.Status;
			e.Result = message;
		}

		void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// An exception from WorkerDoWork, such as an unknown command, arrives here as e.Error
			// and is rethrown wrapped, and the handler is then not called.
			if(e.Error != null) throw new Exception("Async command failed.", e.Error);
			var message = (WorkerMessage) e.Result;
			if(message.Handler != null) message.Handler(Host, message.Status);
		}
	}
}
