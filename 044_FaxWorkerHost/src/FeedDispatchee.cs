namespace Fax.WorkerHost
{
    #region Using Directives

    using Fax.Applications;
    using Fax.Diagnostics;
    using Fax.Localization;
    using Fax.Metrics.Performance;
    using Fax.WorkerContract.Feeds;
    using Fax.WorkerContract.Services;
    using System;
    using System.Threading;

    #endregion Using Directives

    internal class FeedDispatchee : IDispatchable
    {
        /// <summary>
        /// Adapts an IFeed to the dispatcher. Each Execute runs one Feed call under a profiler
        /// recording named after the feed's type. It warns when a feed that isn't marked
        /// long-running takes more than 10 seconds. The same flag decides which dispatcher thread
        /// group runs the feed.
        /// </summary>
        private static readonly Log log = new Log("Feed Dispatchee", "Adapts dispatchable to feeds.");

        private readonly IFeed feed;
        private readonly bool longRunning;

        public FeedDispatchee(IFeed feed, bool longRunning)
        {
            this.feed = feed;
            this.longRunning = longRunning;
        }

        public void Execute(CancellationToken cancellation)
        {
            IProfiler profiler;
            // The profiler is declared outside the using, so its Duration can be read after the
            // recording scope has closed.
            using (profiler = ApplicationServices.Get<ProfilerProvider>().Record(feed.GetType().Name))
            {
                feed.Feed(cancellation);
            }

            // A 12-second run logs a warning only when longRunning is false. If Feed throws, this
            // check is skipped and the exception reaches Dispatch, which logs it.
            if (!longRunning && profiler.Duration > TimeSpan.FromSeconds(10))
            {
                log.Warning(LogLevel.Normal, new LocalizedString(this.GetType(), "ShortFeedTookLong",
                    "Feed '{0}' was not labeled as long running but took {1:g} seconds to execute."),
                    feed.Description, profiler.Duration);
            }
        }

        public bool LongRunning
        {
            get
            {
                return longRunning;
            }
        }
    }
}
