/*
 * Base class for a service that does its work on one worker thread and coordinates shutdown
 * through two events. OnStart resets both events and starts the worker in Run, which calls the
 * overridable OnRun. OnStop signals stopEvent and blocks until Run signals stoppedEvent. If OnRun
 * returns or throws without a stop request, Run asks the host to stop the service, so the process
 * does not keep running with no work. Subclasses watch CheckStop or StopEvent to learn when to
 * return.
 */
using System;
using System.Threading;
using Fax.Applications;
using Fax.Configuration;
using Fax.Diagnostics;
using Fax.Localization;
using Fax.Processes;

namespace Fax.Windows.Services
{
    public abstract class SimpleServiceProcess : ServiceProcess
    {
        /// <summary>
        /// Signalled by OnStop to ask OnRun to return.
        /// </summary>
        readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Signalled by Run's finally block once the worker has finished, whether OnRun returned or
        /// threw.
        /// </summary>
        readonly ManualResetEvent stoppedEvent = new ManualResetEvent(false);
        readonly Log log;
        readonly ServiceSettingsProvider settingsProvider;
        Thread worker;

        protected SimpleServiceProcess(IExtendedServiceDescriptor descriptor) : base(descriptor)
        {
            this.log = new Log(descriptor.ServiceName, new LocalizedString(this.GetType(), "LogDescription", "Diagnostics related to '{0}'.", descriptor.Name));
            this.settingsProvider = new ServiceSettingsProvider(ApplicationServices.Get<IProductInfoProvider>().Info.SettingsFolder, descriptor.ServiceName);
        }

        protected override void OnStart(string[] args)
        {
            // Both events are reset before the worker starts so a signal left from an earlier
            // start does not end the new run at once.
            this.stoppedEvent.Reset();
            this.stopEvent.Reset();
            this.worker = new Thread(this.Run);
            Fax.Localization.LocalizationHelper.AssignDefaultCulture(this.worker);
            this.worker.Start();
        }

        protected override void OnStop()
        {
            this.stopEvent.Set();
            // Blocks until Run's finally block sets stoppedEvent.
            this.stoppedEvent.WaitOne();
        }

        void Run()
        {
            this.Log.Info(LogLevel.Verbose, new LocalizedString(this.GetType(), "ProcessRunning", "Service process running"));

            try
            {
                this.OnRun();
                this.Log.Info(LogLevel.Verbose, new LocalizedString(this.GetType(), "ProcessEndedNormally", "Service process ended normally."));
            }
            catch (Exception exception)
            {
                this.Log.Error(LogLevel.Critical, new LocalizedString(this.GetType(), "ProcessEndedAbnormally", "Service process ended abnormally: {0}"), exception);
            }
            finally
            {
                // A clear stopEvent means OnRun ended on its own, so the host is asked to stop the
                // service to match.
                if (!this.CheckStop)
                {
                    this.Host.RequestStop();
                }

                // Set last so OnStop returns only after logging and any stop request have been
                // made.
                this.stoppedEvent.Set();
            }
        }

        /// <summary>
        /// The default waits for the stop signal and does no work; subclasses override it with
        /// their own loop.
        /// </summary>
        protected virtual void OnRun()
        {
            this.stopEvent.WaitOne();
        }

        protected bool CheckStop
        {
            // A zero timeout tests the event without blocking, so a worker loop can poll it
            // between units of work.
            get { return this.stopEvent.WaitOne(0, false); }
        }

        protected WaitHandle StopEvent
        {
            get { return this.stopEvent; }
        }

        public Log Log
        {
            get { return this.log; }
        }

        protected void RequestAdditionalTime(TimeSpan time)
        {
            // The cast drops fractions of a millisecond: 1.5 seconds becomes 1500.
            var milliseconds = (int) time.TotalMilliseconds;

            this.Log.Info(LogLevel.Diagnostic, new LocalizedString(this.GetType(), "RequestingAdditionalTime", "Service process is requesting an additional {0} milliseconds to complete the pending operation.", milliseconds));
            this.Host.RequestAdditionalTime(milliseconds);
        }

        protected ServiceSettingsProvider Settings
        {
            get { return this.settingsProvider; }
        }
    }
}
