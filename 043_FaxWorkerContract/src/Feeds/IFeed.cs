using System.Threading;

namespace Fax.WorkerContract.Feeds
{
    /// <summary>
    /// Abstraction of anything that can be feed with future work.
    /// </summary>
    public interface IFeed
    {
        /// <summary>
        /// Name of a feed.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Feeds service with additional flow.
        /// </summary>
        void Feed(CancellationToken cancellationToken);
    }
}
