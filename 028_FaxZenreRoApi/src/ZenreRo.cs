using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Authentication;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Fax.Applications;
using Fax.Diagnostics;
using Fax.Localization;
using Fax.Metrics.Performance;
using Fax.Storage;

namespace Fax.ZenreRoApi
{
	//This class holds specific information for the account holder
	//Do not include data that changes between the different groups held in each account
    public class UserData
    {
        public uint GroupNumber { get; set; }
    }

    public class CancelInfo
    {
        /// <summary>
        /// Submitted represents whether or not the job has been processed from the queue
        /// False means that the job is still in the queue and hasn't been removed unless an exception occurs
        /// True means that the job is being processed
        /// </summary>
        public bool Submitted { get; set; }

        /// <summary>
        /// 0 is a successful cancel with no errors on the endpoint
        /// </summary>
        public int FailureCode { get; set; }

        public string FailureMessage { get; set; }
    }

    public class DocumentInfo
    {
        public string JobId { get; set; }
        public byte[] Data { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public int? Pages { get; set; }
        public DateTime WhenConnected { get; set; }
        public TimeSpan? ConnectionDuration { get; set; }
        public int? BaudRate { get; set; }
        public bool? Fine { get; set; }
        public string Ani { get; set; }
        public string Dnis { get; set; }
        public QueuedDocumentId QueueId { get; set; }   // InboundInfo equivalent: JobID.
        public string Tsid { get; set; }
        public bool Partial { get; set; }
        public string CustomerReference { get; set; }
        public string Destination { get; set; }
        public int StateCode { get; set; }
        public int StateGammaCode { get; set; }
        public DateTime FirstAttempt { get; set; }
        public DateTime LastAttempt { get; set; }
        public int? Attempts { get; set; }
        public string DeliveryUnitsUnit { get; set; }
        public int? DeliveryUnits { get; set; }
        public DeliveryStatus Status { get; set; }      //Equivalent to InboundInfo's CompletionStatus
        public int FailureCode { get; set; }
        public string FailureMessage { get; set; }
        public DateTime Started { get; set; }
        public DateTime Ended { get; set; }
    }

    public class InboundInfo
    {
        public string JobId { get; set; }
        public int Pages { get; set; }
        public DateTime CompletionTime { get; set; }   // When the document was received.
        public string Tsid { get; set; }
        public QueuedDocumentId QueueId { get; set; }  // Free-floating, unique identifier (not the same as JobID, ANI, or TSID).
    }

    /// <summary>
    /// This object allows easier access to the important information for a queued document
    /// </summary>
    public class ListStatusResult
    {
        public string JobId { get; set; }   // How to track a fax job.
        public string CustomerReference { get; set; }
        public string[] JobState { get; set; }
        public bool IsComplete { get; set; }
        public bool IsDelivering { get; set; }
    }

    /// <summary>
    /// Contains the information returned as a job status.
    /// </summary>
    public class StatusResult
    {
        public string JobId { get; set; }
        public string CustomId { get; set; }
        public DeliveryStatus Status { get; set; }
        public int FailureCode { get; set; }
        public string FailureMessage { get; set; }
        public DateTime Started { get; set; }
        public DateTime Ended { get; set; }
        public int Pages { get; set; }
        public string Tsid { get; set; }
        public int BaudRate { get; set; }
    }

    [DataContract]
    public class ZenreRoPersistentData
    {
        // DateTime, in UTC. Used to determine if we have outstanding inbound faxes to return. Last time a record was pulled from ZenreRo Service.
        [DataMember]
        public DateTime LastReceiveUpdate { get; set; }

        // DateTime, in UTC. Used to determine if we have outstanding inbound faxes to return. Last time a request was sent to the ZenreRo Service.
        [DataMember]
        public DateTime LastReceiveWindowStart { get; set; }

        // Used to "recently received" inbound faxes to subsequent "window starts".
        [DataMember]
        public List<string> RecentlyCompletedInboundJobIds { get; set; }

