/*
 * Runs a service at set points in the week. Feed refetches the schedule once it is more than
 * fifteen seconds old, then executes the service if the current UTC offset in the week falls
 * inside a start window that has not already triggered a run. Retryable errors while fetching the
 * schedule are logged and the call is skipped; other errors are wrapped with the service name.
 */
using System;
using System.Threading;
using Fax.Diagnostics;
using Fax.Localization;

namespace Fax.WorkerContract.Feeds
{
    public class WeeklyFeed : IFeed
    {
        private readonly IWeeklyFedService service;
        private readonly IWeeklyFedServiceCriteriaFactory criteriaFactory;
        private readonly string description;

        private IWeeklyFedServiceCriteria criteria;
        /// <summary>
        /// UTC time of the last triggered run, used to avoid firing twice in one window.
        /// </summary>
        private DateTime? lastActivityTime;
        private DateTime? lastCriteriaUpdate;

        private readonly TimeSpan updateCriteriaInterval = TimeSpan.FromSeconds(15);

        private static readonly Log log = new Log("Weekly feed", "Weekly feed for running standalone workers.");

        public WeeklyFeed(
            IWeeklyFedService service,
            IWeeklyFedServiceCriteriaFactory criteriaFactory,
            string description)
        {
            this.service = service;
            this.criteriaFactory = criteriaFactory;
            this.description = description;
        }

        private bool IsTimeToExecute()
        {
            var now = DateTime.UtcNow;
            foreach (var weeklyTime in criteria.WeeklyTimes)
            {
                if (IsInRange(now, weeklyTime))
                {
                    // Fires once per window. For example, a run last week in the same window is
                    // also in range, but the week-long gap exceeds MaximumLateness, so the service
                    // runs again.
                    if (!lastActivityTime.HasValue || !IsInRange(lastActivityTime.Value, weeklyTime) || now - lastActivityTime.Value > criteria.MaximumLateness)
                    {
                        lastActivityTime = now;
                        return true;
                    }
                }
            }
            
            return false;
        }

        private bool IsInRange(DateTime now, TimeSpan weeklyTime)
        {
            // Offset within the week counted from Sunday midnight; for example, Tuesday 03:30
            // gives 2 days 3.5 hours. The comparison does not wrap past the end of the week.
            var currentWeeklyTime = TimeSpan.FromDays((int)now.DayOfWeek) + now.TimeOfDay;
            return currentWeeklyTime >= weeklyTime && currentWeeklyTime <= weeklyTime + criteria.MaximumLateness;
        }

        public string Description
        {
            get { return description; }
        }

        public void Feed(CancellationToken cancellationToken)
        {
            try
            {
                if (!lastCriteriaUpdate.HasValue || lastCriteriaUpdate + updateCriteriaInterval < DateTime.Now)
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
                            log.Info(LogLevel.Normal, new LocalizedString(GetType(), "RecoverableWeeklyFeedError", "A recoverable error occurred in service {0} and will be retried: {1}", service.GetType().Name, ex));
                            return;
                        }
                        
                      throw;
                    }
                }
                
                if (!IsTimeToExecute())
                    return;

                service.Execute(cancellationToken);
            }
            catch (Exception e)
            {
                throw new Exception(new LocalizedString(GetType(), "FeedError", "An error occurred in service {0}.", service.GetType().Name), e);
            }
        }
    }
}
