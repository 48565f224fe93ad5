/*
 * Takes one message per call from the endpoint and hands it to a service that may complete or
 * requeue it itself through the messenger. A message that the service leaves unsettled is
 * completed afterwards.
 */
using System;
using System.Threading;
using Fax.Messaging;

namespace Fax.WorkerContract.Feeds
{
    public class ExtendedMessageFeed<TMessage> : IFeed where TMessage : class, IServerMessage
    {
        private readonly IExtendedMessageFedService<TMessage> service;
        private readonly IMessageEndpoint<TMessage> messageEndpoint;
        private readonly string description;

        public ExtendedMessageFeed(
            IExtendedMessageFedService<TMessage> service,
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
            // A zero wait is passed with the service's time estimate, so an empty queue returns
            // null at once and the call ends without work.
            var message = messageEndpoint.Dequeue(
                service.InitialTimeEstimate,
                TimeSpan.Zero,
                10,
                true);
            if (message == null)
                return;
   
            using (var m = new MessageEndpointMessenger<TMessage>(messageEndpoint, message))
            {
                service.ProcessMessage(m, cancellationToken, message);
                // If the service throws, this line is skipped and disposing the messenger requeues
                // the message instead.
                if (!m.IsFinished)
                    m.Complete();
            }
        }
    }
}
