using System;
using System.Collections.Generic;
using System.Linq;
using Fax.Storage;

namespace Fax.ZenreRoApi
{
    /// <summary>
    /// ZenreRoBuffer's state: the outbound jobs awaiting a final status and the inbound job IDs
    /// (ZenreRoPersistentData, saved through the storage provider after each change), the latest
    /// status of each tracked job and the last connection check (kept in memory only).
    /// </summary>
    public class ZenreRoState
    {
        /// <summary>
        /// Seconds to wait per page before asking for a job's status (again); a fax page takes
        /// about this long on the line.
        /// </summary>
        private const int SecondsPerPage = 30;

        private readonly object sync = new object();
        private readonly StorageProvider storage;
        private readonly Dictionary<string, StatusResult> statuses = new Dictionary<string, StatusResult>();
        private ZenreRoPersistentData data = new ZenreRoPersistentData();
        private DateTime lastConnectTime = DateTime.MinValue;
        private bool lastConnectResult;
        private Exception lastConnectError;

        public ZenreRoState(StorageProvider storage)
        {
            this.storage = storage;
        }

        public int OutboundJobsAwaitingStatusCount
        {
            get { lock (sync) return data.OutboundJobsAwaitingStatus.Count; }
        }

        /// <summary>
        /// Loads the saved state, if there is one.
        /// </summary>
        public void Initialize()
        {
            lock (sync)
            {
                data = storage.CanLoad ? storage.Load<ZenreRoPersistentData>() : new ZenreRoPersistentData();
                if (data.RecentlyCompletedInboundJobIds == null)
                    data.RecentlyCompletedInboundJobIds = new List<string>();
                statuses.Clear();
            }
        }

        public void Unreceive(string jobId)
        {
            lock (sync)
            {
                if (data.RecentlyCompletedInboundJobIds.Remove(jobId))
                    storage.Save(data);
            }
        }

        public void AddJobNeedingStatus(string jobId, DateTime now, int pageCount)
        {
            lock (sync)
            {
                if (data.OutboundJobsAwaitingStatus.Any(job => job.JobId == jobId))
                    return;
                int waitHint = Math.Max(pageCount, 1) * SecondsPerPage;
                data.OutboundJobsAwaitingStatus.Add(new TrackedOutboundJob { JobId = jobId, WaitHint = waitHint, NextStatusUpdate = now.AddSeconds(waitHint) });
                storage.Save(data);
            }
        }

        public void RemoveJobNeedingStatus(string jobId)
        {
            lock (sync)
            {
                statuses.Remove(jobId);
                if (data.OutboundJobsAwaitingStatus.RemoveAll(job => job.JobId == jobId) > 0)
                    storage.Save(data);
            }
        }

        public StatusResult GetCustomStatus(string customId)
        {
            lock (sync)
                return statuses.Values.FirstOrDefault(status => status.CustomId == customId);
        }

        public StatusResult GetStatusByJobId(string jobId)
        {
            StatusResult status;
            lock (sync)
                return statuses.TryGetValue(jobId, out status) ? status : null;
        }

        /// <summary>
        /// Hands out the status of one tracked job that has completed (succeeded or failed) and
        /// stops tracking it; null when none has completed.
        /// </summary>
        public StatusResult GetNextStatus()
        {
            lock (sync)
            {
                StatusResult status = statuses.Values.FirstOrDefault(IsFinal);
                if (status != null)
                    RemoveJobNeedingStatus(status.JobId);
                return status;
            }
        }

        public void ResetLastConnectTime()
        {
            lock (sync)
                lastConnectTime = DateTime.MinValue;
        }

        public bool ShouldConnect(DateTime now, TimeSpan minConnectInterval)
        {
            lock (sync)
                return now - lastConnectTime >= minConnectInterval;
        }

        public void SetConnectResult(DateTime now, bool result, Exception error)
        {
            lock (sync)
            {
                lastConnectTime = now;
                lastConnectResult = result;
                lastConnectError = error;
            }
        }

        public bool GetLastConnectResult(out Exception error)
        {
            lock (sync)
            {
                error = lastConnectError;
                return lastConnectResult;
            }
        }

        /// <summary>
        /// Lists the tracked jobs whose next status check is due (a reloaded job is due at once).
        /// </summary>
        public bool ShouldUpdateStatuses(DateTime now, out List<string> jobIds)
        {
            lock (sync)
            {
                jobIds = data.OutboundJobsAwaitingStatus.Where(job => job.NextStatusUpdate <= now && !IsFinal(GetStatusByJobId(job.JobId)))
                    .Select(job => job.JobId).ToList();
                return jobIds.Count > 0;
            }
        }

        /// <summary>
        /// Keeps the statuses of tracked jobs; a job not yet complete is checked again after its wait hint.
        /// </summary>
        public void UpdateStatuses(DateTime now, List<StatusResult> results)
        {
            lock (sync)
            {
                foreach (StatusResult result in results)
                {
                    TrackedOutboundJob job = data.OutboundJobsAwaitingStatus.FirstOrDefault(j => j.JobId == result.JobId);
                    if (job == null)
                        continue;
                    statuses[result.JobId] = result;
                    job.NextStatusUpdate = now.AddSeconds(job.WaitHint);
                }
            }
        }

        private static bool IsFinal(StatusResult status)
        {
            return status != null && (status.Status == DeliveryStatus.Success || status.Status == DeliveryStatus.Failed);
        }
    }
}
