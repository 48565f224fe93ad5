/*
 * Fixed weekly schedule: start offsets within the week and how late after each offset a run may
 * still begin, both set once at construction.
 */
using System;
using System.Collections.Generic;

namespace Fax.WorkerContract.Feeds
{
    public class WeeklyFedServiceCriteria : IWeeklyFedServiceCriteria
    {
        public WeeklyFedServiceCriteria(
            TimeSpan maximumLateness,
            IEnumerable<TimeSpan> weeklyTimes)
        {
            MaximumLateness = maximumLateness;
            WeeklyTimes = weeklyTimes;
        }

        public TimeSpan MaximumLateness
        {
            get;
            private set;
        }

        public IEnumerable<TimeSpan> WeeklyTimes
        {
            get;
            private set;
        }
    }
}
