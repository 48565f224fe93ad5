namespace Fax.Threading
{
    using System;
    using System.Threading.Tasks;

    /// <summary>Extends <see cref="Task" /> and <see cref="Task{TResult}" /> providing compatibility with the Asynchronous Pattern, from the .NET Framework 3.x.</summary>
    public static class TaskExtensions
    {
        /// <summary>Provides compatibility with the Asynchronous Pattern, from the .NET Framework 3.x.</summary>
        /// <typeparam name="T">Type returned by the provided task.</typeparam>
        /// <param name="task">Task object.</param>
        /// <param name="callback">The AsyncPattern callback method.</param>
        /// <param name="state">The AsyncPattern state.</param>
        /// <returns>An IAsyncResult for the <see cref="Task{TResult}" />.</returns>
        public static IAsyncResult AsApm<T>(this Task<T> task, AsyncCallback callback, object state)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }
             
            // Passing state to the completion source makes it the AsyncState of the returned
            // IAsyncResult, as the callback pattern expects.
            var tcs = new TaskCompletionSource<T>(state);
            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // Unwrapping InnerExceptions keeps the original exceptions instead of nesting
                    // the AggregateException.
                    tcs.TrySetException(t.Exception.InnerExceptions);
                }
                else if (t.IsCanceled)
                {
                    tcs.TrySetCanceled();
                }
                else
                {
                    tcs.TrySetResult(t.Result);
                }

                if (callback != null)
                {
                    // The callback runs after the result is set, so EndXxx can read the completed
                    // task inside it.
                    callback(tcs.Task);
                }
            }, TaskScheduler.Default);

            return tcs.Task;
        }


        /// <summary>Provides compatibility with the Asynchronous Pattern, from the .NET Framework 3.x.</summary>
        /// <param name="task">Task object.</param>
        /// <param name="callback">The AsyncPattern callback method.</param>
        /// <param name="state">The AsyncPattern state.</param>
        /// <returns>An IAsyncResult for the <see cref="Task" />.</returns>
        public static IAsyncResult AsApm(this Task task, AsyncCallback callback, object state)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }

            var tcs = new TaskCompletionSource<object>(state);
            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    tcs.TrySetException(t.Exception.InnerExceptions);
                }
                else if (t.IsCanceled)
                {
                    tcs.TrySetCanceled();
                }
                else
                {
                    // A plain Task has no result, so null completes the object-typed source.
                    tcs.TrySetResult(null);
                }

                if (callback != null)
                {
                    callback(tcs.Task);
                }
            }, TaskScheduler.Default);

            return tcs.Task;
        }
    }
}
