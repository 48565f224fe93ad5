/*
 * Runs start and stop commands for a DebugServiceHost on a BackgroundWorker, so the caller does
 * not wait, and then reports the host's resulting status to a callback. StartAsync and StopAsync
 * check the host state and pack the command, the start arguments and the callback into a
 * WorkerMessage. WorkerDoWork runs that command against Host on a pool thread and stores the final
 * status in the message. WorkerRunWorkerCompleted unpacks the message and calls the callback. Host
 * must be assigned before any other member is used, because each of them reads it.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;

using Fax.Localization;

namespace Fax.Windows.Services {

    /// <summary>
    /// Manages the lifetime of a <see cref="DebugServiceHost"/>.
    /// </summary>
    public class DebugHostController {

        #region Command enum

        private enum WorkerCommand {
            Start,
            Stop,
        }

        #endregion


        #region DoWork message

        /// <summary>
        /// Carries a command to the worker and, once Status has been filled in, carries the result
        /// back to the completion side as e.Result.
        /// </summary>
        private struct WorkerMessage {
            private readonly CommandCompletionHandler handler;
            private readonly WorkerCommand command;
            private readonly string[] startArgs;
            private ServiceControllerStatus status;

            public WorkerMessage(CommandCompletionHandler handler, WorkerCommand command, string[] startArgs) {
                this.handler = handler;
                this.command = command;
                this.startArgs = startArgs;
                // Status stays Running until WorkerDoWork overwrites it with the host's real
                // status.
                this.status = ServiceControllerStatus.Running;
            }

            public CommandCompletionHandler Handler {
                get { return this.handler; }
            }

            public WorkerCommand Command {
                get { return this.command; }
            }

            public string[] StartArgs {
                get { return this.startArgs; }
            }

            public ServiceControllerStatus Status {
                get { return this.status; }
                set { this.status = value; }
            }

        }

        #endregion


        public void StartAsync(CommandCompletionHandler handler, string[] args) {
            // Starting is allowed only from Stopped, so a host that is StartPending, Running or
            // StopPending makes this throw.
            if (!CanStart)
                throw new InvalidOperationException(String.Format("Cannot start when service status is {0}.", Host.Status));

            // A new worker is created for each call, because RunWorkerAsync throws on a worker
            // that is still busy.
            BackgroundWorker worker = GetWorker();
            worker.RunWorkerAsync(new WorkerMessage(handler, WorkerCommand.Start, args));
        }

        public void StopAsync(CommandCompletionHandler handler) {
            if (!CanStop)
                throw new InvalidOperationException(String.Format("Cannot start when service status is {0}.", Host.Status));

            BackgroundWorker worker = GetWorker();
            worker.RunWorkerAsync(new WorkerMessage(handler, WorkerCommand.Stop, null));
        }


        #region DoWork

        private BackgroundWorker GetWorker() {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += WorkerDoWork;
            worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
            return worker;
        }

        private void WorkerDoWork(object sender, DoWorkEventArgs e) {
            // Force the culture used by the service.
            LocalizationHelper.AssignDefaultCulture();
            // WorkerMessage is a struct, so this unboxes a copy; the change to Status below
            // reaches the completion handler only because the copy is boxed again into e.Result.
            WorkerMessage message = (WorkerMessage)e.Argument;
            switch (message.Command) {

                case WorkerCommand.Start:
                    // DebugServiceHost.Start and Stop catch their own exceptions, so a failed
                    // start shows up here as Stopped status rather than as e.Error.
                    Host.Start(message.StartArgs);
                    break;

                case WorkerCommand.Stop:
                    Host.Stop();
                    break;

                default:
                    throw new InvalidOperationException(String.Format("Unknown command '{0}'.", message.Command));

            }
            message.Status = Host.Status;
            e.Result = message;
        }

        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // When DoWork threw, reading e.Result would itself throw, so the error is checked
            // first and wrapped.
            if (e.Error != null)
                throw new Exception("Async command failed.", e.Error);

            WorkerMessage message = (WorkerMessage)e.Result;
            // A null handler is allowed; the command still runs, and only the notification is
            // skipped.
            if (message.Handler != null)
                message.Handler(Host, message.Status);
        }

        #endregion



        public bool CanStart {
            get { return Host.Status == ServiceControllerStatus.Stopped; }
        }

        public bool CanStop {
            get { return Host.Status == ServiceControllerStatus.Running; }
        }


        /// <summary>
        /// The host being controlled.
        /// </summary>
        public DebugServiceHost Host {
            get;
            set;
        }

    }

}
