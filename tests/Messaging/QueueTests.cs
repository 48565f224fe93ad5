/*
 * Runs the file queue and the SMTP connector against real folders and settings files. The first
 * test feeds one matching file through a FileFeed and, while the service is processing it, tries
 * to claim a file through a second queue on the same folder. The other two tests start the
 * connector, wait by polling against a deadline, and then inspect its private client or the files
 * it leaves. Each test removes what it created in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Threading;
using Fax.Messaging.Queueing;
using Fax.WorkerContract.Feeds;
using WelleTec.DocTransport;
using Xunit;

namespace Fax.Suite.Tests.Messaging
{
    /// <summary>
    /// Tests in this xUnit collection never run in parallel with each other; both SMTP tests write
    /// SmtpSettings.xml in the working folder.
    /// </summary>
    [Collection("Messaging")]
    public class QueueTests
    {
        private class FileService : IFileFedService
        {
            public string Path;
            public Message TakenMeanwhile;
            public FileMessageQueue Other;

            public TimeSpan InitialTimeEstimate
            {
                get { return TimeSpan.FromMinutes(1); }
            }

            public void ProcessFile(IMessenger messenger, string path)
            {
                Path = path;
                // Tries to claim a message from the same folder while this file is being
                // processed; the test expects null, so the file in hand is not offered to a second
                // taker.
                TakenMeanwhile = Other.TakeOwnership(Guid.NewGuid(), TimeSpan.FromMinutes(1), TimeSpan.Zero);
            }
        }

        [Fact]
        public void FileQueueHandsEachFileToOneTakerAndDeletesIt()
        {
            var folder = Path.Combine(Path.GetTempPath(), "msgfilequeue-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var file = Path.Combine(folder, "fax1.xml");
                File.WriteAllText(file, "<fax/>");
                File.WriteAllText(Path.Combine(folder, "other.txt"), "");
                // A MinimumFileAge of zero lets the just-written file be taken at once, and the
                // *.xml pattern leaves other.txt alone.
                var queue = new FileMessageQueue(folder, "*.xml") { MinimumFileAge = TimeSpan.Zero };
                var service = new FileService { Other = new FileMessageQueue(folder, "*.xml") { MinimumFileAge = TimeSpan.Zero } };
                var feed = new FileFeed(service, new FileFedServiceCriteriaFactory(new FileFedServiceCriteria(queue)), "files");

                // One feed pass hands the matching file to the service, which records its path.
                feed.Feed(CancellationToken.None);

                Assert.Equal(file, service.Path);
                Assert.Null(service.TakenMeanwhile);
                // After processing, the file is deleted and the queue is empty, while the
                // non-matching file stays.
                Assert.False(File.Exists(file));
                Assert.True(File.Exists(Path.Combine(folder, "other.txt")));
                Assert.Equal(0, queue.Count);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The SMTP connector's client takes the port and SSL of its settings (SmtpSettings.xml in the
        /// working folder).
        /// </summary>
        [Fact]
        public void SmtpConnectorUsesTheConfiguredPortAndSsl()
        {
            var settings = new DtSmtpSettings { SmtpServer = "127.0.0.1", SmtpPort = 2525, Smtpssl = true, UmFaxDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) };
            settings.SetSmtpPassword("secret");
            settings.SetSmtpPs(true);
            settings.SaveSettings();
            var connector = new DtSmtpConnector();
            try
            {
                connector.OnRun();
                var field = typeof(DtSmtpConnector).GetField("smtpClient", BindingFlags.NonPublic | BindingFlags.Instance);
                SmtpClient client = null;
                // Reads the private client every 50 ms until it exists and has credentials, for at
                // most 10 seconds. If it never appears, client stays null and the next line fails.
                for (var end = DateTime.Now.AddSeconds(10); (client == null || client.Credentials == null) && DateTime.Now < end; Thread.Sleep(50))
                    client = (SmtpClient)field.GetValue(connector);
                Assert.Equal(2525, client.Port);
                Assert.True(client.EnableSsl);
            }
            finally
            {
                connector.OnShutdown();
                File.Delete("SmtpSettings.xml");
            }
        }

        /// <summary>
        /// A record that cannot be claimed (a .processing file of its name is left over) or whose referral data is
        /// malformed stops no other record of the poll: each good one is sent and its files are removed. Here the send
        /// fails (no SMTP server) and so does writing its log (no UnifiedMessaging folder), so the processing of each
        /// good record throws too, whatever order the folder lists the records in.
        /// </summary>
        [Fact]
        public void SmtpConnectorProcessesTheOtherRecordsOfAPoll()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // A .processing file named after the stale record keeps that record from being
            // claimed.
            File.WriteAllText(Path.Combine(folder, "stale.processing"), "");
            foreach (var record in new[] { "stale", "malformed", "good", "good2" })
            {
                // The malformed record gets referral data without the SMTP target that the others
                // carry; every record has an empty .tif and an .xml describing it.
                var fax = new DtUnifiedMessageFax { FileName = Path.Combine(folder, record + ".tif"), SIPReferralData = record == "malformed" ? "sip:x" : "sip:a;to=smtp:fax%40example.com;ctx=1", PartnerStatus = "200 OK" };
                File.WriteAllText(fax.FileName, "");
                DtUnifiedMessageFaxStorageProvider.Save(fax, Path.Combine(folder, record + ".xml"));
                // Each .xml is dated a minute back, before the connector starts.
                File.SetLastWriteTime(Path.Combine(folder, record + ".xml"), DateTime.Now.AddMinutes(-1));
            }
            // Port 1 on the local address makes every send fail.
            var settings = new DtSmtpSettings { SmtpServer = "127.0.0.1", SmtpPort = 1, UmFaxDirectory = folder };
            settings.SetSmtpPassword("secret");
            settings.SetSmtpPs(true);
            settings.SaveSettings();
            var connector = new DtSmtpConnector();
            try
            {
                connector.OnRun();
                // Waits up to 20 seconds, in 100 ms steps, until no good*.tif file is left.
                for (var end = DateTime.Now.AddSeconds(20); Directory.GetFiles(folder, "good*.tif").Any() && DateTime.Now < end; Thread.Sleep(100)) { }
                // Ordinal sorting makes the check independent of listing order. Both good records
                // lose their .xml and .tif; the malformed one keeps its .tif and gains a
                // .processing file while losing its .xml; the stale one is left untouched.
                Assert.Equal(new[] { "malformed.processing", "malformed.tif", "stale.processing", "stale.tif", "stale.xml" },
                    Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            }
            finally
            {
                connector.OnShutdown();
                File.Delete("SmtpSettings.xml");
                // Removes the log file that the failed logon may write under the working folder.
                File.Delete(".\\UnifiedMessaging\\LogonError.txt");
                Directory.Delete(folder, true);
            }
        }
    }
}
