/*
 * Gives weekly start offsets from Sunday midnight UTC and the lateness window after each one.
 */
using System;
using System.Collections.Generic;

namespace Fax.WorkerContract.Feeds
{
    public interface IWeeklyFedServiceCriteria
    {
        TimeSpan MaximumLateness { get; }

        IEnumerable<TimeSpan> WeeklyTimes { get; }
    }
}
