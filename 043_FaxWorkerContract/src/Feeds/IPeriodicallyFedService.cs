/*
 * Contract for work that a periodic feed runs on a fixed interval.
 */
using System.Threading;

namespace Fax.WorkerContract.Feeds
{
    public interface IPeriodicallyFedService
    {
        void Execute(CancellationToken cancellation);
    }
}
