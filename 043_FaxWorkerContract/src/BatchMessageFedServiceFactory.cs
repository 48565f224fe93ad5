/*
 * Builds batch feeds for work services that handle several queued messages per call, and reuses
 * the base factory's service creation and endpoint lookup.
 */
using Fax.Messaging;
using Fax.WorkerContract.Feeds;

namespace Fax.WorkerContract
{
    public class BatchMessageFedServiceFactory<TMessage, TService> : MessageBasedServiceFactory<TMessage, TService>
        where TService : Services.IWorkService, IBatchMessageFedService<TMessage>, new()
        where TMessage : class, IServerMessage
    {
        public BatchMessageFedServiceFactory(string name, string description, bool longRunning = false)
            : base(name, description, longRunning)
        {
        }

        public override IFeed CreateFeed(Services.IWorkService service)
        {
            // The cast holds for any TService instance because its constraint requires the batch
            // contract; the factory name doubles as the feed description.
            return new BatchMessageFeed<TMessage>((IBatchMessageFedService<TMessage>)service,
                                                  GetMessageEndpoint(),
                                                  Name);
        }
    }
}
