/*
 * Runs registered IDispatchable items over and over on a pool of STA threads until it is stopped.
 * Go splits the registrations into long-running and short-running groups. Each group gets its own
 * set of tasks that share one adapter list, and each task keeps claiming a free item through its
 * IsBusy flag and calling Execute with the shared cancellation token. Stop cancels that token,
 * waits up to a timeout, disposes the tasks that have finished and the scheduler, then clears its
 * state so Go can run again. A non-null dispatcherTasks marks the running state.
 */
namespace Fax.WorkerHost
{
    #region Using Directives

    using Fax.Collections;
    using Fax.Diagnostics;
    using Fax.Localization;
    using Fax.WorkerContract.Services;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Threading.Tasks.Schedulers;

    #endregion Using Directives

    public class Dispatcher
    {
        private readonly List<IDispatchable> dispatchables = new List<IDispatchable>();
        private readonly Log log = new Log("Dispatcher", "Dispatches messages to workers.");

        private CancellationTokenSource cancellation;
        private StaTaskScheduler taskScheduler;
        private List<Task> dispatcherTasks;

        public void Start()
        {
            Go();
        }

        public void Shutdown()
        {
            Stop(TimeSpan.FromMinutes(1));
        }

        public void Suspend()
        {
            Stop(TimeSpan.FromMinutes(10));
        }

        public void Resume()
        {
            Go();
        }

        private void Go()
        {
            // A non-null task list means Go already ran without a matching Stop, which resets it
            // to null.
            if (dispatcherTasks != null)
            {
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "CannotDoubleStart",
                        "An attempt was made to start the dispatcher when it was already running."));
            }

            // The registrations are copied here, so RegisterDispatchee and ClearDispatchees calls
            // made while running only take effect at the next Go.
            List<IDispatchable> longRunningDispatchees = dispatchables.Where(dispatchee => dispatchee.LongRunning).ToList();
            List<IDispatchable> shortRunningDispatchees = dispatchables.Where(dispatchee => !dispatchee.LongRunning).ToList();

            //Default to 2 threads per group load balancing a small portion.
            int longRunningDispatcherThreads = Math.Max(longRunningDispatchees.Count / 3, 2);
            // Integer division: 7 long-running items give max(2, 2) = 2 threads and 9 give 3. An
            // empty group still gets 2 threads, whose tasks end at once because GetFreeDispatchees
            // yields nothing for an empty list.
            int shortRunningDispatcherThreads = Math.Max(shortRunningDispatchees.Count / 3, 2);

            cancellation = new CancellationTokenSource();

            // One scheduler is sized to the total of both groups, so every dispatcher task can
            // hold a thread at the same moment, since each task loops until cancelled.
            taskScheduler = new StaTaskScheduler(longRunningDispatcherThreads + shortRunningDispatcherThreads);

            dispatcherTasks = new List<Task>();

            dispatcherTasks.AddRange(StartDispatchers(longRunningDispatchees, longRunningDispatcherThreads));
            dispatcherTasks.AddRange(StartDispatchers(shortRunningDispatchees, shortRunningDispatcherThreads));
        }

        private void Stop(TimeSpan timeout)
        {
            // Calling Stop while not running does nothing, so Shutdown after Suspend is harmless.
            if (dispatcherTasks != null)
            {
                cancellation.Cancel();

                // Waits at most the timeout and then goes on even if some tasks are still running.
                Task.WaitAll(dispatcherTasks.ToArray(), timeout);

                // Only finished tasks can be disposed; disposing one still running throws.
                new BatchDisposer(dispatcherTasks.Where(task => task.IsCompleted).ToList()).Dispose();

                taskScheduler.Dispose();

                dispatcherTasks = null;
                taskScheduler = null;
                cancellation = null;
            }
        }

        /// <summary>
        /// Pairs an item with an IsBusy flag that every task of one group shares, so an item runs
        /// on at most one thread at a time.
        /// </summary>
        private class DispatchableAdapter
        {
            public DispatchableAdapter(IDispatchable dispatchable)
            {
                Dispatchable = dispatchable;
            }

            public IDispatchable Dispatchable { get; private set; }

            public bool IsBusy { get; set; }
        }

        /// <summary>
        /// Lazily yields the items this task has claimed. Each pass walks the list, waiting up to
        /// 100 ms on the cancellation handle before each item, so idle passes are throttled and a
        /// cancel ends the pass within about 100 ms.
        /// </summary>
        private IEnumerable<DispatchableAdapter> GetFreeDispatchees(List<DispatchableAdapter> dispatchees)
        {
            if (dispatchees.Count() == 0)
            {
                yield break;
            }

            // Passes repeat until cancellation. An item that another task holds is skipped for
            // this pass and tried again on the next one.
            while (!cancellation.Token.IsCancellationRequested)
            {
                IEnumerable<DispatchableAdapter> freeDispatchees =
                    dispatchees.TakeWhile(dispatchee => !cancellation.Token.WaitHandle.WaitOne(100));

                foreach (DispatchableAdapter dispatchee in freeDispatchees)
                {
                    // The check and the set happen under a lock on the shared list, so two tasks
                    // can't claim the same item.
                    lock (dispatchees)
                    {
                        if (dispatchee.IsBusy) continue;

                        dispatchee.IsBusy = true;
                    }
                    yield return dispatchee;
                    // Runs only when the caller asks for the next item, after Execute has returned
                    // in Dispatch, so the item stays claimed for the whole call.
                    dispatchee.IsBusy = false;
                }
            }
        }

        /// <summary>
        /// This is the body of each dispatcher task. Exceptions from Execute are logged and
        /// swallowed, so the loop goes on and the item's busy flag is still cleared.
        /// </summary>
        private void Dispatch(List<DispatchableAdapter> dispatchees)
        {
            foreach (DispatchableAdapter dispatchee in GetFreeDispatchees(dispatchees))
            {
                try
                {
                    dispatchee.Dispatchable.Execute(cancellation.Token);
                }
                catch (Exception ex)
                {
                    log.Error(LogLevel.Critical, new LocalizedString(GetType(), "UnhandledDispatcheeError",
                        "A dispatchee error was unhandled: {0}"), ex);
                }
            }
        }

        /// <summary>
        /// Builds one adapter list per group and shares it with all of that group's tasks, which is
        /// what makes IsBusy work across threads. It needs taskScheduler to be set first, and the
        /// tasks start before it returns.
        /// </summary>
        private IEnumerable<Task> StartDispatchers(IEnumerable<IDispatchable> dispatchees, int dispatchThreads)
        {
            List<DispatchableAdapter> adapters = dispatchees.Select(dispatchee => new DispatchableAdapter(dispatchee)).ToList();

            List<Task> tasks = new List<Task>();

            TaskFactory factory = new TaskFactory(taskScheduler);

            for (int i = 0; i < dispatchThreads; i++)
            {
                Task task = factory.StartNew(() => Dispatch(adapters), TaskCreationOptions.LongRunning);

                tasks.Add(task);
            }

            return tasks;
        }

        public void RegisterDispatchee(IDispatchable dispatchable)
        {
            dispatchables.Add(dispatchable);
        }

        public void ClearDispatchees()
        {
            dispatchables.Clear();
        }
    }
}
