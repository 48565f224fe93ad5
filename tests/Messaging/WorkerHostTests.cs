using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics;
using System.IO;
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
        protected override string OnGetMessageKey(WorkMessage messageBody)
        {
            return messageBody.Id;
        }
    }

    /// <summary>A worker plug-in: it fails "retry" once, so that message comes back through the queue.</summary>
    public class WorkService : IWorkService, IMessageFedService<WorkMessage>
    {
        public static readonly BlockingCollection<string> Processed = new BlockingCollection<string>();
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
            return new TypeCatalog(typeof(WorkServiceFactory));
        }
    }

    [Collection("Messaging")]
    public class WorkerHostTests
    {
        private static string Next()
        {
            string id;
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
            host.Start();
            try
            {
                var queue = cache.Get(typeof(WorkMessage), true);
                queue.Enqueue(new Message(new WorkMessage { Id = "retry" }, "retry"));
                Assert.Equal("retry", Next());
                Assert.Equal("retry", Next());
                queue.Enqueue(new Message(new WorkMessage { Id = "done" }, "done"));
                Assert.Equal("done", Next());

                var watch = Stopwatch.StartNew();
                while (queue.Count > 0 && watch.Elapsed < TimeSpan.FromSeconds(10))
                    Thread.Sleep(50);
                Assert.Equal(0, queue.Count);
                Assert.Null(queue.TakeOwnership(Guid.NewGuid(), TimeSpan.FromMinutes(1), TimeSpan.Zero));
                Assert.Equal(WorkerHostStatus.Running, host.Status);
            }
            finally
            {
                host.Shutdown();
            }
            Assert.Equal(WorkerHostStatus.Stopped, host.Status);
            Assert.Empty(WorkService.Processed);
        }
    }
}
