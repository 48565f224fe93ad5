/*
 * Declares an expiry test for cache items, an early-removal flag and a clock.
 */
using System;

namespace Fax.Collections
{
    public interface ICachePolicy
    {
        bool IsExpired(CacheItem item);
        bool AvoidEarlyRemoval { get; }
        DateTime Now { get; }
    }
}
