/*
 * Base for factories whose services are fed from a message queue. It creates the service with its
 * parameterless constructor, resolves the endpoint for the message type from application services,
 * and leaves the choice of feed to subclasses. Purging runs the subclass hook first and then
 * empties the endpoint.
 */
using Fax.Applications;
using Fax.Localization;
using Fax.Messaging;
using Fax.WorkerContract.Feeds;
using Fax.WorkerContract.Services;

namespace Fax.WorkerContract
{
    public abstract class MessageBasedServiceFactory<TMessage, TService> : IWorkServiceFactory
        where TService : IWorkService, new()
        where TMessage : class, IServerMessage
    {
        public abstract IFeed CreateFeed(IWorkService service);

        protected MessageBasedServiceFactory(string name, string description, bool longRunning)
        {
            Name = name;
            // The description text is localized under the service type, so each service type has
            // its own lookup.
            Description = new LocalizedString(typeof(TService), "Description", description);
            LongRunning = longRunning;
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
        public bool LongRunning { get; private set; }

        public virtual IWorkService CreateService()
        {
            return new TService();
        }

        public void Purge()
        {
            OnPurge();
            GetMessageEndpoint().Purge();
        }

        protected virtual void OnPurge()
        {
        }

        protected static IMessageEndpoint<TMessage> GetMessageEndpoint()
        {
            return ApplicationServices.Get<IMessageEndpoint<TMessage>>();
        }
    }
}
