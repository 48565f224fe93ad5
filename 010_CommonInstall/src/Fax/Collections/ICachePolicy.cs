/*
 * A cache policy that gives an expiry test for each CacheItem, a current-time source and an
 * early-removal flag.
 */
namespace Fax.Collections
{
    using System;

    public interface ICachePolicy
    {
        bool IsExpired(CacheItem item);
        bool AvoidEarlyRemoval { get; }
        DateTime Now { get; }
    }
}