        [DataMember]
        public List<TrackedOutboundJob> OutboundJobsAwaitingStatus { get; set; }

        public ZenreRoPersistentData()
        {
            RecentlyCompletedInboundJobIds = new List<string>();
            SetDefaults(new StreamingContext());
        }

        /// <summary>
        /// DataContract deserialization does not run constructors, so this hook is what creates the
        /// list before its members are read. The constructor calls it so both paths start with an
        /// empty list.
        /// </summary>
        [OnDeserializing]
        void SetDefaults(StreamingContext context)
        {
            OutboundJobsAwaitingStatus = new List<TrackedOutboundJob>();
        }
    }

    [DataContract]
    public class TrackedOutboundJob
    {
        [DataMember]
        public string JobId { get; set; }

        /// <summary>
        /// Not a DataMember, so after a reload it holds the default DateTime and is not persisted.
        /// </summary>
        public DateTime NextStatusUpdate { get; set; }

        [DataMember]
        public int WaitHint { get; set; }
    }

    /// <summary>
    /// This class represents the settings needed for queued operations with the service
    /// </summary>
    /// <remarks>
    /// Use method Execute to have the service queued and retries automatic.
    /// </remarks>
    public class ZenreRoOperationContext
    {
        #region Public members

        public ZenreRoOperationContext()
        {
            // Retry policy defaults
            MaxAttempts = 5;        // 5 times
            InitialRetryInterval = TimeSpan.FromSeconds(2.0); // 2 second first.
            SubsequentRetryMultiplier = 2;
        }

        public int MaxAttempts
        {
            get { return maxAttempts; }
            set
            {
                // At least one attempt is always made, because the retry loop is a do/while.
                if (value < 1)
                    throw new ArgumentOutOfRangeException("value", "Must be greater than or equal to 1.");
                maxAttempts = value;
            }
        }

        /// <summary>
        /// Callers may only clear the error. Only Execute stores a non-null value, so the property
        /// always reflects the last real call.
        /// </summary>
        public Exception MostRecentError
        {
            get { return mostRecentError; }
            set
            {
                // Can set to null, but not to anything else.
                if (value != null)
                    throw new ArgumentException("Values other than null are not allowed.");
                mostRecentError = null;
            }
        }

        public TimeSpan InitialRetryInterval { get; set; }

        public int SubsequentRetryMultiplier { get; set; }

        /// <summary>
        /// The outcome of the call is recorded in MostRecentError: null after success, the thrown
        /// exception after failure. ZenreRoBuffer.WaitForConnection reads it.
        /// </summary>
        public TResponse Execute<TResponse>(
            ICommunicationObject client,
            Func<TResponse> operation,
            Func<TResponse, string> statusCodeGetter,
            Func<TResponse, string> statusMessageGetter) where TResponse : class
        {
            try
            {
                TResponse response = ExecuteWithRetries(client, operation, statusCodeGetter, statusMessageGetter);
                mostRecentError = null;
                return response;
            }
            catch (Exception x)
            {
                mostRecentError = x;
                throw;
            }
        }

        #endregion Public members

        #region Private members

        private int maxAttempts;
        private Exception mostRecentError;
        private static readonly Log Log = new Log(nameof(ZenreRoOperationContext), "ZenreRoOperationContext diagnostics");

