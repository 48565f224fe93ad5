/*
 * Drives a ServiceProcess through a DebugServiceHost subclass that starts the service as soon as
 * the host runs, then stops it through a DebugHostController. RecordingService logs each OnStart
 * and OnStop call, and ConsoleHost logs each status it reports. The tests can then check both the
 * order of the calls and the sequence of statuses. A second case checks that a start which throws
 * leaves the host Stopped and that stopping it then throws.
 */
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using Fax.Windows.Services;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// A service run in debug mode: DebugServiceHost runs a ServiceProcess outside the service manager and
    /// DebugHostController starts and stops it on a worker thread.
    /// </summary>
    public class ServiceHostTests
    {
        class RecordingService : ServiceProcess
        {
            public readonly List<string> Calls = new List<string>();

            public RecordingService() : base(new ExtendedServiceDescriptor { ServiceName = "FaxTestService", EventSourceName = "FaxTestSource" }) { }

            /// <summary>
            /// Joining the arguments puts what the host passed into the log, for example start
            /// -launch.
            /// </summary>
            protected override void OnStart(string[] args) { Calls.Add("start " + string.Join(" ", args)); }

            protected override void OnStop() { Calls.Add("stop"); }
        }

        class FailingService : RecordingService
        {
            /// <summary>
            /// Throws from OnStart, so the host must end up Stopped rather than Running.
            /// </summary>
            protected override void OnStart(string[] args) { throw new System.InvalidOperationException("no modem"); }
        }

        /// <summary>Console host: starts the process at once, as a service's debug mode does.</summary>
        class ConsoleHost : DebugServiceHost
        {
            public readonly List<ServiceControllerStatus> Changes = new List<ServiceControllerStatus>();

            /// <summary>
            /// Subscribing in the constructor captures every status change from the first Start
            /// onward.
            /// </summary>
            public ConsoleHost() { StatusChanged += host => Changes.Add(host.Status); }

            /// <summary>
            /// Starts as soon as the host is run, so service.Run returns with the service already
            /// Running.
            /// </summary>
            protected override void OnRun() { Start(new[] { "-launch" }); }
        }

        [Fact]
        public void RunsAServiceInDebugMode()
        {
            var service = new RecordingService();
            var host = new ConsoleHost();
            // Run links the service and the host to each other, as the two Same checks below show,
            // and then calls OnRun.
            service.Run(host);

            Assert.Same(host, service.Host);
            Assert.Same(service, host.Process);
            Assert.Equal(ServiceControllerStatus.Running, host.Status);

            var controller = new DebugHostController { Host = host };
            // A host that is already running cannot be started again.
            Assert.False(controller.CanStart);
            var stopped = new ManualResetEventSlim();
            ServiceControllerStatus reported = ServiceControllerStatus.Running;
            // The callback runs on the controller's worker thread, which is why an event and a
            // bounded wait are used.
            controller.StopAsync((h, status) => { reported = status; stopped.Set(); });
            Assert.True(stopped.Wait(10000));

            Assert.Equal(ServiceControllerStatus.Stopped, reported);
            Assert.Equal("start -launch,stop", string.Join(",", service.Calls));
            // Every transition is reported, the pending states included.
            Assert.Equal("StartPending,Running,StopPending,Stopped", string.Join(",", host.Changes));
            Assert.True(controller.CanStart);
        }

        [Fact]
        public void AFailedStartLeavesTheHostStopped()
        {
            var host = new ConsoleHost();
            new FailingService().Run(host);

            Assert.Equal(ServiceControllerStatus.Stopped, host.Status);
            // Stopping a host that never reached Running throws immediately, so the callback is
            // never used and can be null.
            Assert.Throws<System.InvalidOperationException>(() => new DebugHostController { Host = host }.StopAsync(null));
        }
    }
}
