/*
 * Keeps one queue per message type, opens it through a factory on first request and reuses it
 * afterwards, with all access locked on the dictionary.
 */
using System;
using System.Collections.Generic;
using Fax.Applications;

namespace Fax.Messaging.Queueing
{
    public class MessageQueueCache : IMessageQueueCache
    {
        private readonly IMessageQueueFactory queueFactory;
        private readonly Dictionary<Type, MessageQueue> queues = new Dictionary<Type, MessageQueue>();

        public MessageQueueCache()
        {
        }

        public MessageQueueCache(IMessageQueueFactory queueFactory)
        {
            this.queueFactory = queueFactory;
        }

        public MessageQueue Get(Type messageType, bool createIfNotExists)
        {
            lock (queues)
            {
                var messageQueue = Find(messageType);
                if (messageQueue != null)
                    return messageQueue;

                messageQueue = Open(messageType, createIfNotExists);
                // A queue found through a base type or interface is returned without being added;
                // a newly opened queue is stored under the exact requested type.
                queues.Add(messageType, messageQueue);
                return messageQueue;
            }
        }

        /// <summary>
        /// Walks from the type up its base-type chain, checking at each level the type itself and
        /// then its interfaces, and returns the first registered queue. For example, a queue added
        /// for an interface serves any class that implements it.
        /// </summary>
        private MessageQueue Find(Type messageType)
        {
            var currentType = messageType;
            do
            {
                MessageQueue ret;
                if (queues.TryGetValue(currentType, out ret))
                    return ret;
                foreach (var type in currentType.GetInterfaces())
                {
                    if (queues.TryGetValue(type, out ret))
                        return ret;
                }
                currentType = currentType.BaseType;
            } while (currentType != null);
            return null;
        }

        private MessageQueue Open(Type messageType, bool createIfNotExists)
        {
            // Uses the injected factory, or the application-wide one when the parameterless
            // constructor was used.
            var queueFactory = this.queueFactory ?? ApplicationServices.Get<IMessageQueueFactory>();
            return queueFactory.Open(messageType, createIfNotExists);
        }

        public void Add(Type messageType, MessageQueue queue)
        {
            lock (queues)
                queues.Add(messageType, queue);
        }
    }
}