        private TResponse ExecuteWithRetries<TResponse>(
            ICommunicationObject client,
            Func<TResponse> operation,
            Func<TResponse, string> statusCodeGetter,
            Func<TResponse, string> statusMessageGetter) where TResponse : class
        {
            var response = default(TResponse);

            // Waits grow geometrically. With the defaults of 2 seconds, multiplier 2 and 5
            // attempts, the sleeps are 2, 4, 8 and 16 seconds, 30 seconds in all, and there is no
            // sleep after the last failure.
            double retryInterval = InitialRetryInterval.TotalSeconds;
            int initialAttempt = 0;
            Exception executeError;
            do
            {
                // First lock to make sure the client connection has been initialized.
                lock (client)
                {
                    if (client.State == CommunicationState.Faulted)
                        client.Abort();
                    if (client.State != CommunicationState.Opened)
                        client.Open();
                }

                // Only errors returned here are retried. Exceptions thrown inside Execute
                // (credentials, account, quota, unknown status codes) end the loop and the whole
                // call at once.
                executeError = Execute(operation, statusCodeGetter, statusMessageGetter, ref response);
                if (executeError == null)
                    break;

                initialAttempt++;
                Log.Warning(LogLevel.Normal, "Operation failed on attempt #{0} of {1}: {2}", initialAttempt, MaxAttempts, executeError);
                // There is no sleep after the final attempt, so a call that keeps failing returns
                // as soon as that attempt fails.
                if (initialAttempt < MaxAttempts)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(retryInterval));
                    retryInterval *= SubsequentRetryMultiplier;
                }

            } while (initialAttempt < MaxAttempts);

            // If still broken, stick final exception here.
            if (executeError != null)
                throw executeError;

            return response;
        }

        private Exception Execute<TResponse>(Func<TResponse> operation,
            Func<TResponse, string> statusCodeGetter,
            Func<TResponse, string> statusMessageGetter,
            ref TResponse response)
            where TResponse : class
        {
            Exception commError = null;
            try
            {
                response = operation();
            }
            catch (EndpointNotFoundException x)
            {
                commError = new CommunicationException(new LocalizedString(GetType(), "EndpointNotFound", "Unable to reach the WelleTec Telephony Service."), x);
            }
            catch (FaultException x)
            {
                if (x.Code.IsReceiverFault && x.Reason.ToString().Contains("(2001)"))
                {
                    // A receiver fault whose reason text carries "(2001)" becomes a credential
                    // error and is thrown at once, so ExecuteWithRetries never retries it.
                    throw new InvalidCredentialException(GetLocalizedErrorMessage(2001, "2001", x.Reason.ToString()));
                }
                // Any other fault is rethrown with only its message, so it leaves Execute without
                // being retried and without the original fault attached.
                throw new Exception(x.Message);
            }
            catch (CommunicationException x)
            {
                // A quota overrun will not clear on its own, so it is thrown instead of being
                // retried.
                if (x.InnerException is QuotaExceededException)
                    throw new Exception(new LocalizedString(GetType(), "QuotaExceeded", "Message quota was exceeded."), x);
                // The original exception is not kept as an inner exception here. Only its message
                // is carried into the new one.
                commError = new CommunicationException(new LocalizedString(GetType(), "CantCommunicate", "Problem communicating with the WelleTec Telephony Service: {0}", x.Message));
            }
            catch (InvalidCredentialException)
            {
                throw new InvalidCredentialException(new LocalizedString(GetType(), "InvalidCredentials", "Incorrect user name or password.  Verify the credentials and try again."));
            }
            catch (TimeoutException)
            {
                commError = new CommunicationException(new LocalizedString(GetType(), "Timeout", "Timeout while communicating with the WelleTec Telephony Service."));
            }
            catch (Exception x)
            {
                throw new Exception(new LocalizedString(GetType(), "UnknownProblem", "Unexpected problem occurred while communicating with the WelleTec Telephony Service: {0}", x.Message), x);
            }

            // The status code is checked only when no communication error was recorded, because
            // response may not have been assigned in that case.
            if (commError == null)
            {
                // See if the response contained an error in the status codes.
                long responseStatus = ParseStatusCode(statusCodeGetter(response));
                if (responseStatus != 0)
                {
                    // Errors are usually returned in the StatusCode property.  Let's pull that out.
                    string message = GetLocalizedErrorMessage(
                        responseStatus, statusCodeGetter(response),
                        statusMessageGetter(response));
                    switch (responseStatus)
                    {
                        // Status 2 is returned rather than thrown, so an incomplete result is
                        // retried like a communication failure.
                        case 2: commError = new CommunicationException(message); break;

                        case 2001:
                        case 2709:
                        case 2409:
                        case 2809:
                        case 2909:
                        case 7908:
                            throw new InvalidCredentialException(message);

                        case 123456:
                            throw new AccountException(message);

                        default:
                            throw new Exception(message);
                    }
                }
            }

            return commError;
        }

