/*
 * Builds queue feeds for services that handle one message per call and report success as a
 * boolean.
 */
using Fax.Messaging;
using Fax.WorkerContract.Feeds;

namespace Fax.WorkerContract
{
    public class MessageFedServiceFactory<TMessage, TService> : MessageBasedServiceFactory<TMessage, TService>
        where TService : Services.IWorkService, IMessageFedService<TMessage>, new()
        where TMessage : class, IServerMessage
    {
        public MessageFedServiceFactory(string name, string description, bool longRunning = false)
            : base(name, description, longRunning)
        {
        }

        public override IFeed CreateFeed(Services.IWorkService service)
        {
            // The cast holds for TService instances by its constraint; the factory name becomes
            // the feed description.
            return new QueueMessageFeed<TMessage>((IMessageFedService<TMessage>)service,
                                                  GetMessageEndpoint(),
                                                  Name);
        }
    }
}
