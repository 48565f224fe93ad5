// Stands in for the hosted ZenreRo cloud fax messaging service (the SOAP endpoint .../soap/sync that ZenreRoClient
// calls; only its operator holds it): it takes jobs through JobSubmit for the accounts given to it, keeps them,
// delivers them one after another on a single simulated fax line (the documents are written into an outbox folder;
// a number with fewer than 7 digits fails with gamma code 5104) and reports each job's state through
// JobDeliveryStatus. Only the operations the client's job submission and status reading call are held.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Fax.ZenreRoApi.JobDeliveryStatus;
using Fax.ZenreRoApi.JobSubmit;
using Status = Fax.ZenreRoApi.JobDeliveryStatus;
using Submit = Fax.ZenreRoApi.JobSubmit;

namespace ZenreRo.Messaging
{
    [ServiceContract(Namespace = "http://ws.zenrero.com/2011/01")]
    public interface IMessagingService : JobSubmitPortType, JobDeliveryStatusPortType
    {
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class MessagingService : IMessagingService, IDisposable
    {
        public const string Xdn = "LOOPBACK";
        public const int DeliveredState = 7, FailedState = 8, BaudRate = 14400;

        private readonly ConcurrentDictionary<string, Job> jobs = new ConcurrentDictionary<string, Job>();
        private readonly BlockingCollection<Job> line = new BlockingCollection<Job>();
        private long lastMrn;
        private ServiceHost host;

        public MessagingService(string outboxFolder)
        {
            OutboxFolder = outboxFolder;
            new Thread(Deliver) { IsBackground = true, Name = "ZenreRo fax line" }.Start();
        }

        /// <summary>Accounts: user name to password.</summary>
        public ConcurrentDictionary<string, string> Accounts { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>Where delivered documents are written: {number digits}_{MRN}_{part}.tif (or .txt).</summary>
        public string OutboxFolder { get; private set; }

        /// <summary>Hosts the service at url (the client's ServiceUri; plain BasicHttp for an http URL).</summary>
        public void Open(string url)
        {
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = 100 * 1024 * 1024 };
            binding.ReaderQuotas.MaxStringContentLength = binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(IMessagingService), binding, url);
            host.Open();
        }

        public void Dispose()
        {
            host?.Abort();
            line.CompleteAdding();
        }

        public JobSubmitResponse JobSubmit(JobSubmitRequest1 request)
        {
            string user;
            var auth = request.Request?.Authentication?.Item as Submit.XDDSAuthType;
            string code = Authenticate(auth?.RequesterID?.Value, auth?.Password, out user);
            var result = new JobSubmitResult { Status = new Submit.StatusType { StatusCode = code, StatusMessage = Message(code) } };
            if (code == "0")
                result.MessageResult = (request.JobSubmitRequest?.Message ?? new MessageType[0]).Select(m => Accept(user, m)).ToArray();
            return new JobSubmitResponse { JobSubmitResult = result };
        }

        public JobDeliveryStatusResponse JobDeliveryStatus(JobDeliveryStatusRequest1 request)
        {
            string user;
            var auth = request.Request?.Authentication?.Item as Status.XDDSAuthType;
            string code = Authenticate(auth?.RequesterID?.Value, auth?.Password, out user);
            var result = new JobDeliveryStatusResult { Status = new Status.StatusType { StatusCode = code, StatusMessage = Message(code) } };
            if (code == "0")
                result.JobDeliveryStatus = (request.JobDeliveryStatusRequest?.JobId ?? new Status.JobIdType[0]).Select(id => Report(user, id)).ToArray();
            return new JobDeliveryStatusResponse { JobDeliveryStatusResult = result };
        }

        private string Authenticate(string name, string password, out string user)
        {
            user = name;
            string known;
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
                return "2001";
            return Accounts.TryGetValue(name, out known) && known == password ? "0" : "2709";
        }

        private static string Message(string code)
        {
            return code == "0" ? "OK" : code == "2001" ? "Missing username or password." : "Incorrect username or password.";
        }

        private MessageResultType Accept(string user, MessageType message)
        {
            var fax = message.Destinations?.OfType<FaxType>().FirstOrDefault();
            var parts = (message.Contents?.Part ?? new ContentPartType[0]).Select(p => p.Item as DocumentType).Where(d => d?.Item is DocDataType).ToList();
            string error = fax == null || string.IsNullOrWhiteSpace(fax.Phone) ? "The message has no fax destination."
                : !parts.Any(d => string.Equals(d.DocType, "TIFF", StringComparison.OrdinalIgnoreCase)) ? "The message has no TIFF document." : null;
            if (error != null)
                return new MessageResultType { Status = new Submit.StatusType { StatusCode = "1", ErrorList = new[] { new Submit.StatusTypeError { ErrorMessage = error } } } };

            var job = new Job
            {
                User = user, Mrn = Interlocked.Increment(ref lastMrn).ToString(), Phone = fax.Phone, EntryTime = DateTime.UtcNow,
                CustomerReference = message.JobOptions?.CustomerReference?.Value, BillingCode = message.JobOptions?.BillingCode?.Value,
                Fine = message.JobOptions?.FaxOptions?.FaxModeSpecified == true && message.JobOptions.FaxOptions.FaxMode == Submit.FaxModeType.FAX_FINE,
                Documents = parts.Select(d => (DocDataType)d.Item).Select(d => d.format == DocEncodingFormat.base64
                    ? Tuple.Create("tif", Convert.FromBase64String(d.Value)) : Tuple.Create("txt", System.Text.Encoding.UTF8.GetBytes(d.Value ?? ""))).ToList()
            };
            jobs[job.Mrn] = job;
            line.Add(job);
            return new MessageResultType { JobId = new Submit.JobIdType { XDN = Xdn, MRN = job.Mrn }, Status = new Submit.StatusType { StatusCode = "0" } };
        }

