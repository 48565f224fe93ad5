// Example for the cloud fax client (028): plays the fax server's part that sends faxes through the hosted ZenreRo
// service, here the stand-in service (stubs/ZenreRo.Messaging) hosted on loopback with the account channel1 / secret.
// It sends each TIFF as one fax job (ZenreRoClient.Send), has ZenreRoBuffer follow the jobs (StartTrackingStatus: the
// buffer asks the service after 30 s per page) and prints each job's status as GetNextStatus hands it out (waiting
// at most 5 minutes). Delivered pages land in the service's outbox, the buffer's state in the folder printed.
// Usage: Fax.ZenreRoApi.Example.exe <user> <password> <fax number> <tiff> [<tiff>...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Fax.Applications;
using Fax.Imaging;
using Fax.ZenreRoApi;
using ZenreRo.Messaging;

public static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 4)
        {
            Console.WriteLine("Usage: Fax.ZenreRoApi.Example.exe <user> <password> <fax number> <tiff> [<tiff>...]");
            return 2;
        }
        ApplicationServicesConfig.Default.Startup();
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ZenreRo.Example", DateTime.Now.ToString("yyyyMMdd-HHmmss-fff"))).FullName;
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/soap/sync";
        listener.Stop();

        using (var service = new MessagingService(Directory.CreateDirectory(Path.Combine(folder, "outbox")).FullName))
        using (var client = new ZenreRoClient { ServiceUri = new Uri(url), Username = args[0], Password = args[1] })
        {
            service.Accounts["channel1"] = "secret";
            service.Open(url);
            Console.WriteLine("Service " + url + ", outbox " + service.OutboxFolder + ", buffer state in " + folder);
            var buffer = new ZenreRoBuffer(client, folder);
            buffer.Initialize();
            try
            {
                for (int i = 3; i < args.Length; i++)
                {
                    int pages = TiffImage.GetPageCount(args[i]);
                    string jobId = client.Send("M" + (i - 2), Path.GetFileName(args[i]), args[2], true, new List<byte[]> { File.ReadAllBytes(args[i]) });
                    buffer.StartTrackingStatus(jobId, pages);
                    Console.WriteLine("Sent " + args[i] + " (pages " + pages + ") to " + args[2] + ": job " + jobId);
                }
                int left = args.Length - 3, failed = 0;
                for (DateTime giveUp = DateTime.UtcNow.AddMinutes(5); left > 0 && DateTime.UtcNow < giveUp; Thread.Sleep(1000))
                {
                    for (StatusResult status; (status = buffer.GetNextStatus()) != null; left--)
                    {
                        Console.WriteLine("Job " + status.JobId + " (" + status.CustomId + "): " + status.Status + ", pages " + status.Pages + ", "
                            + status.BaudRate + " baud, " + status.Started.ToString("HH:mm:ss") + "-" + status.Ended.ToString("HH:mm:ss")
                            + (status.Status == DeliveryStatus.Success ? "" : ", failure " + status.FailureCode + ": " + status.FailureMessage));
                        failed += status.Status == DeliveryStatus.Success ? 0 : 1;
                    }
                }
                if (left > 0)
                    Console.WriteLine(left + " job(s) without a final status.");
                return failed + left > 0 ? 1 : 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Stopped: " + e.GetType().FullName + ": " + e.Message);
                Console.WriteLine("Client's most recent error: " + buffer.MostRecentError?.Message);
                return 1;
            }
        }
    }
}
