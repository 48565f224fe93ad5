/*
 * Builds single-message feeds for services that settle each message themselves through an extended
 * messenger, and reuses the base factory's service creation and endpoint lookup.
 */
using Fax.Messaging;
using Fax.WorkerContract.Feeds;

namespace Fax.WorkerContract
{
    public class ExtendedMessageFedServiceFactory<TMessage, TService> : MessageBasedServiceFactory<TMessage, TService>
        where TService : Services.IWorkService, IExtendedMessageFedService<TMessage>, new()
        where TMessage : class, IServerMessage
    {
        public ExtendedMessageFedServiceFactory(string name, string description, bool longRunning = false)
            : base(name, description, longRunning)
        {
        }

        public override IFeed CreateFeed(Services.IWorkService service)
        {
            // TService's constraint guarantees this cast for its instances; the factory name
            // doubles as the feed description.
            return new ExtendedMessageFeed<TMessage>((IExtendedMessageFedService<TMessage>)service,
                                                   GetMessageEndpoint(),
                                                   Name);
        }
    }
}
