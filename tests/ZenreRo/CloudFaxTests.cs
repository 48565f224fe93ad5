/*
 * Runs ZenreRoClient against a MessagingService created in the test, listening on a loopback port,
 * so each fax is sent, polled and written to a temporary outbox within the test process. The
 * constructor registers a profiler provider if none exists, picks a free port and opens the
 * service with one account. Dispose disposes the service. xUnit builds a new instance for each
 * fact, so each fact gets its own port and outbox. Client builds single-attempt clients, and
 * FinalStatus polls until a job leaves InProgress. The facts cover a delivered two-page fax and
 * the ways a send can fail.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using Fax.Applications;
using Fax.Metrics.Performance;
using Fax.ZenreRoApi;
using Xunit;
using ZenreRo.Messaging;

namespace Fax.Suite.Tests.ZenreRo
{
    /// <summary>
    /// ZenreRoClient against the loopback stand-in of the hosted ZenreRo messaging service (stubs/ZenreRo.Messaging).
    /// </summary>
    public class CloudFaxTests : IDisposable
    {
        // Two 8x1 pixel bilevel pages.
        private const string TwoPageTiff = "SUkqAAoAAAAAAAgAAAEDAAEAAAAIAAAAAQEDAAEAAAABAAAAAgEDAAEAAAABAAAAAwEDAAEAAAABAAAABgEDAAEAAAAAAAAAEQEEAAEAAAAIAAAAFgEDAAEAAAABAAAAFwEEAAEAAAABAAAAcgAAAAAACAAAAQMAAQAAAAgAAAABAQMAAQAAAAEAAAACAQMAAQAAAAEAAAADAQMAAQAAAAEAAAAGAQMAAQAAAAAAAAARAQQAAQAAAHAAAAAWAQMAAQAAAAEAAAAXAQQAAQAAAAEAAAAAAAAA";

        /// <summary>
        /// The folder name is unique per test instance. The service writes received pages here, and
        /// the first fact reads one back.
        /// </summary>
        private readonly string outbox = Path.Combine(Path.GetTempPath(), "zenrero-" + Guid.NewGuid().ToString("N"));
        private readonly MessagingService service;
        private readonly string url;

        public CloudFaxTests()
        {
            // ApplicationServices is shared across test instances, so the provider is registered
            // only when absent and a later instance does not register a second one.
            if (ApplicationServices.TryGet<ProfilerProvider>() == null)
                ApplicationServices.Register(new ProfilerProvider());
            Directory.CreateDirectory(outbox);
            // Port 0 lets the operating system choose a free port. The listener is stopped right
            // after the port is read so the service can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/soap/sync";
            listener.Stop();
            service = new MessagingService(outbox);
            // This is the only account the service knows, so Client("wrong") reaches the
            // credential failure.
            service.Accounts["channel1"] = "secret";
            service.Open(url);
        }

        public void Dispose()
        {
            service.Dispose();
        }

        private ZenreRoClient Client(string password = "secret")
        {
            // MaxAttempts = 1 limits each call to a single attempt, so the failures in the second
            // fact come from that one try.
            return new ZenreRoClient { ServiceUri = new Uri(url), Username = "channel1", Password = password, MaxAttempts = 1 };
        }

        private static StatusResult FinalStatus(ZenreRoClient client, string jobId)
        {
            var timer = Stopwatch.StartNew();
            StatusResult status;
            // Polls every 100 ms. After 20 seconds it returns the last status it got, even
            // InProgress, so a stuck job fails the assertions instead of hanging the test.
            while ((status = client.GetStatus(jobId)).Status == DeliveryStatus.InProgress && timer.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(100);
            return status;
        }

        [Fact]
        public void Send_SubmitsTheFax_AndGetStatusReportsItsDelivery()
        {
            byte[] tiff = Convert.FromBase64String(TwoPageTiff);
            using (ZenreRoClient client = Client())
            {
                // The destination has spaces and a plus sign, but the outbox file checked below is
                // named from its digits only, 15550100123.
                string jobId = client.Send("M1", "order-42", "+1 555 0100 123", true, new List<byte[]> { tiff }, billingcode: "B7");

                StatusResult status = FinalStatus(client, jobId);
                Assert.Equal(jobId, status.JobId);
                Assert.Equal(DeliveryStatus.Success, status.Status);
                Assert.Equal("order-42", status.CustomId);
                Assert.Equal(2, status.Pages);
                Assert.Equal(MessagingService.BaudRate, status.BaudRate);
                // The service reports a fixed one-second transmission, so Ended must equal Started
                // plus exactly one second.
                Assert.Equal(status.Started.AddSeconds(1), status.Ended);
                // The file name is the number's digits, the part of the job id after '+', and the
                // suffix _1. The bytes must equal the submitted TIFF, so the document is stored
                // unchanged.
                Assert.Equal(tiff, File.ReadAllBytes(Path.Combine(outbox, "15550100123_" + jobId.Split('+')[1] + "_1.tif")));
            }
        }

        [Fact]
        public void Failures_AreReportedAsTheClientsErrorsAndFailedStatus()
        {
            var tiffs = new List<byte[]> { Convert.FromBase64String(TwoPageTiff) };
            using (ZenreRoClient wrongPassword = Client("wrong"))
            {
                // A wrong password makes Send throw InvalidCredentialException, and the client
                // also keeps that exception in MostRecentError.
                Assert.Throws<InvalidCredentialException>(() => wrongPassword.Send("M2", "", "5550100123", false, tiffs));
                Assert.IsType<InvalidCredentialException>(wrongPassword.MostRecentError);
            }

            using (ZenreRoClient client = Client())
            {
                // A destination of only a space is rejected by Send with a plain Exception.
                // Assert.Throws demands that exact type, not a subclass.
                Exception rejected = Assert.Throws<Exception>(() => client.Send("M3", "", " ", false, tiffs));
                Assert.Equal("The message has no fax destination.", rejected.Message);

                // "555-12" has only five digits, yet Send still returns a job id. The failure
                // appears only in the polled status, as code 5104 with its message.
                StatusResult failed = FinalStatus(client, client.Send("M4", "short", "555-12", false, tiffs));
                Assert.Equal(DeliveryStatus.Failed, failed.Status);
                Assert.Equal(5104, failed.FailureCode);
                Assert.Equal("Number has too few digits.", failed.FailureMessage);
            }
        }
    }
}
