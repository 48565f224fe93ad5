using System;
using System.Collections.Generic;
using System.Threading;
using Fax.Error;
using Fax.Messaging;

namespace Fax.WorkerContract.Feeds
{
    /// <summary>
    /// Dequeues up to MaxMessages messages and hands them to the service as one batch. The whole
    /// batch is then either deleted or requeued.
    /// </summary>
    public class BatchMessageFeed<TMessage> : IFeed where TMessage : class, IServerMessage
    {
        private readonly IBatchMessageFedService<TMessage> service;
        private readonly IMessageEndpoint<TMessage> messageEndpoint;
        private readonly string description;

        public BatchMessageFeed(
            IBatchMessageFedService<TMessage> service,
            IMessageEndpoint<TMessage> messageEndpoint,
            string description)
        {
            this.service = service;
            this.messageEndpoint = messageEndpoint;
            this.description = description;
        }

        public string Description
        {
            get { return description; }
        }

        public void Feed(CancellationToken cancellationToken)
        {
            // An empty queue leaves this call with nothing to do.
            var messages = TryGetMessages();
            if (messages.Count == 0)
                return;

            // If ProcessMessage throws, disposing the messenger requeues every message in the
            // batch.
            using (var m = new MessageEndpointMessenger<TMessage>(messageEndpoint, messages))
            {
                var complete = service.ProcessMessage(m, cancellationToken, messages.ToArray());
                if (complete)
                    m.Complete();
                else
                    m.Incomplete();
            }
        }

        /// <summary>
        /// Try to dequeue the maximum number of messages and return them.
        /// If any errors occur while trying to process the messages,
        /// attempt to put the messages back in the queue.
        /// </summary>
        private List<TMessage> TryGetMessages()
        {
            var messages = new List<TMessage>();

            try
            {
                // Note: the dequeueTimeout is zero.
                TMessage message;
                do
                {
                    // Each message is held for InitialTimeEstimate. A zero wait means an empty
                    // queue returns null immediately instead of blocking.
                    message = messageEndpoint.Dequeue(
                        service.InitialTimeEstimate,
                        TimeSpan.Zero,
                        10,
                        true);

                    if (message == null)
                        break;

                    messages.Add(message);
                } while (messages.Count < service.MaxMessages);

                return messages;
            }
            catch
            {
                // Return any messages that were successfully dequeued.
                ErrorHelper.Try(() => new MessageEndpointMessenger<TMessage>(messageEndpoint, messages).Incomplete());

                // Re-throw the original exception.
                throw;
            }
        }
    }
}
