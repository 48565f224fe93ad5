/*
 * Runs a service on a configurable interval. Each call to Feed refetches the interval settings
 * once fifteen seconds have passed, then executes the service only when the interval has elapsed
 * since the last run. A retryable error while fetching settings is logged and the call ends
 * quietly; other errors are wrapped in an exception that names the service.
 */
using System;
using System.Threading;
using Fax.Diagnostics;
using Fax.Localization;

namespace Fax.WorkerContract.Feeds
{
    public class PeriodicFeed : IFeed
    {
        private readonly IPeriodicallyFedService service;
        private readonly IPeriodicallyFedServiceCriteriaFactory criteriaFactory;
        private readonly string description;

        private IPeriodicallyFedServiceCriteria criteria;
        private DateTime lastExecution;
        private DateTime? lastCriteriaUpdate;

        private readonly TimeSpan updateCriteriaInterval = TimeSpan.FromSeconds(15);

        private static readonly Log log = new Log("Periodic feed", "Periodic feed for running standalone workers.");

        public PeriodicFeed(
            IPeriodicallyFedService service,
            IPeriodicallyFedServiceCriteriaFactory criteriaFactory,
            string description)
        {
            this.service = service;
            this.criteriaFactory = criteriaFactory;
            this.description = description;

            // Starting from construction time means the first run waits a full interval instead of
            // happening at once.
            lastExecution = DateTime.Now;
        }

        public string Description
        {
            get { return description; }
        }

        public void Feed(CancellationToken cancellationToken)
        {
            try
            {
                if (!lastCriteriaUpdate.HasValue || DateTime.Now >= lastCriteriaUpdate + updateCriteriaInterval)
                {
                    try
                    {
                        criteria = criteriaFactory.GetCriteria();
                        lastCriteriaUpdate = DateTime.Now;
                    }
                    catch (Exception ex)
                    {
                        if (ex is FlowRetryException)
                        {
                            log.Info(LogLevel.Normal, new LocalizedString(GetType(), "RecoverablePeriodicFeedError", "A recoverable error occurred in service {0} and will be retried: {1}", service.GetType().Name, ex));
                            return;
                        }
                        
                      throw;
                    }
                }
                
                // For example, with a 5-minute interval and a last run at 12:00, every call before
                // 12:05 returns without work.
                if (DateTime.Now < lastExecution + criteria.ExecutionInterval)
                    return;

                // Stamped before Execute, so a run that throws still counts and the next run waits
                // a full interval.
                lastExecution = DateTime.Now;
                service.Execute(cancellationToken);
            }
            catch (Exception e)
            {
                throw new Exception(new LocalizedString(GetType(), "FeedError", "An error occurred in service {0}.", service.GetType().Name), e);
            }
        }
    }
}
