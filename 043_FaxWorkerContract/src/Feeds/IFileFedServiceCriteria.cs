/*
 * Supplies the message queue from which a file feed takes files.
 */
using Fax.Messaging.Queueing;

namespace Fax.WorkerContract.Feeds
{
    public interface IFileFedServiceCriteria
    {
        MessageQueue Queue { get; }
    }
}
