/*
 * Takes one message per call and gives it to a service whose boolean result decides the message's
 * fate: true deletes it as done, and false puts it back on the queue. If the service throws,
 * disposing the messenger requeues the message.
 */
using System;
using System.Threading;
using Fax.Messaging;

namespace Fax.WorkerContract.Feeds
{
    public class QueueMessageFeed<TMessage> : IFeed where TMessage : class, IServerMessage
    {
        private readonly IMessageFedService<TMessage> service;
        private readonly IMessageEndpoint<TMessage> messageEndpoint;
        private readonly string description;

        public QueueMessageFeed(
            IMessageFedService<TMessage> service,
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
            // Zero wait, so an empty queue makes the call return at once without work.
            var message = messageEndpoint.Dequeue(
                service.InitialTimeEstimate,
                TimeSpan.Zero,
                10,
                true);
            if (message == null)
                return;

            using (var m = new MessageEndpointMessenger<TMessage>(messageEndpoint, message))
            {
                var complete = service.ProcessMessage(m, cancellationToken, message);

                if (complete)
                    m.Complete();
                else
                    m.Incomplete();
            }
        }
    }
}
