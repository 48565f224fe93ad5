using System;

namespace Fax.Collections
{
    /// <summary>
    /// Cache policy based on a tiem-to-live value and whether to compute time-to-live from the last access
    /// rather than the initial add to the cache.
    /// </summary>
    /// <seealso cref="Fax.Collections.ICachePolicy" />
    public class CachePolicy : ICachePolicy
    {
        private readonly TimeSpan lifetime;
        private readonly bool accessResetsLifetime;
        private readonly bool avoidEarlyRemoval;

        /// <summary>
        /// Initializes a new instance of the <see cref="CachePolicy"/> class.
        /// </summary>
        /// <param name="lifetime">The lifetime.</param>
        /// <param name="accessResetsLifetime">if set to <c>true</c> [access resets lifetime].</param>
        /// <param name="avoidEarlyRemoval">if set to <c>true</c> [avoid early removal].</param>
        public CachePolicy(TimeSpan lifetime, bool accessResetsLifetime, bool avoidEarlyRemoval = false)
        {
            // A zero lifetime expires as soon as the clock moves past the reference time. A
            // negative lifetime expires at once.
            this.lifetime = lifetime;
            this.accessResetsLifetime = accessResetsLifetime;
            // Only consulted by Cache when it must evict to make room.
            this.avoidEarlyRemoval = avoidEarlyRemoval;
        }

        /// <summary>
        /// Determines whether the specified cache item is expired.
        /// </summary>
        /// <param name="item">The cache item.</param>
        /// <returns>
        ///   <languageKeyword>true</languageKeyword> if the specified cache item is expired; otherwise, <languageKeyword>false</languageKeyword>.
        /// </returns>
        public virtual bool IsExpired(CacheItem item)
        {
            // With a 10 minute lifetime and access resetting it, an item last read at 12:00 counts
            // as expired only after 12:10.
            var expires = accessResetsLifetime ? item.LastAccess : item.InitialAdd;
            // The strict comparison keeps an item valid at exactly the expiry instant. Now
            // defaults to local time, so clock changes shift expiry.
            return expires + lifetime < Now;
        }

        /// <summary>
        /// Gets a value indicating whether this instance should not be removed except as a last resort. If the policy is
        /// <c>AvoidEarlyRemoval</c> and the cache is out of bounds then when the item is added to the cache other items
        /// that was added to the cache without this policy setting will be removed until the newly added item causes the
        /// cache to be within its bounds.
        /// </summary>
        /// <value><c>true</c> if [avoid early removal]; otherwise, <c>false</c>.</value>
        public virtual bool AvoidEarlyRemoval => avoidEarlyRemoval;

        /// <summary>
        /// Gets the current time.
        /// </summary>
        /// <value>The current time.</value>
        public virtual DateTime Now => DateTime.Now;
    }
}
