/*
 * Runs tasks on a fixed pool of single-threaded-apartment threads. QueueTask adds each task to one
 * shared blocking collection, and every pool thread takes tasks from it and runs them. Dispose
 * closes the collection, waits until the threads have drained it, then disposes it.
 */
namespace System.Threading.Tasks.Schedulers
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Runs tasks on a fixed set of STA threads (WPF/XPS work needs them). Used by Fax.Imaging.XpsHelper
    /// and Fax.WorkerHost.Dispatcher; Dispose lets the queued tasks finish and ends the threads.
    /// </summary>
    public sealed class StaTaskScheduler : TaskScheduler, IDisposable
    {
        /// <summary>
        /// Set to null by Dispose, which marks the scheduler as disposed.
        /// </summary>
        private BlockingCollection<Task> tasks = new BlockingCollection<Task>();
        private readonly List<Thread> threads;

        public StaTaskScheduler(int numberOfThreads)
        {
            if (numberOfThreads < 1)
                throw new ArgumentOutOfRangeException("numberOfThreads");

            threads = Enumerable.Range(0, numberOfThreads).Select(i =>
            {
                var thread = new Thread(() =>
                {
                    // Blocks while the collection is empty and ends once CompleteAdding was called
                    // and every queued task has been taken.
                    foreach (var task in tasks.GetConsumingEnumerable())
                        TryExecuteTask(task);
                });
                // Background threads do not keep the process alive if Dispose is never called.
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                return thread;
            }).ToList();
            threads.ForEach(thread => thread.Start());
        }

        public override int MaximumConcurrencyLevel
        {
            get { return threads.Count; }
        }

        protected override void QueueTask(Task task)
        {
            tasks.Add(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return tasks.ToArray();
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Any STA thread may run the task inline, not only this scheduler's threads; on an MTA
            // thread false is returned and the task is left to the pool.
            return Thread.CurrentThread.GetApartmentState() == ApartmentState.STA && TryExecuteTask(task);
        }

        public void Dispose()
        {
            if (tasks == null)
                return;
            // Joining after CompleteAdding lets the threads finish the tasks already queued before
            // the collection is disposed.
            tasks.CompleteAdding();
            threads.ForEach(thread => thread.Join());
            tasks.Dispose();
            tasks = null;
        }
    }
}
