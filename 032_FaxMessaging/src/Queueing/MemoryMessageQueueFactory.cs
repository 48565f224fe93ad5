/*
 * Supplies a new in-memory queue on every call; asking only for an existing queue
 * (createIfNotExists false) throws instead.
 */
using System;

namespace Fax.Messaging.Queueing
{
    public class MemoryMessageQueueFactory : IMessageQueueFactory
    {
        public MessageQueue Open(Type messageType, bool createIfNotExists)
        {
            if (!createIfNotExists)
                throw new InvalidOperationException(
                    "MemoryQueue does not support ability to get an existing instance; instead, it always creates a new instance.");

            return new MemoryMessageQueue();
        }
    }
}
