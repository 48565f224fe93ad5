using System;

namespace Fax.Collections
{
    /// <summary>
    /// A simple cache policy, that for an item evaluates the expiration
    /// based on either the date when the item has been added to the cache or
    /// the last date the item has been accessed.
    /// </summary>
    public class CachePolicy : ICachePolicy
    {
        private readonly TimeSpan lifetime;
        private readonly bool accessResetsLifetime;
        private readonly bool avoidEarlyRemoval;

        public CachePolicy(TimeSpan lifetime, bool accessResetsLifetime, bool avoidEarlyRemoval = false)
        {
            this.lifetime = lifetime;
            this.accessResetsLifetime = accessResetsLifetime;
            this.avoidEarlyRemoval = avoidEarlyRemoval;
        }

        /// <see cref="ICachePolicy.IsExpired"/>
        public virtual bool IsExpired(CacheItem item)
        {
            // true gives a sliding window from the last access. false gives a fixed window from
            // the add time.
            var start = accessResetsLifetime ? item.LastAccess : item.InitialAdd;
            // The comparison is strict: with lifetime 10 min and start 12:00 the item is still
            // valid at 12:10:00. A huge lifetime such as TimeSpan.MaxValue makes the addition
            // throw ArgumentOutOfRangeException.
            return start + this.lifetime < this.Now;
        }

        /// <see cref="ICachePolicy.AvoidEarlyRemoval"/>
        public virtual bool AvoidEarlyRemoval {
            get { return avoidEarlyRemoval; }
        }

        public virtual DateTime Now {
            // Local time, so clock changes shift expiry. Override to supply another clock.
            get { return DateTime.Now; }
        }
    }
}
