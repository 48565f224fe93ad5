namespace Fax.Threading
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>Performs an action on a set interval.</summary>
    public class PeriodicAction : IDisposable
    {
        /// <summary>Action to perform on interval.</summary>
        private readonly Action<CancellationToken> action;

        /// <summary>Disposable cancellation token source owned by this instance.</summary>
        private CancellationTokenSource ownCancellationSource;

        /// <summary>Disposable cancellation token source provided by the user.</summary>
        private CancellationTokenSource cancellationSource;

        /// <summary>The task executing the action or null when not not executing.</summary>
        private Task task;

        /// <summary>The interval setting.</summary>
        private TimeSpan interval;

        /// <summary>Event to signale that the interval has been changed.</summary>
        private readonly AutoResetEvent intervalChanged = new AutoResetEvent(false);

        /// <summary>Event to signale that the action should be performed now instead of waiting for the interval to expire.</summary>
        private readonly AutoResetEvent updateAsap = new AutoResetEvent(false);

        /// <summary>Initializes a new instance of the <see cref="PeriodicAction" /> class.</summary>
        /// <param name="action">Action to perform on interval.</param>
        /// <param name="cancellationTokenSource">Cancellation token source that will interrupt the periodic action.</param>
        public PeriodicAction(Action<CancellationToken> action, CancellationTokenSource cancellationTokenSource = null)
        {
            this.action = action;

            this.ownCancellationSource = new CancellationTokenSource();
            this.cancellationSource = cancellationTokenSource;

            // The interval is assigned before Run starts, so the first wait reads it.
            this.interval = TimeSpan.FromMinutes(1);

            this.task = Task.Factory.StartNew(this.Run, this.ownCancellationSource.Token);
        }

        /// <summary>Gets or sets the interval to perform the action on.</summary>
        /// <value>Interval to perform the action.</value>
        public TimeSpan Interval
        {
            get
            {
                return this.interval;
            }

            set
            {
                // Only a real change signals the loop, which then restarts its wait with the new
                // interval without running the action.
                if (this.interval != value)
                {
                    this.interval = value;
                    this.intervalChanged.Set();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the periodic action is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the periodic action is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled { get; set; }

        /// <summary>Requests that the action be executed as soon as possible.</summary>
        public void PerformAsap()
        {
            this.updateAsap.Set();
        }

        /// <summary>Disposes of this instance and frees all related resources.</summary>
        public void Dispose()
        {
            // A null task marks an already disposed instance, so repeated Dispose calls return at
            // once.
            if (this.task == null)
            {
                return;
            }

            if (this.ownCancellationSource != null)
            {
                this.ownCancellationSource.Cancel();
            }

            try
            {
                this.task.Wait();
            }
            catch (AggregateException ex)
            {
                // Cancellation is the expected outcome of stopping; any other fault is rethrown.
                if (ex.InnerExceptions.Count > 1 || !(ex.InnerException is TaskCanceledException))
                {
                    throw;
                }
            }
            finally
            {
                this.task = null;

                if (this.ownCancellationSource != null)
                {
                    this.ownCancellationSource.Dispose();
                    this.ownCancellationSource = null;
                }

                // The user-supplied source is only forgotten, never cancelled or disposed, because
                // the caller owns it.
                this.cancellationSource = null;
            }
        }

        /// <summary>Method executed as the task body.</summary>
        private void Run()
        {
            try
            {
                // Index 0 must stay the own cancellation handle, because WaitAny returning 0 ends
                // the loop.
                WaitHandle[] waitHandles = new[]
                { 
                    this.ownCancellationSource.Token.WaitHandle, 
                    this.intervalChanged, 
                    this.updateAsap,
                };

                if (this.cancellationSource != null)
                {
                    waitHandles = waitHandles.Concat(new[] { this.cancellationSource.Token.WaitHandle }).ToArray();
                }

                int i;
                while ((i = WaitHandle.WaitAny(waitHandles, this.Interval)) != 0 && i != 3)
                {
                    // A timeout or a PerformAsap signal runs the action; cancellation of the user
                    // token (index 3) ends the loop, and an interval change only restarts the wait.
                    if (i == WaitHandle.WaitTimeout || waitHandles[i] != this.intervalChanged)
                    {
                        // While disabled the loop keeps waking but skips the action.
                        if (this.IsEnabled)
                        {
                            // A failing action is reported and the loop goes on.
                            try
                            {
                                this.action((this.cancellationSource ?? this.ownCancellationSource).Token);
                            }
                            catch (Exception exception)
                            {
                                System.Diagnostics.Trace.TraceError(exception.ToString());
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
