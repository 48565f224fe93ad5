/*
 * Holds the message queue that a file feed takes its files from; the queue is set once in the
 * constructor.
 */
using Fax.Messaging.Queueing;

namespace Fax.WorkerContract.Feeds
{
    public class FileFedServiceCriteria : IFileFedServiceCriteria
    {
        public FileFedServiceCriteria(MessageQueue queue)
        {
            Queue = queue;
        }

        public MessageQueue Queue
        {
            get;
            private set;
        }
    }
}
