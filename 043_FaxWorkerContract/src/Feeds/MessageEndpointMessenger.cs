/*
 * Settles one or more dequeued messages against their endpoint. It can extend their hold time,
 * delete them as done, or requeue them, and after a delete or requeue it refuses any further
 * action. Each bulk action tries every message and rethrows only the last failure, so one bad
 * message does not stop the rest. Disposing an unsettled messenger requeues its messages, which is
 * how the feeds return work when a service throws.
 */
using System;
using System.Collections.Generic;
using Fax.Localization;
using Fax.Messaging;

namespace Fax.WorkerContract.Feeds
{
    public class MessageEndpointMessenger<TMessage> : IExtendedMessenger, IDisposable where TMessage : class, IServerMessage
    {
        private readonly IMessageEndpoint<TMessage> messageEndpoint;

        /// <summary>
        /// The list passed to the constructor is kept as is, so the caller and this messenger share
        /// the same list.
        /// </summary>
        private readonly List<TMessage> messages;
        private bool finished;

        private readonly LocalizedString noFurtherChangesMessage = new LocalizedString(
            typeof(MessageEndpointMessenger<TMessage>),
            "NoChangesAllowed",
            "The message has been processed; no futher actions are allowed.");
        
        public MessageEndpointMessenger(IMessageEndpoint<TMessage> messageEndpoint, TMessage message)
        {
            this.messageEndpoint = messageEndpoint;
            messages = new List<TMessage>{message};
        }

        public MessageEndpointMessenger(IMessageEndpoint<TMessage> messageEndpoint, List<TMessage> messages)
        {
            this.messageEndpoint = messageEndpoint;
            this.messages = messages;
        }

        public void RequestAdditionalTime(TimeSpan time)
        {
            if (finished)
                throw new InvalidOperationException(noFurtherChangesMessage);

            Exception exception = null;
            foreach (var message in messages)
            {
                try
                {
                    messageEndpoint.UpdateAutoReleaseTime(message, time);
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }
            if (exception != null)
                throw exception;
        }

        public void Complete()
        {
            if (finished)
                throw new InvalidOperationException(noFurtherChangesMessage);

            // Marked finished before any delete, so a partial failure still blocks a later
            // requeue, including the one Dispose would make.
            finished = true;
            Exception exception = null;
            foreach (var message in messages)
            {
                try
                {
                    // GoodDelete throws when the endpoint refuses the delete, for example after
                    // the hold time has run out; that failure is collected like any other.
                    messageEndpoint.GoodDelete(message);
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }
            if (exception != null)
                throw exception;
        }

        /// <summary>
        /// Returns true if any of the messages was successfully requeued.
        /// </summary>
        public bool Incomplete()
        {
            if (finished)
                throw new InvalidOperationException(noFurtherChangesMessage);

            finished = true;

            Exception exception = null;
            var successfulRequeue = false;
            foreach (var message in messages)
            {
                try
                {
                    // A requeue rejected with InvalidOperationException counts as false rather
                    // than as an error. For example, with three messages where only the second
                    // requeues, the result is true.
                    successfulRequeue |= messageEndpoint.GoodRequeue(message);
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }
            if (exception != null)
                throw exception;

            return successfulRequeue;
        }

        public bool IsFinished
        {
            get { return finished; }
        }

        void IDisposable.Dispose()
        {
            if (!finished)
                Incomplete();
        }
    }
}
