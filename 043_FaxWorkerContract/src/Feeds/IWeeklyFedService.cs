/*
 * Contract for work that a weekly feed runs at set times of the week.
 */
using System.Threading;

namespace Fax.WorkerContract.Feeds
{
    public interface IWeeklyFedService
    {
        void Execute(CancellationToken cancellation);
    }
}