        private static long ParseStatusCode(string statusCodeText)
        {
            long statusCode;
            if (!long.TryParse(statusCodeText, out statusCode))
                statusCode = -1;
            return statusCode;
        }

        private string GetLocalizedErrorMessage(long code, string codeText, string fallbackMessage)
        {
            switch (code)
            {
                case 0: return String.Empty;
                case 2: return new LocalizedString(GetType(), "IncompleteResult", "Received an incomplete result.");
                case 2001: return new LocalizedString(GetType(), "MissingCredentials", "Missing username or password.");
                case 2709:
                case 2409:
                case 2809:
                case 2909:
                case 7908: return new LocalizedString(GetType(), "BadCredentials", "Incorrect username or password.  Verify the credentials and try again.");
                case 123456: return new LocalizedString(GetType(), "AccountDisabled", "Connected to the WelleTec Telephony Service, but the account is inactive.");

                default:
                    if (string.IsNullOrWhiteSpace(fallbackMessage))
                        return new LocalizedString(GetType(), "UnknownStatusCodeNoMessage", "Unexpected result (StatusCode={0})", codeText);
                    return new LocalizedString(GetType(), "UnknownStatusCodeWithMessage", "{0} (StatusCode={1})", fallbackMessage, codeText);
            }
        }

        #endregion Private members
    }

    /// <summary>
    /// This wrapper class will facilitate buffering of requests made to the Zenrero web service.
    /// </summary>
    public class ZenreRoBuffer
    {
        #region Public members

        public TimeSpan MinGetReceivesInterval { get; set; }

        public TimeSpan MinGetStatusInterval { get; set; }

        public int MaxStatusUpdatesPerBatch { get; set; }

        public int MaxStatusUpdatesParallelism { get; set; }

        public TimeSpan MinConnectInterval { get; set; }

        public int MaxSimultaneousReceives { get; set; }

        public TimeSpan FirstTimeReceiveWindow { get; set; }

        public TimeSpan MinReceiveWindow { get; set; }

        public TimeSpan TolerableCantConnectTime { get; set; }

        public TimeSpan CantConnectRetryInterval { get; set; }

        public string Owner
        {
            // Returns null when Owners is empty. Owners must be set before it is read, or this
            // call throws.
            get { return Owners.FirstOrDefault(); }
            set { Owners = new[] { value }; }
        }

        public IEnumerable<string> Owners { get; set; }

        public bool VerboseOwnerErrorMessage { get; set; }

        public Exception MostRecentError
        {
            get
            {
                lock (client)
                {
                    return client.MostRecentError;
                }
            }
            set
            {
                lock (client)
                {
                    client.MostRecentError = value;
                }
            }
        }

        public ZenreRoBuffer(IZenreRoClient client, string stateFolder)
        {
            this.client = client;

            // Validate the state folder.
            if (!Directory.Exists(stateFolder))
                throw new ArgumentException($"State folder does not exist: {stateFolder}");

            // Build the state file name from the hash codes of the username and the service URI, adding .xml to that.
            var hashCode = client.Username.GetHashCode() ^ client.ServiceUri.ToString().GetHashCode();
            var stateFile = hashCode.ToString(CultureInfo.InvariantCulture) + ".xml";
            var stateUri = Path.Combine(stateFolder, stateFile);
            state = new ZenreRoState(new DataContractStorageProvider { URI = stateUri });

            // The system is set so that only one Receive call is made to the service at one time.
            MaxSimultaneousReceives = 1;

            // After a return value of 'null' from the web service, this is how long to
            // wait before another request to the service
            MinGetReceivesInterval = TimeSpan.FromSeconds(60);

            // Amount of time to wait until the next status request batch is sent to the ZenreRo web service.
            MinGetStatusInterval = TimeSpan.FromSeconds(60);

            // Minimum amount of time between connection checks.
            MinConnectInterval = TimeSpan.FromMinutes(1);

            // Amount of time from now, going backwards, ensure that periodic batch of received faxes constitutes a network-wide, gap-free list
            MinReceiveWindow = TimeSpan.FromHours(2);

            // The first time we are called, what is the extent to which we should look back for past jobs.
            FirstTimeReceiveWindow = TimeSpan.FromDays(1);

            // How long the connection may be lost before the system is notified.
            TolerableCantConnectTime = TimeSpan.FromMinutes(3);

            // The amount of time between retries when we can't connect to the backend
            CantConnectRetryInterval = TimeSpan.FromMinutes(1);

            // How many simultaneous status requests to make at once.
            MaxStatusUpdatesParallelism = 3;

            // Don't request more than 20 StatusResult objects from the ZenreRo service at once.
            MaxStatusUpdatesPerBatch = 20;
        }

        /// <summary>
        /// Internal so that a test can supply the clock. All scheduling compares against UTC.
        /// </summary>
        internal Func<DateTime> GetNow = () => DateTime.UtcNow;

        public void Initialize()
        {
            state.Initialize();
        }

        public void ProvisionAccount()
        {
            // See if any of the cached things need updating...
            var profileSettings = new[]
            {
                new { itemName = "admin_type", itemValue = "internet" },
                new {itemName = "admin_to", itemValue = "queued_document_delivery@delivery.example"},
                new {itemName = "default_report_type", itemValue = "detail"},
                new {itemName = "retry_algo", itemValue = "58"},
            };
            // Each setting is read from the service and written only when its lower-cased value
            // differs, so running this repeatedly does not rewrite settings that are already
            // correct.
            foreach (var item in profileSettings.Where(item => client.ProfileRead(item.itemName).ToLower() != item.itemValue))
            {
                client.ProfileUpdate(item.itemName, item.itemValue);
            }
            if (client.ProfileRead("report_format").ToLower() != "rfc_xml")
            {
                // The report format credentials depend on whether the service URI names the test
                // host.
                if (client.ServiceUri.ToString().ToLower().Contains("test2messaging"))
                {
                    client.ProfileUpdateReportFormat("<test-report-username>", "<test-report-password>", false);
                }
                else
                {
                    client.ProfileUpdateReportFormat("<report-username>", "<report-password>", true);
                }
            }
        }

        #endregion Public members

        #region Methods that work on inbound documents.

        /// <summary>
        /// Gets the next document according to our local buffer.
        /// </summary>
        public DocumentInfo GetNextReceive(uint? groupNumber)
        {
            // Goes straight to the client. This buffer keeps no local queue of inbound documents.
            return client.QueuedDocumentRetrieve(groupNumber);
        }

        public DocumentInfo GetNextDocument(uint? groupNumber, bool ignoreReport)
        {
            return client.QueuedDocumentRetrieveEx(groupNumber, ignoreReport);
        }

        /// <summary>
        /// Releases the document.
        /// (Okay to call this even if the caller isn't sure whether the job was 'un-received')
        /// </summary>
        public void CompleteReceive(DocumentInfo inboundInfo)
        {
            // The document is released by its QueueId, not by its JobId.
            client.QueuedDocumentRelease(inboundInfo.QueueId);
        }

        /// <summary>
        /// Resets the inbound job id back to it's initial state in case we did not process it.
        /// </summary>
        /// <param name="jobId">The job id of the inbound job to reset</param>
        public void Unreceive(string jobId)
        {
            state.Unreceive(jobId);
        }

        #endregion Methods that work on inbound documents.

        #region Methods that work on outbound documents.

        public void StartTrackingStatus(string jobId, int pageCount)
        {
            state.AddJobNeedingStatus(jobId, GetNow(), pageCount);
        }

        public void StopTrackingStatus(string jobId)
        {
            state.RemoveJobNeedingStatus(jobId);
        }

        /// <summary>
        /// Each status getter first tries to refresh the stale statuses, then answers from local
        /// state, so the answer can lag behind the service by up to MinGetStatusInterval.
        /// </summary>
        public StatusResult GetStatusByCustomId(string customId)
        {
            SomebodyGetTheStatus();
            return state.GetCustomStatus(customId);
        }

        public StatusResult GetStatusByJobId(string jobId)
        {
            SomebodyGetTheStatus();
            return state.GetStatusByJobId(jobId);
        }

        /// <summary>
        /// Gets the next StatusResult for a document that has since completed.
        /// </summary>
        /// <returns>The status of the job, or NULL if it is not complete yet.</returns>
        public StatusResult GetNextStatus()
        {
            SomebodyGetTheStatus();
            return state.GetNextStatus();
        }

        #endregion Methods that work on outbound documents.

        #region Methods that help manage responsiveness

        /// <summary>
        /// Waits until the connection to the service has been restored.
        /// </summary>
        /// <param name="hadCommError">True to indicate that the recent request triggered a communication exception</param>
        /// <param name="nap">A method that provides a nonblocking wait, and returns true normally or false if the wait is aborted</param>
        /// <param name="lostAction">A method to be called only once, on the first retry, to indicate the connection was lost</param>
        /// <param name="restoredAction">A method to be called only once, when the connection is restored, to indicate the duration of the lost connection</param>
        /// <returns>true if the connection has been restored, false if the wait was aborted</returns>
        public bool WaitForConnection(
            bool hadCommError,
            Func<TimeSpan, bool> nap,
            Action<DateTime> lostAction,
            Action<TimeSpan> restoredAction)
        {
            // The lock serializes callers, so only one thread runs the retry loop while the others
            // wait, and each caller then sees a fresh outcome.
            lock (waitForConnectionLock)
            {
                // A communication error recorded by the last Execute counts even when the caller
                // did not report one.
                hadCommError |= MostRecentError is CommunicationException;
                if (!hadCommError)
                    return true;

                // Something could be off, so make sure we don't pull cached results since we just need one data point from the service.
                ResetCanConnectCache();

                if (CanConnect())
                    return true;

                // Just wait until things work out...
                Log.Warning(LogLevel.Critical, "Unable to connect, will wait until it's restored.");
                var startBlockedTime = GetNow();
                var loggedFailure = false;
                while (nap(CantConnectRetryInterval))
                {
                    var blockedDuration = GetNow() - startBlockedTime;

                    if (CanConnect())
                    {
                        // restoredAction fires only if lostAction fired earlier, so the two always
                        // come as a pair.
                        if (loggedFailure)
                            restoredAction(blockedDuration);

                        Log.Info(LogLevel.Critical, "Connection restored after {0:c} seconds.", blockedDuration);
                        return true;
                    }

                    // If we've been down for awhile, notify the system to stop other components.
                    if (blockedDuration > TolerableCantConnectTime && !loggedFailure)
                    {
                        lostAction(startBlockedTime);
                        loggedFailure = true;
                    }
                }

                Log.Info(LogLevel.Critical, "Wait for connection has been cancelled.");
                return false;
            }
        }

        private void ResetCanConnectCache()
        {
            state.ResetLastConnectTime();
        }

        public bool CanConnect()
        {
            // If another thread is already connecting, this call skips the attempt and returns the
            // last stored result, which may be older.
            FirstThreadOnly(ref connectFlag, () =>
            {
                DateTime now = GetNow();

                // Make sure there has been a long enough wait since our last check.
                if (!state.ShouldConnect(now, MinConnectInterval))
                    return;

                Exception error;
                bool result = Connect(out error);
                state.SetConnectResult(now, result, error);
            });

            Exception error;
            bool retVal = state.GetLastConnectResult(out error);
            // Owner and credential errors are rethrown to every caller, because retrying cannot
            // fix them. Other failures simply return false.
            if (error != null) throw error;
            return retVal;
        }

        private bool Connect(out Exception error)
        {
            error = null;
            try
            {
                Log.Info(LogLevel.Normal, "Attempting to contact WelleTec Telephony Service");

                // These calls are locked because we certainly don't want to stomp on eachother with other requests.
                lock (client)
                {
                    client.Ping();
                }
                lock (client)
                {
                    client.EnsureOwner(VerboseOwnerErrorMessage, Owners.ToArray());
                }
                
                Log.Info(LogLevel.Critical, "Connection to WelleTec Telephony Service verified.");
                return true;
            }
            catch (Exception ex)
            {
                // Only owner and credential errors are stored for rethrowing. Transient failures
                // are logged and return false.
                if (ex is OwnerException)
                {
                    error = ex;
                }
                if (ex is InvalidCredentialException)
                {
                    error = ex;
                }
                // The log entry is written only when the message changes, so a repeating outage is
                // logged once and not every minute.
                if (lastConnectError == null || lastConnectError.Message != ex.Message)
                {
                    lastConnectError = ex;
                    Log.Warning(LogLevel.Critical, ex);
                }
                return false;
            }
        }


        private static readonly Log Log = new Log(nameof(ZenreRoBuffer), "ZenreRoBuffer diagnostics");

        #endregion Methods that help manage responsiveness

        #region Implementation members

        private readonly IZenreRoClient client;
        private readonly ZenreRoState state;
        private readonly object waitForConnectionLock = new object();
        private Exception lastConnectError;

        private void SomebodyGetTheStatus()
        {
            FirstThreadOnly(ref statusFlag, () =>
            {
                var now = GetNow();

                // Determine what to request.
                List<string> groupOfJobIdsToGetStatus;
                // Returns false when the interval has not passed or nothing is due, and in that
                // case no request is made.
                if (!state.ShouldUpdateStatuses(now, out groupOfJobIdsToGetStatus))
                    return;

                // Get the count before we take the batch out of the list...
                var entireCountN = groupOfJobIdsToGetStatus.Count;

                // Limit the number of items we'll request at once.  Final implementation details are in the properties.
                groupOfJobIdsToGetStatus = groupOfJobIdsToGetStatus.Take(MaxStatusUpdatesPerBatch).ToList();

                // Request this group of information.
                Log.Info(LogLevel.Normal,
                    "Getting status from service for {0} out of {1} jobs whose status is out of date. There are {2} jobs being tracked.",
                    groupOfJobIdsToGetStatus.Count, entireCountN,
                    state.OutboundJobsAwaitingStatusCount);
                var results = new ConcurrentBag<StatusResult>();
                // The client lock is held for the whole parallel batch, so the calls inside run
                // side by side while other users of the client wait. If a GetStatus call throws,
                // Parallel.ForEach raises an AggregateException and UpdateStatuses is skipped.
                lock (client)
                {
                    using (Applications.ApplicationServices.Get<ProfilerProvider>().Record($"GetStatus.Parallel[{groupOfJobIdsToGetStatus.Count}]"))
                    {
                        // Runs simultaneous web service connections through the list.
                        Parallel.ForEach(groupOfJobIdsToGetStatus,
                            new ParallelOptions {MaxDegreeOfParallelism = MaxStatusUpdatesParallelism},
                            jobId => results.Add(client.GetStatus(jobId)));
                    }
                }

                // Put the results into the state object.
                state.UpdateStatuses(now, results.ToList());
            });
        }
        
        /// <summary>
        /// A non-blocking guard. Only the thread that changes the flag from 0 to 1 runs the action,
        /// and any thread that arrives meanwhile returns at once without waiting. The flag is reset
        /// in finally so that an exception does not leave it stuck at 1.
        /// </summary>
        private void FirstThreadOnly(ref int flag, Action action)
        {
            if (Interlocked.CompareExchange(ref flag, 1, 0) == 0)
            {
                try
                {
                    action();
                }
                finally
                {
                    flag = 0;
                }
            }
        }

        int statusFlag;
        int connectFlag;

        #endregion Implementation members
    }
}
