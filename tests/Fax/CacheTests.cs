/*
 * Checks that a Cache set up to dispose values disposes each value that leaves it, whether by
 * replacement, expiry, Remove or RemoveByValue. Policy has an Expired flag that the test flips to
 * expire entries without waiting on time.
 */
using System;
using Fax.Collections;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// Cache with disposal on removal: values that leave the cache are disposed.
    /// </summary>
    public class CacheTests
    {
        /// <summary>
        /// Records its own disposal, so the tests can see which values the cache let go.
        /// </summary>
        class Resource : IDisposable
        {
            public bool Disposed;
            public void Dispose() { Disposed = true; }
        }

        class Policy : ICachePolicy
        {
            public bool Expired;
            /// <summary>
            /// The item is ignored, so every entry expires together once Expired is set.
            /// </summary>
            public bool IsExpired(CacheItem item) { return Expired; }
            public bool AvoidEarlyRemoval { get { return false; } }
            public DateTime Now { get { return DateTime.Now; } }
        }

        [Fact]
        public void DisposesReplacedAndExpiredValues()
        {
            var policy = new Policy();
            var cache = new Cache<string, Resource>(policy, 10, StringComparer.Ordinal, true);
            Resource first = new Resource(), second = new Resource(), value;
            cache.AddOrReplace("line", first);
            // Replacing the value under the same key disposes the old value immediately, as the
            // assertion right after shows.
            cache.AddOrReplace("line", second);
            Assert.True(first.Disposed);

            policy.Expired = true;
            // The lookup finds the entry expired, reports a miss and disposes the value.
            Assert.False(cache.TryGetValue("line", out value));
            Assert.True(second.Disposed);
        }

        [Fact]
        public void RemoveDisposesAndRemoveByValueTakesEveryEqualValue()
        {
            var cache = new Cache<string, Resource>(new Policy(), 10, StringComparer.Ordinal, true);
            Resource single = new Resource(), shared = new Resource();
            cache.AddOrReplace("single", single);
            cache.AddOrReplace("a", shared);
            // The same instance is stored under two keys.
            cache.AddOrReplace("b", shared);

            Assert.True(cache.Remove("single"));
            Assert.True(single.Disposed);

            // A single call removes both entries that hold the value, leaving Count at 0, and
            // disposes it.
            Assert.True(cache.RemoveByValue(shared));
            Assert.True(shared.Disposed);
            Assert.Equal(0, cache.Count);
        }
    }
}
