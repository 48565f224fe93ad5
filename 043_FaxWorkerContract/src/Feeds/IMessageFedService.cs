using System;
using System.Threading;

namespace Fax.WorkerContract.Feeds
{
    /// <summary>
    /// A service that handles one message at a time.
    /// </summary>
    public interface IMessageFedService<in TMessage>
    {
        /// <summary>
        /// How long the message is held after it is dequeued. RequestAdditionalTime extends the
        /// hold.
        /// </summary>
        TimeSpan InitialTimeEstimate { get; }

        /// <summary>
        /// Process a message from a message queue and return a value indicating whether the
        /// message was successfully processed.
        /// </summary>
        /// <returns>
        /// True if message processing is complete and the message should be deleted from the
        /// queue, false otherwise.
        /// </returns>
        bool ProcessMessage(IMessenger feed, CancellationToken cancellationToken, TMessage message);
    }
}
