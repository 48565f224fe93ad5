/*
 * Gives the minimum time a periodic feed waits between executions.
 */
using System;

namespace Fax.WorkerContract.Feeds
{
    public interface IPeriodicallyFedServiceCriteria
    {
        TimeSpan ExecutionInterval { get; }
    }
}