        private JobDeliveryStatusType Report(string user, Status.JobIdType id)
        {
            Job job;
            if (id?.XDN != Xdn || !jobs.TryGetValue(id.MRN ?? "", out job) || job.User != user)
                return new JobDeliveryStatusType { JobId = id, RecStatus = new RecStatusType { code = 1, Value = "Job not found." } };
            lock (job)
            {
                var data = new JobDataType
                {
                    JobId = id, CustomerReference = new Status.EncodableStringType { Value = job.CustomerReference },
                    BillingCode = new Status.EncodableStringType { Value = job.BillingCode }, EntryTime = job.EntryTime,
                    FaxMode = job.Fine ? Status.FaxModeType.FAX_FINE : Status.FaxModeType.FAX_STANDARD, FaxModeSpecified = true,
                    JobState = new[] { job.Detail == null ? "Delivering" : "Complete" }
                };
                if (job.Detail != null)
                {
                    data.CompletionTime = job.Detail.LastAttemptTime;
                    data.CompletionTimeSpecified = true;
                    data.DeliveryGroup = new[] { new DeliveryGroupType { DeliveryGroupId = 1, DeliveryDetail = new[] { job.Detail } } };
                }
                return new JobDeliveryStatusType { JobId = id, RecStatus = new RecStatusType { code = 0 }, JobData = new[] { data } };
            }
        }

        /// <summary>The fax line: sends the jobs in the order they came.</summary>
        private void Deliver()
        {
            foreach (Job job in line.GetConsumingEnumerable())
            {
                var detail = new DeliveryDetailType { Destination = job.Phone, FirstAttemptTime = DateTime.UtcNow, Attempts = 1 };
                string number = new string(job.Phone.Where(char.IsDigit).ToArray());
                if (number.Length < 7)
                {
                    detail.State = new StateType { code = FailedState, gammacode = 5104, Value = "Number has too few digits." };
                    detail.DeliveryUnits = new DeliveryDetailTypeDeliveryUnits { unit = DeliveryUnitType.seconds, Value = 0 };
                }
                else
                {
                    long bytes = 0;
                    for (int i = 0; i < job.Documents.Count; i++)
                    {
                        File.WriteAllBytes(Path.Combine(OutboxFolder, string.Format("{0}_{1}_{2}.{3}", number, job.Mrn, i + 1, job.Documents[i].Item1)), job.Documents[i].Item2);
                        bytes += job.Documents[i].Item2.Length;
                    }
                    detail.State = new StateType { code = DeliveredState, Value = "Delivered." };
                    detail.BaudRate = BaudRate;
                    detail.DocumentPageCount = job.Documents.Where(d => d.Item1 == "tif").Sum(d => TiffPageCount(d.Item2));
                    // Line time of the data at the line's baud rate.
                    detail.DeliveryUnits = new DeliveryDetailTypeDeliveryUnits { unit = DeliveryUnitType.seconds, Value = (int)Math.Ceiling(bytes * 8.0 / BaudRate) };
                }
                detail.LastAttemptTime = DateTime.UtcNow;
                lock (job)
                    job.Detail = detail;
            }
        }

        /// <summary>Counts the image file directories (pages) of a TIFF; 0 for data that is no TIFF.</summary>
        private static int TiffPageCount(byte[] tiff)
        {
            if (tiff.Length < 8 || (tiff[0] != 'I' && tiff[0] != 'M') || tiff[1] != tiff[0])
                return 0;
            bool little = tiff[0] == 'I';
            Func<long, int, long> read = (at, size) =>
            {
                long value = 0;
                for (int i = 0; i < size; i++)
                    value |= (long)tiff[at + (little ? i : size - 1 - i)] << (8 * i);
                return value;
            };
            int pages = 0;
            for (long ifd = read(4, 4); ifd > 0 && ifd + 2 <= tiff.Length && pages < 10000; pages++)
            {
                long next = ifd + 2 + 12 * read(ifd, 2);
                if (next + 4 > tiff.Length)
                    return pages + 1;
                ifd = read(next, 4);
            }
            return pages;
        }

        private class Job
        {
            public string User, Mrn, Phone, CustomerReference, BillingCode;
            public bool Fine;
            public DateTime EntryTime;
            public List<Tuple<string, byte[]>> Documents;
            public DeliveryDetailType Detail;
        }
    }
}
