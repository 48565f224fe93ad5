/*
 * Runs the worker host end to end, using in-memory queues and a plug-in found through a catalog
 * that holds one factory type, and checks the timing of the weekly feed. WorkService records each
 * message it handles in a static collection. It returns false for the first "retry" delivery,
 * which sends that message back through the queue, so it is seen twice. The host test reads that
 * collection in the order messages are handled, then checks that the queue drained and the host
 * stopped. The weekly test sets the feed's last run to one week back and ticks the feed twice.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Fax.Applications;
using Fax.Messaging;
using Fax.Messaging.Queueing;
using Fax.Reflection;
using Fax.WorkerContract;
using Fax.WorkerContract.Feeds;
using Fax.WorkerContract.Services;
using Fax.WorkerHost;
using Xunit;

namespace Fax.Suite.Tests.Messaging
{
    public class WorkMessage : IServerMessage
    {
        public string Id { get; set; }
    }

    public class WorkMessageEndpoint : MessageEndpoint<WorkMessage, string>
    {
        /// <summary>
        /// The key is the Id, the same string the test passes as the key when it enqueues a
        /// message.
        /// </summary>
        protected override string OnGetMessageKey(WorkMessage messageBody)
        {
            return messageBody.Id;
        }
    }

    /// <summary>A worker plug-in: it fails "retry" once, so that message comes back through the queue.</summary>
    public class WorkService : IWorkService, IMessageFedService<WorkMessage>
    {
        /// <summary>
        /// Static because the factory creates the service instances, so the results can only be
        /// reached here; the end of the host test expects it to be drained.
        /// </summary>
        public static readonly BlockingCollection<string> Processed = new BlockingCollection<string>();
        /// <summary>
        /// Kept per instance, so the single failure happens once per service instance.
        /// </summary>
        private bool retried;

        public void Initialize() { }
        public void Start() { }
        public void Stop() { }
        public void Shutdown() { }

        public TimeSpan InitialTimeEstimate
        {
            get { return TimeSpan.FromMinutes(1); }
        }

        public bool ProcessMessage(IMessenger feed, CancellationToken cancellationToken, WorkMessage message)
        {
            Processed.Add(message.Id);
            // Any id other than retry succeeds; retry fails only on its first delivery.
            if (message.Id != "retry" || retried)
                return true;
            retried = true;
            return false;
        }
    }

    [ExportWorkServiceFactory]
    public class WorkServiceFactory : MessageFedServiceFactory<WorkMessage, WorkService>
    {
        public WorkServiceFactory() : base("Test worker", "Processes test messages.")
        {
        }
    }

    public class TestCatalogFactory : IComposablePartCatalogFactory
    {
        public ComposablePartCatalog Create()
        {
            // The catalog holds only this factory, so the host finds just this one worker.
            return new TypeCatalog(typeof(WorkServiceFactory));
        }
    }

    public class CountingWeeklyService : IWeeklyFedService
    {
        public int Runs;

        public void Execute(CancellationToken cancellation)
        {
            Runs++;
        }
    }

    public class FixedWeeklyCriteriaFactory : IWeeklyFedServiceCriteriaFactory
    {
        private readonly IWeeklyFedServiceCriteria criteria;

        public FixedWeeklyCriteriaFactory(IWeeklyFedServiceCriteria criteria)
        {
            this.criteria = criteria;
        }

        public IWeeklyFedServiceCriteria GetCriteria()
        {
            return criteria;
        }
    }

    [Collection("Messaging")]
    public class WorkerHostTests
    {
        private static string Next()
        {
            string id;
            // Waits up to 20 seconds for the next handled id and returns null on timeout, so a
            // stuck host fails an assertion instead of hanging.
            return WorkService.Processed.TryTake(out id, TimeSpan.FromSeconds(20)) ? id : null;
        }

        [Fact]
        public void WorkerHostLoadsPluginAndRunsWorkItems()
        {
            var cache = new MessageQueueCache(new MemoryMessageQueueFactory());
            ApplicationServices.Register<IMessageQueueCache>(cache);
            ApplicationServices.Register<IMessageEndpoint<WorkMessage>>(new WorkMessageEndpoint());
            ApplicationServices.Register<IComposablePartCatalogFactory>(new TestCatalogFactory());

            var host = new WorkerHost.WorkerHost();
            host.Initialize();
            // A second Initialize must not leave the first services' feeds registered as well.
            host.Initialize();
            // Shutdown in the finally block stops processing even when an assertion fails.
            host.Start();
            try
            {
                var queue = cache.Get(typeof(WorkMessage), true);
                queue.Enqueue(new Message(new WorkMessage { Id = "retry" }, "retry"));
                Assert.Equal("retry", Next());
                // The second retry is the redelivery that follows the false return.
                Assert.Equal("retry", Next());
                queue.Enqueue(new Message(new WorkMessage { Id = "done" }, "done"));
                Assert.Equal("done", Next());

                var watch = Stopwatch.StartNew();
                // Polls for up to ten seconds until the handled messages have left the queue.
                while (queue.Count > 0 && watch.Elapsed < TimeSpan.FromSeconds(10))
                    Thread.Sleep(50);
                Assert.Equal(0, queue.Count);
                // There is nothing left to take either, checked with a zero wait.
                Assert.Null(queue.TakeOwnership(Guid.NewGuid(), TimeSpan.FromMinutes(1), TimeSpan.Zero));
                Assert.Equal(WorkerHostStatus.Running, host.Status);
            }
            finally
            {
                host.Shutdown();
            }
            Assert.Equal(WorkerHostStatus.Stopped, host.Status);
            // Nothing was handled beyond the three ids read above.
            Assert.Empty(WorkService.Processed);
        }

        [Fact]
        public void WeeklyFeedRunsInTheWindowAWeekAfterItsLastRun()
        {
            var now = DateTime.UtcNow;
            // The offset counts from the start of Sunday: today's DayOfWeek index in days, plus
            // the current time of day, minus one minute. For example, Tuesday at 10:00 gives 2
            // days 09:59, so now falls one minute after the scheduled time.
            var weeklyTime = TimeSpan.FromDays((int)now.DayOfWeek) + now.TimeOfDay - TimeSpan.FromMinutes(1);
            var service = new CountingWeeklyService();
            var feed = new WeeklyFeed(service, new FixedWeeklyCriteriaFactory(
                new WeeklyFedServiceCriteria(TimeSpan.FromMinutes(30), new[] { weeklyTime })), "Weekly test");
            // The last run was in the same window one week ago.
            typeof(WeeklyFeed).GetField("lastActivityTime", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(feed, (DateTime?)now.AddDays(-7));

            // First tick: a week has passed since the last run, so the service runs.
            feed.Feed(CancellationToken.None);
            Assert.Equal(1, service.Runs);
            // A second tick in the same window does not run it again.
            feed.Feed(CancellationToken.None);
            Assert.Equal(1, service.Runs);
        }
    }
}
