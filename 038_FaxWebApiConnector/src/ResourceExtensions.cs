/*
 * Matches a LocalizedResource's pool, language and key against requested values, ignoring case.
 * The In variants return true as soon as any array element matches, and their array arguments must
 * not be null.
 */
using System;

namespace Fax.WebApi.Connector
{
    public static class ResourceExtensions
    {
        public static bool IsPoolIn(this LocalizedResource resource, string[] pools, bool checkWildcard = false)
        {
            for (int k = pools.Length - 1; k >= 0; k--)
            {
                if (IsPool(resource, pools[k], checkWildcard))
                    return true;
            }
            return false;
        }

        public static bool IsPool(this LocalizedResource resource, string pool, bool checkWildcard = false)
        {
            // With checkWildcard, a trailing '~' turns the pool into a prefix: 'Web~' matches
            // 'WebClient' and 'web'. In that mode the pool must be non-empty, because its last
            // character is read.
            if (checkWildcard && (pool[pool.Length - 1] == '~'))
            {
                string prefix = pool.Substring(0, pool.Length - 1);
                return resource.Pool.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
            }
            return (string.Compare(resource.Pool, pool, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public static bool IsLanguageIn(this LocalizedResource resource, string[] languages)
        {
            for (int k = languages.Length - 1; k >= 0; k--)
            {
                if (IsLanguage(resource, languages[k]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// An exact comparison, so 'en' does not match 'en-US'.
        /// </summary>
        public static bool IsLanguage(this LocalizedResource resource, string language)
        {
            return (string.Compare(resource.Language, language, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public static bool IsKey(this LocalizedResource resource, string key)
        {
            return (string.Compare(resource.Key, key, StringComparison.OrdinalIgnoreCase) == 0);
        }
    }
}
