namespace Fax.Threading
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// An asynchronous lock.
    /// </summary>
    public class AsyncLock
    {
        /// <summary>
        /// The semaphore used to provide the locking mechanism.
        /// </summary>
        private readonly AsyncSemaphore semaphore;

        /// <summary>
        /// The task wrapping the asynchronous release operation. 
        /// </summary>
        private readonly Task<Releaser> releaser;
        
        /// <summary>
        /// Initializes a new instance of the AsyncLock class.
        /// </summary>
        public AsyncLock()
        {
            // A count of 1 makes the semaphore a mutual-exclusion lock.
            this.semaphore = new AsyncSemaphore(1);
            var releaserSource = new TaskCompletionSource<Releaser>();
            // One completed releaser task is built up front and reused whenever the lock is free,
            // avoiding an allocation per uncontended lock.
            releaserSource.SetResult(new Releaser(this));
            this.releaser = releaserSource.Task;
        }

        /// <summary>
        /// Locks the synchronization primitive if aquired.
        /// </summary>
        /// <returns>The task.</returns>
        public Task<Releaser> LockAsync()
        {
            Task wait = this.semaphore.WaitAsync();
            // ExecuteSynchronously hands over the releaser on the thread that released the
            // semaphore, with no extra scheduling hop.
            return wait.IsCompleted ?
                this.releaser :
                wait.ContinueWith(_ => new Releaser(this), 
                    CancellationToken.None, 
                    TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// Holds the locked asynchronous lock and releases it on disposal.
        /// </summary>
        public struct Releaser : IDisposable
        {
            /// <summary>
            /// The lock to be released.
            /// </summary>
            private readonly AsyncLock toRelease;

            /// <summary>
            /// Initializes a new instance of the Releaser class.
            /// </summary>
            /// <param name="toRelease">The lock to be released.</param>
            internal Releaser(AsyncLock toRelease)
            {
                this.toRelease = toRelease;
            }
            
            /// <summary>
            /// Release the lock.
            /// </summary>
            public void Dispose()
            {
                // A default Releaser has no lock, so disposing it does nothing.
                if (this.toRelease != null)
                {
                    // Each Releaser must be disposed exactly once; a second dispose releases the
                    // semaphore again and lets two holders in.
                    this.toRelease.semaphore.Release();
                }
            }
        }
    }
}
