using System;
using System.Linq;
using System.Threading.Tasks;

namespace Fax.Threading
{
	/// <summary>
	/// TPL Extensions
	/// </summary>
	/// <remarks>
	/// These came from: http://msdn.microsoft.com/en-us/library/ee622454.aspx#CodeSnippetWrapper
	/// </remarks>
	public static class TaskExtensions
	{
		/// <summary>
		/// Converts a task to use the Async, Begin/End pattern.
		/// </summary>
		public static IAsyncResult AsApm<T>(this Task<T> task, AsyncCallback callback, object state)
		{
			if (task == null)
				throw new ArgumentNullException("task");

			var tcs = new TaskCompletionSource<T>(state);
			// The result is copied into a task carrying the APM state object. Inner exceptions are
			// passed on directly, not nested a second time.
			task.ContinueWith(t =>
			{
				if (t.IsFaulted)
					tcs.TrySetException(t.Exception.InnerExceptions);
				else if (t.IsCanceled)
					tcs.TrySetCanceled();
				else
					tcs.TrySetResult(t.Result);

				// The callback runs after the returned task has completed, so EndXxx inside it
				// does not block.
				if (callback != null)
					callback(tcs.Task);
			}, TaskScheduler.Default);
			return tcs.Task;
		}

		/// <summary>
		/// Converts a task to use the Async, Begin/End pattern.
		/// </summary>
		public static IAsyncResult AsApm(this Task task, AsyncCallback callback, object state)
		{
			if (task == null)
				throw new ArgumentNullException("task");

			var tcs = new TaskCompletionSource<object>(state);
			// Same as the generic version. The result is null because the source task has none.
			task.ContinueWith(t =>
			{
				if (t.IsFaulted)
					tcs.TrySetException(t.Exception.InnerExceptions);
				else if (t.IsCanceled)
					tcs.TrySetCanceled();
				else
					tcs.TrySetResult(null);

				if (callback != null)
					callback(tcs.Task);
			}, TaskScheduler.Default);
			return tcs.Task;
		}
	}
}
