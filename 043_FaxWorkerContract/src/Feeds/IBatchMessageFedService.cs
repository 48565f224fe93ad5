using System;
using System.Threading;

namespace Fax.WorkerContract.Feeds
{
    /// <summary>
    /// A service that handles batches of messages.
    /// </summary>
    public interface IBatchMessageFedService<in TMessage>
    {
        TimeSpan InitialTimeEstimate { get; }
        /// <summary>
        /// Upper limit on how many messages are dequeued for one batch. At least one is always
        /// taken.
        /// </summary>
        int MaxMessages { get; }

        /// <summary>
        /// Process one or more messages from a message queue and return a value indicating whether all of the
        /// messages were successfully processed.
        /// </summary>
        bool ProcessMessage(IMessenger feed, CancellationToken cancellationToken, params TMessage[] messages);
    }
}
