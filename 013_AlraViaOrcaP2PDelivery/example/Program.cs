// Example for the P2P delivery (013+014): plays the fax server's part here, where no ORCA registrar and no peer fax
// system can be had. It hosts the stand-in registrar and a peer's content receiver (stubs/AlraVia.Orca.P2PPeers) on
// 127.0.0.1 with the peer's number 5551234 registered, sets what the fax server's installation sets (the certificate
// file in the transmitter registry key, this server's P2P configuration row in an XML data store), hands each fax file
// to OrcaTransmitter.SendFax for the receiver number given, and prints each result and the files the peer received.
// Usage: AlraVia.Orca.P2PDelivery.Example.exe <certificate.pfx> <receiver number> <fax file> [<fax file>...]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar;
using AlraVia.Orca.P2PDelivery.Common.ServiceModel;
using AlraVia.Orca.P2PDelivery.Transmitter.Com;
using AlraVia.Orca.P2PDelivery.Transmitter.Configuration;
using AlraVia.Orca.P2PDelivery.Utilities.Configuration;
using AlraVia.Orca.P2PDelivery.WelleTecTransmitter.ObjectPool;
using AlraVia.Orca.P2PPeers;
using Microsoft.Win32;

public static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.WriteLine("Usage: AlraVia.Orca.P2PDelivery.Example.exe <certificate.pfx> <receiver number> <fax file> [<fax file>...]");
            return 2;
        }
        // This fax system's certificate (a pfx with its private key, no password); the stand-in registrar and peer use it too.
        string certificateFile = Path.GetFullPath(args[0]);
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ConfigurationReader.OrcaTransmitterRegistryKey))
        {
            key.SetValue(ProxyResourceHelper.RegistrarClientCertificateValue, certificateFile);
            key.SetValue(ProxyResourceHelper.RegistrarServerCertificateValue, certificateFile);
        }
        var certificate = CertificateHelper.LoadFromFile(certificateFile);

        string folder = Path.Combine(Path.GetTempPath(), "p2p-example-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string registrarUrl = "http://127.0.0.1:" + FreePort() + "/orca", receiverUrl = "net.tcp://127.0.0.1:" + FreePort() + "/receiver.svc";
        string database = Path.Combine(folder, "p2p.xml");
        new XElement("OrcaEntities", new XElement("P2P_Configurations", new XElement("WelleTecServerName", Dns.GetHostName()),
            new XElement("RegistrarUri", registrarUrl), new XElement("RICIdentity", "RIC-1"))).Save(database);

        int exitCode = 0;
        using (var registrar = new RegistrarService())
        using (var peer = new ContentReceiverService(folder))
        {
            registrar.Receivers["5551234"] = new GetReceiverDetailsResponse
            {
                Success = true, FaxSystemId = 7, ReceiverUrl = receiverUrl, PublicKey = certificate.RawData, SelectedLicense = 3
            };
            registrar.Open(registrarUrl, certificate);
            peer.Open(receiverUrl, certificate);
            Console.WriteLine("Registrar " + registrarUrl + " knows 5551234 at " + receiverUrl);

            for (int i = 2; i < args.Length; i++)
            {
                // The page count is only logged by the transmitter.
                OrcaSendResult result = new OrcaTransmitter().SendFax(new OrcaSendRequest
                {
                    JobId = "J" + (i - 1), NumPages = 1, SenderId = "5550000", ReceiverPhoneNumber = args[1],
                    IpkFilePath = Path.GetFullPath(args[i]), SqlConnectionString = database
                });
                Console.WriteLine(args[i] + " -> " + args[1] + ": Result " + result.Result + ", FailureSuccession " + result.FailureSuccession
                    + ", TransmissionDestination " + (result.TransmissionDestination ?? "(none)"));
                // After a delivery the transmitter sends the registrar its transaction log without waiting for it;
                // the registrar stays up until the log is in (at most 10 s).
                string log;
                if (result.Result != ApplicationCodes.ORCA_TRANSMITTER_SEND_SUCCESS)
                    exitCode = 1;
                else if (registrar.TransactionLogs.TryTake(out log, 10000))
                    Console.WriteLine("  registrar's transaction log: " + log);
            }
        }
        Console.WriteLine("Files the peer received in " + folder + ":");
        string[] received = Directory.GetFiles(folder, "P2P*");
        Array.Sort(received);
        foreach (string file in received)
            Console.WriteLine("  " + Path.GetFileName(file) + " (" + new FileInfo(file).Length + " bytes)");
        return exitCode;
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
