/*
 * Counting semaphore whose waits return tasks: WaitAsync takes a unit or queues a pending
 * completion source, and Release hands its unit to the oldest waiter or adds it back to the count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Fax.Threading
{
	public class AsyncSemaphore
	{
		private static readonly Task Completed = Task.FromResult(true);
		private readonly Queue<TaskCompletionSource<bool>> waiters =
			new Queue<TaskCompletionSource<bool>>();
		private int currentCount;

		public AsyncSemaphore(int initialCount)
		{
			if (initialCount < 0) throw new ArgumentOutOfRangeException("initialCount");
			currentCount = initialCount;
		}

		public Task WaitAsync()
		{
			lock (waiters)
			{
				if (currentCount > 0)
				{
					--currentCount;
					return Completed;
				}
				else
				{
					var waiter = new TaskCompletionSource<bool>();
					waiters.Enqueue(waiter);
					return waiter.Task;
				}
			}
		}

		public void Release()
		{
			TaskCompletionSource<bool> toRelease = null;
			lock (waiters)
				if (waiters.Count > 0)
					toRelease = waiters.Dequeue();
				else
					++currentCount;
			// Completing the waiter after leaving the lock keeps continuations that run
			// synchronously, such as AsyncLock's, from running while the lock is held.
			if (toRelease != null)
				toRelease.SetResult(true);
		}
	}
}
