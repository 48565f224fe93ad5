/*
 * Hosts the work services that a set of factories build, and steps them through a lifecycle
 * recorded in Status. Initialize creates a service and a feed per factory, registers each feed
 * with the Dispatcher, and initializes the services. Start requires Initialized and then starts
 * the services before the dispatcher. Suspend and Resume only stop and restart the dispatcher
 * threads. Shutdown stops the dispatcher before stopping and then shutting down the services.
 * Install, Uninstall and Restore purge each factory's queues without creating any service.
 */
namespace Fax.WorkerHost
{
    using Fax.Applications;
    using Fax.Diagnostics;
    using Fax.Installation;
    using Fax.Localization;
    using Fax.Reflection;
    using Fax.WorkerContract.Services;
    using Fax.Metrics.Performance;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Status starts at Unstarted, the zero value, until Initialize runs.
    /// </summary>
    public enum WorkerHostStatus
    {
        Unstarted,
        Initializing,
        Starting,
        Running,
        Stopping,
        Stopped,
        Suspending,
        Suspended,
        Resuming,
        Initialized
    }

    public class WorkerHost
    {
        private static readonly Log log = new Log("WorkerHost", "Diagnostics related to the worker host.");

        private readonly List<IWorkServiceFactory> factories;
        private readonly Dispatcher dispatcher = new Dispatcher();
        private readonly List<IWorkService> services = new List<IWorkService>();


        public WorkerHostStatus Status { get; private set; }

        protected List<IWorkService> Services { get { return services; } }

        public WorkerHost()
        {
            // Factories are discovered once here and stay fixed for the host's lifetime.
            factories = new ComponentImporter<IWorkServiceFactory>(allowRecompose: false).Instances.ToList();
        }

        public WorkerHost(IEnumerable<IWorkServiceFactory> factories)
        {
            // ToList makes a private copy, so later changes to the caller's sequence don't affect
            // the host.
            this.factories = factories.ToList();
        }

        /// <summary>
        /// The service is created first because the feed is built from it. The factory's
        /// LongRunning flag picks the dispatcher group that will run the feed.
        /// </summary>
        private void AddService(IWorkServiceFactory factory)
        {
            IWorkService service = factory.CreateService();

            Fax.WorkerContract.Feeds.IFeed feed = factory.CreateFeed(service);

            Services.Add(service);

            dispatcher.RegisterDispatchee(new FeedDispatchee(feed, factory.LongRunning));
        }

        public void Initialize()
        {
            using (ApplicationServices.Get<ProfilerProvider>().Record("WorkerHost.Initialize"))
            {
                // Services and the dispatcher's feeds are both cleared, so a second Initialize
                // does not register every feed again.
                Services.Clear();
                dispatcher.ClearDispatchees();

                foreach (IWorkServiceFactory factory in factories)
                {
                    AddService(factory);
                }

                // Status changes only after every service and feed has been created. If a factory
                // throws, Status keeps its earlier value.
                Status = WorkerHostStatus.Initializing;

                foreach (IWorkService service in Services)
                {
                    service.Initialize();
                }

                Status = WorkerHostStatus.Initialized;
            }
        }

        public void Start()
        {
            // Start is allowed only straight after Initialize, so a host that has been shut down
            // (Stopped) must be initialized again.
            if (Status != WorkerHostStatus.Initialized)
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "StartWhenUninitialized",
                        "Cannot start worker host without first initializing it."));

            using (ApplicationServices.Get<ProfilerProvider>().Record("WorkerHost.Start"))
            {
                try
                {
                    Status = WorkerHostStatus.Starting;

                    foreach (IWorkService service in Services)
                    {
                        service.Start();
                    }

                    dispatcher.Start();

                    Status = WorkerHostStatus.Running;
                }
                catch (Exception ex)
                {
                    // On failure every service is stopped and shut down, including ones that never
                    // started. Status ends as Stopped before the exception is rethrown.
                    log.Error(LogLevel.Critical, "Error during initialization/start-up.  Shutting services down: {0}", ex);

                    Shutdown();

                    throw;
                }
            }
        }

        public void Shutdown()
        {
            using (ApplicationServices.Get<ProfilerProvider>().Record("WorkerHost.Shutdown"))
            {
                Status = WorkerHostStatus.Stopping;

                // The dispatcher stops first, waiting up to one minute, so feeds stop running
                // before their services do.
                dispatcher.Shutdown();

                foreach (IWorkService service in Services)
                {
                    service.Stop();
                }

                // Every service is stopped before any of them is shut down.
                foreach (IWorkService service in Services)
                {
                    service.Shutdown();
                }

                Status = WorkerHostStatus.Stopped;
            }
        }

        public void Suspend()
        {
            // Suspend is allowed only while Running. The dispatcher waits up to ten minutes for
            // feeds to return.
            if (Status != WorkerHostStatus.Running)
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "CannotSuspendWhenNotStarted",
                        "Cannot Suspend when Worker Host is in the {0} state.", Status));

            using (ApplicationServices.Get<ProfilerProvider>().Record("WorkerHost.Suspend"))
            {
                Status = WorkerHostStatus.Suspending;

                dispatcher.Suspend();

                Status = WorkerHostStatus.Suspended;
            }
        }

        public void Resume()
        {
            // Resume is allowed only from Suspended. It restarts the dispatcher with the feeds
            // registered at Initialize.
            if (Status != WorkerHostStatus.Suspended)
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "CannotResumeWhenNotSuspended",
                        "Cannot Resume when Worker Host is in the {0} state.", Status));

            using (ApplicationServices.Get<ProfilerProvider>().Record("WorkerHost.Resume"))
            {
                Status = WorkerHostStatus.Resuming;

                dispatcher.Resume();

                Status = WorkerHostStatus.Running;
            }
        }

        public void Install(InstallerEventArgs args)
        {
            if (args.Clean)
            {
                Clean();
            }
        }

        public void Uninstall(UninstallEventArgs args)
        {
            if (!args.Clean) return;

            Clean();
        }

        public void Restore()
        {
            Clean();
        }

        /// <summary>
        /// Purges every factory and logs the count, which equals the number of factories.
        /// </summary>
        private void Clean()
        {
            int count = 0;

            foreach (IWorkServiceFactory factory in factories)
            {
                count++;

                factory.Purge();
            }

            log.Info(LogLevel.Normal, new LocalizedString(this.GetType(), "PurgedQueuesMessage",
                "{0} queues purged.", count));
        }
    }

    public static class WorkerHostContext
    {
        /// <summary>
        /// A static slot that holds one host instance for the whole process.
        /// </summary>
        public static WorkerHost Host { get; set; }
    }
}
