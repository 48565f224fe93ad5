/*
 * Turns the endpoint's delete and requeue outcomes into the forms the messenger needs. A refused
 * delete becomes an exception, and a requeue that throws InvalidOperationException becomes a false
 * result.
 */
using System;
using Fax.Localization;
using Fax.Messaging;

namespace Fax.WorkerContract.Feeds
{
    public static class MessageEndpointShim
    {
        public static void GoodDelete<TMessage>(this IMessageEndpoint<TMessage> endpoint, TMessage message) where TMessage : class, IServerMessage
        {
            if (!endpoint.Delete(message))
                throw new InvalidOperationException(
                    new LocalizedString(typeof(MessageEndpointShim),
                                        "MessageDeleteFailed",
                                        "Unable to complete message processing because the initial or requested time has been exceeded."));
        }

        public static bool GoodRequeue<TMessage>(this IMessageEndpoint<TMessage> endpoint, TMessage message) where TMessage : class, IServerMessage
        {
            try
            {
                endpoint.Requeue(message);
                return true;
            }
            catch (InvalidOperationException)
            {
                // Other exception types still propagate to the caller, which collects them as
                // failures.
                return false;
            }
        }
    }
}
