using System.Threading;

namespace Fax.WorkerContract.Services
{
    /// <summary>
    /// Abstraction of a dispatchable worker.
    /// </summary>
    public interface IDispatchable
    {
        void Execute(CancellationToken cancellation);

        /// <summary>
        /// When true, the worker runs on its own thread.
        /// </summary>
        bool LongRunning { get; }
    }
}
