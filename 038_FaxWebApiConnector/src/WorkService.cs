/*
 * Holds long-running Work objects in a bounded cache keyed by id, ignoring case, and returns
 * WorkState snapshots of them. Add gives each entry its own policy, so a work lives 60 minutes
 * past its last access while it runs and 2 minutes once it has completed. Every read purges
 * expired entries first, then matches by id and by result type.
 */
using Fax.Collections;
using System;
using System.Linq;

namespace Fax.WebApi.Connector
{
    public class WorkService : IWorkService
    {
        public static readonly TimeSpan ExpirationBeforeCompletion = TimeSpan.FromMinutes(60);
        public static readonly TimeSpan ExpirationAfterCompletion = TimeSpan.FromMinutes(2);

        private const int CacheSize = 2000;
        private readonly Cache<string, Work> cache;

        public WorkService()
        {
            // A default sliding one-minute policy; Add supplies a WorkCachePolicy for each entry.
            var cachePolicy = new CachePolicy(TimeSpan.FromMinutes(1), accessResetsLifetime: true);
            this.cache = new Cache<string, Work>(cachePolicy, CacheSize, StringComparer.InvariantCultureIgnoreCase);
        }

        public WorkServiceSettings GetSettings()
        {
            return new WorkServiceSettings()
            {
                MaxCount = CacheSize,
                ExpirationBeforeCompletion = ExpirationBeforeCompletion,
                ExpirationAfterCompletion = ExpirationAfterCompletion
            };
        }

        /// <summary>
        /// Reads IsCompleted on every check, so an entry switches to the short lifetime as soon as
        /// its work completes, without being added again.
        /// </summary>
        private class WorkCachePolicy : ICachePolicy
        {
            private readonly Work work;

            public WorkCachePolicy(Work work)
            {
                this.work = work;
            }

            public bool IsExpired(CacheItem item)
            {
                var expiration = work.IsCompleted ? ExpirationAfterCompletion : ExpirationBeforeCompletion;
                // Example: a completed work last read three minutes ago is expired because 3
                // exceeds 2, while a running work survives for 60 minutes.
                return (item.LastAccess + expiration < Now);
            }

            public bool AvoidEarlyRemoval
            {
                get { return (!work.IsCompleted); }
            }

            public DateTime Now
            {
                get { return DateTime.Now; }
            }
        }

        public WorkState<TResult> Add<TResult>(Work<TResult> work)
        {
            var workCachePolicy = new WorkCachePolicy(work);
            // An existing entry with the same id is replaced.
            this.cache.AddOrReplace(work.Id, work, workCachePolicy);

            return ToConnector(work);
        }

        public WorkState<TResult>[] Get<TResult>(string[] ids)
        {
            this.cache.RemoveExpired();

            // ids.Contains uses default case-sensitive string equality, unlike the key comparer
            // given to the cache. Works of another result type are dropped, and unknown ids are
            // simply absent from the array.
            return this.cache.Find(work => ids.Contains(work.Id)).OfType<Work<TResult>>().Select(ToConnector).ToArray();
        }

        public WorkState<TResult> TryGetSingle<TResult>(string workId)
        {
            this.cache.RemoveExpired();

            var work = this.TryGet<TResult>(workId);
            if (work == null)
                return null;

            return ToConnector(work);
        }

        public WorkState<TResult> TryRequestCancellation<TResult>(string workId)
        {
            this.cache.RemoveExpired();

            var work = this.TryGet<TResult>(workId);
            if (work == null)
                return null;

            work.RequestCancellation();
            return ToConnector(work);
        }

        /// <summary>
        /// Returns null both for an unknown id and for a work whose result type is not TResult.
        /// </summary>
        private Work<TResult> TryGet<TResult>(string workId)
        {
            Work work;
            if (!this.cache.TryGetValue(workId, out work))
                return null;

            var taskWork = work as Work<TResult>;
            if (taskWork == null)
                return null;

            return taskWork;
        }

        /// <summary>
        /// Captures the work's current flags, error and result; later changes to the flags do not
        /// show in the returned state.
        /// </summary>
        private static WorkState<TResult> ToConnector<TResult>(Work<TResult> work)
        {
            return new WorkState<TResult>()
            {
                Id = work.Id,
                SupportsCancellation = work.SupportsCancellation,
                IsCompleted = work.IsCompleted,
                IsCanceled = work.IsCanceled,
                IsCancellationRequested = work.IsCancellationRequested,
                IsFaulted = work.IsFaulted,
                Error = work.Error,
                ErrorType = work.ErrorType,
                Result = work.Result
            };
        }
    }
}
