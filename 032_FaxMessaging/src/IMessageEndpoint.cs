using System;
using Fax.Messaging.Queueing;

namespace Fax.Messaging
{
    /// <summary>
    /// Takes message bodies of one type from their queue and settles them by the body alone.
    /// </summary>
    public interface IMessageEndpoint<TMessage> where TMessage : class, IServerMessage
    {
        /// <summary>
        /// Takes the next message and holds it for autoReleaseTimeout until Delete or Requeue. A message already
        /// taken more than maxOwnedCount times is deleted instead when discardExhausted is set. Null when none came
        /// within waitTimeout.
        /// </summary>
        TMessage Dequeue(TimeSpan autoReleaseTimeout, TimeSpan waitTimeout, int maxOwnedCount, bool discardExhausted);

        /// <summary>
        /// Takes the next message: Acid holds it until Delete or Requeue, None removes it at once; with peek it stays
        /// in the queue. Null when none came within waitTimeout.
        /// </summary>
        TMessage Dequeue(TimeSpan autoReleaseTimeout, TimeSpan waitTimeout, TransactionMode transactionMode, bool peek);

        /// <summary>
        /// Removes a held message; false when it is not held (any more).
        /// </summary>
        bool Delete(TMessage message);

        /// <summary>
        /// Gives a held message back to the queue; throws InvalidOperationException when it is not held.
        /// </summary>
        void Requeue(TMessage message);

        void UpdateAutoReleaseTime(TMessage message, TimeSpan autoReleaseTimeout);

        void Purge();
    }
}
