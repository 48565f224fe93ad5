/*
 * Hands message bodies out of the queue for TMessage and settles them later by body alone. Each
 * take uses a fresh owner Guid; a message that stays held is kept with its owner in a locked
 * dictionary under the key the subclass derives from the body. Delete, Requeue and
 * UpdateAutoReleaseTime look that pair up before calling the queue.
 */
using System;
using System.Collections.Generic;
using Fax.Applications;
using Fax.Diagnostics;
using Fax.Messaging.Queueing;

namespace Fax.Messaging
{
    /// <summary>
    /// Endpoint over the queue that IMessageQueueCache holds for TMessage. Each taken message is held under its
    /// own owner id, found again by the key of its body, so Delete and Requeue need only a body with that key.
    /// </summary>
    public abstract class MessageEndpoint<TMessage, TKey> : IMessageEndpoint<TMessage> where TMessage : class, IServerMessage
    {
        private static readonly Log log = new Log("Message Endpoint", "Takes and settles queued messages.");

        /// <summary>
        /// Maps the OnGetMessageKey key to the owner id and queue message of a held take; two held
        /// bodies with equal keys share one slot, the later replacing the earlier.
        /// </summary>
        private readonly Dictionary<TKey, KeyValuePair<Guid, Message>> held = new Dictionary<TKey, KeyValuePair<Guid, Message>>();

        protected abstract TKey OnGetMessageKey(TMessage messageBody);

        protected MessageQueue Queue
        {
            get { return ApplicationServices.Get<IMessageQueueCache>().Get(typeof(TMessage), true); }
        }

        public TMessage Dequeue(TimeSpan autoReleaseTimeout, TimeSpan waitTimeout, int maxOwnedCount, bool discardExhausted)
        {
            var queue = Queue;
            while (true)
            {
                var owner = Guid.NewGuid();
                var message = queue.TakeOwnership(owner, autoReleaseTimeout, waitTimeout);
                if (message == null)
                    return null;
                // Example: with maxOwnedCount 3 a message with OwnedCount 3 is held and returned,
                // while one with 4 is deleted and the loop takes the next.
                if (!discardExhausted || message.OwnedCount <= maxOwnedCount)
                    return Hold(owner, message);

                log.Warning(LogLevel.Normal, "Message {0} was taken {1} times without being completed; it is discarded.", message.MessageId, message.OwnedCount);
                queue.Delete(owner, message);
                // Later passes use a zero wait, so only the first take waits the given
                // waitTimeout.
                waitTimeout = TimeSpan.Zero;
            }
        }

        public TMessage Dequeue(TimeSpan autoReleaseTimeout, TimeSpan waitTimeout, TransactionMode transactionMode, bool peek)
        {
            var queue = Queue;
            var owner = Guid.NewGuid();
            var message = queue.TakeOwnership(owner, autoReleaseTimeout, waitTimeout);
            if (message == null)
                return null;
            // A peeked or None-mode message is given back or deleted at once and never entered in
            // held, so Delete and Requeue later find nothing for it.
            if (peek)
                queue.Release(owner, message);
            else if (transactionMode == TransactionMode.None)
                queue.Delete(owner, message);
            else
                return Hold(owner, message);
            return (TMessage)message.Body;
        }

        private TMessage Hold(Guid owner, Message message)
        {
            var body = (TMessage)message.Body;
            lock (held)
                held[OnGetMessageKey(body)] = new KeyValuePair<Guid, Message>(owner, message);
            return body;
        }

        private bool TryRelinquish(TMessage body, out KeyValuePair<Guid, Message> entry)
        {
            var key = OnGetMessageKey(body);
            lock (held)
                return held.TryGetValue(key, out entry) && held.Remove(key);
        }

        public bool Delete(TMessage message)
        {
            KeyValuePair<Guid, Message> entry;
            return TryRelinquish(message, out entry) && Queue.Delete(entry.Key, entry.Value);
        }

        public void Requeue(TMessage message)
        {
            KeyValuePair<Guid, Message> entry;
            // The entry leaves held before Release is tried, so it is gone from held even when the
            // queue reports the message as not owned.
            if (!TryRelinquish(message, out entry) || !Queue.Release(entry.Key, entry.Value))
                throw new InvalidOperationException(string.Format("Message {0} is not held by this endpoint.", OnGetMessageKey(message)));
        }

        public void UpdateAutoReleaseTime(TMessage message, TimeSpan autoReleaseTimeout)
        {
            KeyValuePair<Guid, Message> entry;
            lock (held)
                if (!held.TryGetValue(OnGetMessageKey(message), out entry))
                    throw new InvalidOperationException(string.Format("Message {0} is not held by this endpoint.", OnGetMessageKey(message)));
            Queue.UpdateAutoReleaseTime(entry.Value, entry.Key, autoReleaseTimeout);
        }

        public void Purge()
        {
            Queue.Purge();
            lock (held)
                held.Clear();
        }
    }
}
