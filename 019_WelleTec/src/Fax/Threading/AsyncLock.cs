/*
 * Gives async mutual exclusion on top of a one-count AsyncSemaphore: awaiting LockAsync yields a
 * Releaser, and disposing it frees the lock for the next queued caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Fax.Threading
{
	public class AsyncLock
	{
		private readonly AsyncSemaphore semaphore;
		private readonly Task<Releaser> releaser;

		public AsyncLock()
		{
			semaphore = new AsyncSemaphore(1);
			var tcs = new TaskCompletionSource<Releaser>();
			// The uncontended path returns this one completed task instead of allocating a
			// continuation.
			tcs.SetResult(new Releaser(this));
			releaser = tcs.Task;
		}

		public Task<Releaser> LockAsync()
		{
			var waitTask = semaphore.WaitAsync();
			return waitTask.IsCompleted ?
				releaser :
				waitTask.ContinueWith((_, state) => new Releaser((AsyncLock)state),
					this, CancellationToken.None,
					TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
		}

		public struct Releaser : IDisposable
		{
			private readonly AsyncLock toRelease;

			internal Releaser(AsyncLock toRelease)
			{
				this.toRelease = toRelease;
			}

			public void Dispose()
			{
				// A default Releaser holds null, so disposing it releases nothing.
				if (toRelease != null)
					toRelease.semaphore.Release();
			}
		}
	}
}
