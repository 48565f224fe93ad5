namespace Fax.Threading
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// An asynchronous semaphore.
    /// </summary>
    public class AsyncSemaphore
    {
        /// <summary>
        /// A task that has been completed.
        /// </summary>
        private readonly static Task completed;

        /// <summary>
        /// The queue of waiters.
        /// </summary>
        private readonly Queue<TaskCompletionSource<bool>> waiters = new Queue<TaskCompletionSource<bool>>();

        /// <summary>
        /// The current count.
        /// </summary>
        private int currentCount;

        /// <summary>
        /// Initializes static members of the AsyncSemaphore class.
        /// </summary>
        static AsyncSemaphore()
        {
            var completedSource = new TaskCompletionSource<bool>();
            completedSource.SetResult(true);
            completed = completedSource.Task;
        }

        /// <summary>
        /// Initializes a new instance of the AsyncSemaphore class.
        /// </summary>
        /// <param name="initialCount">The initial count.</param>
        public AsyncSemaphore(int initialCount)
        {
            if (initialCount < 0)
            {
                throw new ArgumentOutOfRangeException("initialCount");
            }
            
            this.currentCount = initialCount;
        }

        /// <summary>
        /// Waits asynchronously for the semaphore.
        /// </summary>
        /// <returns>The task.</returns>
        public Task WaitAsync()
        {
            // The waiter queue doubles as the lock object guarding both the queue and the count.
            lock (this.waiters)
            {
                if (this.currentCount > 0)
                {
                    --this.currentCount;
                    // All immediate acquisitions share the one completed task.
                    return completed;
                }
                else
                {
                    var waiter = new TaskCompletionSource<bool>();
                    this.waiters.Enqueue(waiter);
                    return waiter.Task;
                }
            }
        }

        /// <summary>
        /// Releases the semaphore.
        /// </summary>
        public void Release()
        {
            TaskCompletionSource<bool> toRelease = null;

            lock (this.waiters)
            {
                if (this.waiters.Count > 0)
                {
                    // A release goes straight to the oldest waiter without raising the count,
                    // keeping the order first-in first-out.
                    toRelease = this.waiters.Dequeue();
                }
                else
                {
                    // There is no upper bound, so unmatched releases keep raising the count.
                    ++this.currentCount;
                }
            }

            // The waiter is completed outside the lock because its continuations may run
            // synchronously and must not run while the lock is held.
            if (toRelease != null)
            {
                toRelease.SetResult(true);
            }
        }
    }
}
