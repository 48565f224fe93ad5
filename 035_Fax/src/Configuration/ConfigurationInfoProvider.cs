/*
 * Lazily creates and caches a piece of configuration through the subclass's CreateInstance. The
 * first failure is cached too. Info rethrows a cached failure, while SafeInfo returns null for it,
 * and ClearCache resets both so the next access tries again.
 */
using Fax.Localization;

namespace Fax.Configuration
{
    public abstract class ConfigurationInfoProvider<T> : IConfigurationInfoProvider<T> where T : class
    {
        private T cachedInfo;
        private System.Exception cachedException;

        protected abstract T CreateInstance();

        public T Info
        {
            get
            {
                // If CreateInstance returns null without throwing, neither field is set, so every
                // later access calls CreateInstance again.
                if (cachedInfo == null && cachedException == null)
                {
                    TryGetInfo();
                }

                if (cachedException != null)
                {
                    throw cachedException;
                }

                return cachedInfo;
            }
        }

        public T SafeInfo
        {
            get
            {
                // On failure this yields null, because cachedInfo stays null while the exception
                // is kept.
                return TryGetInfo();
            }
        }

        private T TryGetInfo()
        {
            if (cachedInfo == null && cachedException == null)
            {
                try
                {
                    cachedInfo = CreateInstance();
                }
                catch (System.Exception e)
                {
                    cachedException = e;
                }
            }

            return cachedInfo;
        }

        public bool AlreadyGotInfo
        {
            // Stays false after a failed attempt, even though another attempt is not made until
            // ClearCache is called.
            get { return cachedInfo != null; }
        }

        public void ClearCache()
        {
            cachedInfo = null;
            cachedException = null;
        }
    }
}
