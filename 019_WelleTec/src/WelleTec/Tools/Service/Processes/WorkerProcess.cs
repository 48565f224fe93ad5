/*
 * Wraps a BackgroundWorker in a service process. Starting runs DoWork on the worker if it is idle,
 * stopping requests cancellation, and completion is logged with any error. Subclasses supply the
 * work by overriding DoWork, which can poll CheckStopAndPause to notice both a service stop and a
 * cancelled worker.
 */
using System;
using System.ComponentModel;

using WelleTec.Tools.Diagnostics;

namespace WelleTec.Tools.Service.Processes
{
    public class WorkerProcess : ServiceProcess
    {
        private readonly BackgroundWorker worker;
        protected EzTrace trace;
        private readonly string workerName;

        public WorkerProcess(string workerName)
            : this(new BackgroundWorker(), workerName)
        { }

        public WorkerProcess(BackgroundWorker worker, string workerName)
        {
            this.worker = worker;
            this.workerName = workerName;
            this.trace = new EzTrace(this.workerName, "Worker Process");
            // Cancellation support is switched on because OnStop calls CancelAsync, which throws
            // without it.
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(this.DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.RunWorkerCompleted);
        }

        protected virtual void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.trace.Error(string.Format("\"{0}\" worker thread exited with an exception", this.workerName), e.Error);
                return;
            }
            this.trace.Verbose(string.Format("\"{0}\" worker thread shutdown", this.workerName));
        }

        protected virtual void DoWork(object sender, DoWorkEventArgs e)
        { }

        public bool CheckStopAndPause(TimeSpan maxWait)
        {
            // Cancellation is checked before and after the base wait, so a CancelAsync arriving
            // during that wait is still reported.
            return this.worker.CancellationPending || base.CheckStopAndPause(maxWait) || this.worker.CancellationPending;
        }

        protected override bool OnStart()
        {
            // IsBusy keeps RunWorkerAsync from throwing when the worker is still running, for
            // example after a stop whose DoWork has not returned yet.
            if (!this.worker.IsBusy)
            {
                this.trace.Verbose(string.Format("Starting \"{0}\" worker thread.", this.workerName));
                this.worker.RunWorkerAsync();
            }
            return base.OnStart();
        }

        protected override void OnStop()
        {
            if (this.worker.IsBusy)
            {
                this.trace.Verbose(string.Format("Requesting \"{0}\" worker thread shutdown.", this.workerName));
                // CancelAsync only sets CancellationPending; DoWork must notice it and return.
                this.worker.CancelAsync();
            }
            base.OnStop();
        }
    }
}
