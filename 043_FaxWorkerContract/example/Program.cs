// Example for the worker contract (043) and the worker host (044): a worker plug-in that the host imports and runs.
// SumFactory is exported with [ExportWorkServiceFactory]; its feed is the contract's FileFeed over a FileMessageQueue on
// the inbox folder (files *.txt), and its service reads each file's integers and writes their sum to the outbox folder
// under the same name. A file that is not numbers throws, and FileFeed logs it and deletes it as with any file.
// The folders are SumSettings, which the plug-in takes from ApplicationServices (ApplicationServices.xml beside Fax.dll).
// Usage: copy Fax.WorkerContract.Example.dll into the worker host's folder, write its ApplicationServices.xml, then
//        cd build/bin/Fax.WorkerHost/Debug && mono Fax.WorkerHost.exe
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Fax.Applications;
using Fax.Diagnostics;
using Fax.Messaging.Queueing;
using Fax.WorkerContract.Feeds;
using Fax.WorkerContract.Services;

namespace Fax.WorkerContract.Example
{
    public class SumSettings
    {
        public string Inbox { get; set; }
        public string Outbox { get; set; }
    }

    [ExportWorkServiceFactory]
    public class SumFactory : IWorkServiceFactory
    {
        public string Name { get { return "Sum"; } }
        public string Description { get { return "Sums the integers of each inbox file into the outbox."; } }
        public bool LongRunning { get { return false; } }

        public IWorkService CreateService()
        {
            return new SumService { Outbox = ApplicationServices.Get<SumSettings>().Outbox };
        }

        public IFeed CreateFeed(IWorkService service)
        {
            var criteria = new FileFedServiceCriteria(new FileMessageQueue(ApplicationServices.Get<SumSettings>().Inbox, "*.txt"));
            return new FileFeed((IFileFedService)service, new FileFedServiceCriteriaFactory(criteria), Name);
        }

        public void Purge()
        {
            new FileMessageQueue(ApplicationServices.Get<SumSettings>().Inbox, "*.txt").Purge();
        }
    }

    public class SumService : IWorkService, IFileFedService
    {
        private static readonly Log log = new Log("Sum", "Sums the integers of inbox files.");

        public string Outbox { get; set; }
        public TimeSpan InitialTimeEstimate { get { return TimeSpan.FromMinutes(1); } }

        public void Initialize() { Directory.CreateDirectory(Outbox); }
        public void Start() { }
        public void Stop() { }
        public void Shutdown() { }

        public void ProcessFile(IMessenger messenger, string path)
        {
            long sum = File.ReadAllText(path).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Sum(number => long.Parse(number, CultureInfo.InvariantCulture));
            string result = Path.Combine(Outbox, Path.GetFileName(path));
            File.WriteAllText(result, sum + Environment.NewLine);
            log.Info(LogLevel.Normal, "Summed {0} into {1}: {2}", path, result, sum);
        }
    }
}
