using Fax.WorkerContract.Feeds;

namespace Fax.WorkerContract.Services
{
    /// <summary>
    /// Represents a worker service factory.
    /// It creates a workers based on a defined input.
    /// </summary>
    public interface IWorkServiceFactory
    {
        /// <summary>
        /// Name of the service.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Description of the service.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// If true, the service should be ignored by dispatcher threads, it should run in its own thread.
        /// </summary>
        bool LongRunning { get; }

        /// <summary>
        /// Creates a single worker service.
        /// </summary>
        IWorkService CreateService();

        /// <summary>
        /// Creates a feed used to feed work a single worker service.
        /// </summary>
        IFeed CreateFeed(IWorkService service);

        /// <summary>
        /// Purges a feed.
        /// </summary>
        void Purge();
    }
}
