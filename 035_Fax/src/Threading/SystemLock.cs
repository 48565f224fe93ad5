using System;
using System.Threading;

namespace Fax.Threading
{
    /// <summary>
    /// Provides a generic way to synchronize across processes through the use
    /// of synchronized system-level names.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    public class SystemLock : IDisposable
    {
        /// <summary>
        /// Tracks whether this instance owns the named mutex. Release acts only while this is true,
        /// so releasing twice or releasing after a failed acquire does nothing.
        /// </summary>
        private readonly string name;
        private Mutex mutex;
        private bool hasLock;
        private readonly object myLock = new object();

        /// <summary>
        /// Creates a <see cref="SystemLock"/> instance for the given system-wide name.
        /// </summary>
        /// <param name="name">The unique name for this <see cref="SystemLock"/> instance
        /// across all process threads.</param>
        /// <exception cref="ArgumentException">
        /// if the given name is null or empty.
        /// </exception>
        /// <remarks>
        /// The caller of this method is responsible for establishing a reasonably unique
        /// name that won't be overwritten by another process.
        /// </remarks>
        public SystemLock(string name)
        {
            // An empty name is rejected here, so every mutex this class creates is a named,
            // system-wide one.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("System lock name cannot be null or empty.");
            }
            this.name = name;
        }

        /// <summary>
        /// Determines whether the lock is available.
        /// </summary>
        /// <remarks>
        /// This method is not transaction-safe.  Instead of calling this method,
        /// attempt to <see cref="Acquire()"/> the lock directly.
        /// </remarks>
        public bool IsAvailable()
        {
            // Monitor locks are reentrant for the same thread, so the nested locks in Acquire and
            // Release cannot deadlock here. They do keep other threads of this instance from
            // slipping in between the probe and the release.
            lock (myLock)
            {
                if (hasLock)
                {
                    return true;
                }

                // Availability is probed by really taking the mutex and giving it back, so the
                // answer can be stale as soon as this returns.
                if (TryAcquire())
                {
                    Release();
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Attempts to acquire the lock.
        /// </summary>
        /// <returns>
        /// True if the lock was successfully acquired; otherwise, false.
        /// </returns>
        public bool TryAcquire()
        {
            // Every failure from Acquire becomes false, including a name that is already in use
            // and a mutex that cannot be created.
            try
            {
                Acquire();
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Acquires the system lock.
        /// </summary>
        public IDisposable Acquire()
        {
            lock (myLock)
            {
                if (hasLock)
                {
                    return this;
                }

                try
                {
                    // The out flag is createdNew, so the lock counts as taken only when this call
                    // created the named mutex.
                    mutex = new Mutex(true, Name, out hasLock);
                }
                catch (Exception exception)
                {
                    throw new ApplicationException
                        (string.Format("Unable to determine if system lock '{0}' is already in use.", Name), exception);
                }

                if (!hasLock)
                {
                    // Closed so the name can die once its owner releases it, and cleared so a
                    // later Release stays a no-op.
                    mutex.Close();
                    mutex = null;
                    throw new ApplicationException(string.Format("Unable to acquire system lock '{0}'.", Name));
                }

                // Returning this allows using (systemLock.Acquire()) { ... }, which releases
                // through Dispose.
                return this;
            }
        }

        /// <summary>
        /// Releases the system lock.
        /// </summary>
        public void Release()
        {
            lock (myLock)
            {
                if (hasLock)
                {
                    // ReleaseMutex throws unless it runs on the thread that acquired the mutex.
                    mutex.ReleaseMutex();
                    mutex.Close();
                    mutex = null;
                    hasLock = false;
                }
            }
        }

        /// <summary>
        /// Determines whether this instance acquired the lock.
        /// </summary>
        public bool HasLock
        {
            get { return hasLock; }
        }

        /// <summary>
        /// Get the name identifying the lock.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Explicit implementation, so Dispose is reached only through IDisposable, for example at
        /// the end of a using block.
        /// </summary>
        void IDisposable.Dispose()
        {
            Release();
        }
    }
}
