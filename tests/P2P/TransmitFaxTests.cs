/*
 * Runs OrcaTransmitter and TransmissionManager against a registrar service and a content receiver
 * service that the test hosts on loopback ports. The configuration and the transmission log are
 * kept in an XML file whose path is passed as SqlConnectionString. The transmitter finds the
 * registrar through RegistrarUri in that file, asks it about the dialled number, and sends the fax
 * file to the ReceiverUrl the registrar answers with. Each test builds its own temporary folder,
 * certificate and configuration, opens the services before sending, and disposes them through
 * using blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar;
using AlraVia.Orca.P2PDelivery.Transmitter;
using AlraVia.Orca.P2PDelivery.Transmitter.Com;
using AlraVia.Orca.P2PDelivery.Utilities.WelleTec;
using AlraVia.Orca.P2PPeers;
using Xunit;

namespace Fax.Suite.Tests.P2P
{
    public class TransmitFaxTests
    {
        [Fact]
        public void SendFax_DeliversThroughRegistrarAndReceiver_AndLogsTheTransaction()
        {
            // A fresh folder per test keeps the received files, the certificate and the XML file
            // of this run apart from any other, so the P2P00001.tif checked below belongs to this
            // run.
            string folder = Path.Combine(Path.GetTempPath(), "p2p-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var certificate = P2PTestPeers.Certificate(folder);
            // Only the registrar URL goes into the configuration; the receiver URL reaches the
            // transmitter solely through the registrar's answer, which the TransmissionDestination
            // assertion confirms.
            string registrarUrl = "http://127.0.0.1:" + P2PTestPeers.FreePort() + "/orca";
            string receiverUrl = "net.tcp://127.0.0.1:" + P2PTestPeers.FreePort() + "/receiver.svc";
            string database = Path.Combine(folder, "p2p.xml");
            // WelleTecServerName is this machine's host name; RICIdentity RIC-1 reappears as the
            // third field of the registrar's transaction record.
            new XElement("OrcaEntities", new XElement("P2P_Configurations",
                new XElement("WelleTecServerName", Dns.GetHostName()), new XElement("RegistrarUri", registrarUrl),
                new XElement("RICIdentity", "RIC-1"))).Save(database);
            string fax = Path.Combine(folder, "job1.tif");
            // Seed 1 gives the same 150000 bytes on every run; the count shows up as
            // BytesTransmitted and as the last transaction field, and the content is compared byte
            // for byte at the receiver.
            byte[] content = new byte[150000];
            new Random(1).NextBytes(content);
            File.WriteAllBytes(fax, content);

            using (var registrar = new RegistrarService())
            using (var receiver = new ContentReceiverService(folder))
            {
                // The entry is keyed by the number the request dials; SelectedLicense 3 becomes
                // the fourth transaction field, and PublicKey holds the raw data of the
                // certificate both services open with.
                registrar.Receivers["5551234"] = new GetReceiverDetailsResponse
                {
                    Success = true, FaxSystemId = 7, ReceiverUrl = receiverUrl, PublicKey = certificate.RawData, SelectedLicense = 3
                };
                registrar.Open(registrarUrl, certificate);
                receiver.Open(receiverUrl, certificate);

                OrcaSendResult result = new OrcaTransmitter().SendFax(new OrcaSendRequest
                {
                    JobId = "J1", NumPages = 2, SenderId = "5550000", ReceiverPhoneNumber = "5551234",
                    IpkFilePath = fax, SqlConnectionString = database
                });

                Assert.Equal(0, result.Result);
                Assert.Equal(receiverUrl, result.TransmissionDestination);
                // The receiver writes into the folder it was constructed with, and the first
                // delivered file is expected under this name.
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(folder, "P2P00001.tif")));
                XElement log = XDocument.Load(database).Root.Element("P2P_TransmissionLog");
                Assert.Equal("Delivered", (string)log.Element("Status"));
                Assert.Equal("150000", (string)log.Element("BytesTransmitted"));
                string transaction;
                // The record is taken with a 10000 ms timeout, so one that reaches the registrar
                // after SendFax returns is still seen.
                Assert.True(registrar.TransactionLogs.TryTake(out transaction, 10000));
                // Fields are separated by semicolons: job id, number, RIC identity and licence
                // lead, the byte count ends the record, and the fields between are not checked.
                Assert.StartsWith("J1;5551234;RIC-1;3;", transaction);
                Assert.EndsWith(";150000", transaction);
            }
        }

        /// <summary>
        /// Both failures give result 107, but only the unregistered number counts a failure in
        /// FailureSuccession; with no registrar configured the count stays 0 and no log row is
        /// written.
        /// </summary>
        [Fact]
        public void SendFax_ReportsReceiverNotAvailable_ForAnUnregisteredNumberOrNoRegistrarConfigured()
        {
            string folder = Path.Combine(Path.GetTempPath(), "p2p-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var certificate = P2PTestPeers.Certificate(folder);
            string registrarUrl = "http://127.0.0.1:" + P2PTestPeers.FreePort() + "/orca";
            string fax = Path.Combine(folder, "job2.tif");
            File.WriteAllBytes(fax, new byte[100]);
            string configured = Path.Combine(folder, "configured.xml"), unconfigured = Path.Combine(folder, "unconfigured.xml");
            new XElement("OrcaEntities", new XElement("P2P_Configurations",
                new XElement("WelleTecServerName", Dns.GetHostName()), new XElement("RegistrarUri", registrarUrl))).Save(configured);
            // The root element has no P2P_Configurations, so there is no registrar URI to use.
            new XElement("OrcaEntities").Save(unconfigured);
            // One request serves both calls and only SqlConnectionString changes; 5559999 has no
            // registrar entry.
            var request = new OrcaSendRequest { JobId = "J2", NumPages = 1, ReceiverPhoneNumber = "5559999", IpkFilePath = fax };

            using (var registrar = new RegistrarService())
            {
                registrar.Open(registrarUrl, certificate);
                request.SqlConnectionString = configured;
                OrcaSendResult unregistered = new OrcaTransmitter().SendFax(request);
                Assert.Equal(107, unregistered.Result);
                Assert.Equal(1, unregistered.FailureSuccession);
            }

            // By now the registrar has been disposed, so only the missing configuration is
            // exercised.
            request.SqlConnectionString = unconfigured;
            OrcaSendResult noRegistrar = new OrcaTransmitter().SendFax(request);
            Assert.Equal(107, noRegistrar.Result);
            Assert.Equal(0, noRegistrar.FailureSuccession);
            Assert.Null(XDocument.Load(unconfigured).Root.Element("P2P_TransmissionLog"));
        }

        [Fact]
        public void SendFax_OnTheSameTransmissionManager_DeliversEachFax_AndLeavesEarlierLogRowsAlone()
        {
            string folder = Path.Combine(Path.GetTempPath(), "p2p-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var certificate = P2PTestPeers.Certificate(folder);
            string registrarUrl = "http://127.0.0.1:" + P2PTestPeers.FreePort() + "/orca";
            string receiverUrl = "net.tcp://127.0.0.1:" + P2PTestPeers.FreePort() + "/receiver.svc";
            string database = Path.Combine(folder, "p2p.xml");
            new XElement("OrcaEntities", new XElement("P2P_Configurations",
                new XElement("WelleTecServerName", Dns.GetHostName()), new XElement("RegistrarUri", registrarUrl))).Save(database);
            string fax = Path.Combine(folder, "job3.tif");
            File.WriteAllBytes(fax, new byte[1000]);

            using (var registrar = new RegistrarService())
            using (var receiver = new ContentReceiverService(folder))
            {
                registrar.Receivers["5551234"] = new GetReceiverDetailsResponse
                {
                    Success = true, FaxSystemId = 7, ReceiverUrl = receiverUrl, PublicKey = certificate.RawData, SelectedLicense = 3
                };
                registrar.Open(registrarUrl, certificate);
                receiver.Open(receiverUrl, certificate);

                // One manager sends all three faxes, so the later sends run on a manager that has
                // already sent.
                var manager = new TransmissionManager();
                foreach (string job in new[] { "J3", "J4" })
                {
                    TransmissionResponse response = manager.SendFax(new TransmissionRequest
                    {
                        JobId = job, NoOfPages = 1, RecipientPstnNumber = "5551234", FilePath = fax, SqlConnectionString = database
                    });
                    // The message names the job and the manager's ErrorMessage, so a failure shows
                    // which send broke and why.
                    Assert.True(response.Success, job + ": " + response.ErrorMessage);
                }
                Assert.False(manager.SendFax(new TransmissionRequest
                {
                    JobId = "J5", NoOfPages = 1, RecipientPstnNumber = "5559999", FilePath = fax, SqlConnectionString = database
                }).Success);
                // The sequence comparison checks count and order: J3 still reads Delivered after
                // J4 is logged, and the failed J5 adds no row.
                Assert.Equal(new[] { "J3 Delivered", "J4 Delivered" }, XDocument.Load(database).Root.Elements("P2P_TransmissionLog")
                    .Select(row => (string)row.Element("JobID") + " " + (string)row.Element("Status")));
            }
        }
    }
}
