/*
 * Builds a queue that takes and holds messages out of plain MSMQ private queues. A take receives
 * from the main queue and sends the message, stamped with owner and release time, to the owned
 * queue, where release, delete and hold updates find it by owner and MessageId. Delayed messages
 * wait in the shared deferred queue, labelled with this queue's name. Nothing moves back on its
 * own: each take and count first runs ReleaseDue.
 */
using System;
using System.Linq;

namespace Fax.Messaging.Queueing
{
    /// <summary>
    /// A message queue over MSMQ private queues on one host: "&lt;name&gt;" holds the messages to take,
    /// "&lt;name&gt;Owned" the ones taken and held, and the shared "deferred" queue the delayed ones, labelled with
    /// the name.
    /// </summary>
    public class MsmqMessageQueue : MessageQueue
    {
        private readonly string queueHost;
        /// <summary>
        /// Also the label of this queue's messages in the shared deferred queue.
        /// </summary>
        private readonly string name;
        private readonly MsmqAccessor queue;
        private readonly MsmqAccessor owned;

        public MsmqMessageQueue(string queueHost, string name, bool createIfNotExists)
            : base(GetPath(queueHost, name))
        {
            this.queueHost = queueHost;
            this.name = name;
            queue = new MsmqAccessor(GetPath(queueHost, name), createIfNotExists);
            owned = new MsmqAccessor(GetPath(queueHost, name + "Owned"), createIfNotExists);
        }

        private static string GetPath(string queueHost, string name)
        {
            // Example: a null or empty host with name Job gives .\private$\Job, and that queue's
            // held messages go to .\private$\JobOwned.
            return string.Format(@"{0}\private$\{1}", string.IsNullOrEmpty(queueHost) ? "." : queueHost, name);
        }

        public MsmqAccessor GetQueue()
        {
            return queue;
        }

        public MsmqAccessor GetDeferredQueue<T>()
        {
            // The label is the type's short name, the same name MsmqMessageQueueFactory gives the
            // queue it opens for that type.
            return GetDeferredQueue(typeof(T).Name);
        }

        private MsmqAccessor GetDeferredQueue(string label)
        {
            return new MsmqAccessor(GetPath(queueHost, "deferred"), true, label);
        }

        public override MessageQueue GetResponseQueue(Message message)
        {
            // The response queue lives on the same host and is created if missing.
            return new MsmqMessageQueue(queueHost, message.ResponseQueueId, true);
        }

        protected override string OnEnqueue(Message message)
        {
            return queue.Send(new SerializableMessage(message), message.MessageId);
        }

        protected override string OnDeferredEnqueue(Message message, TimeSpan delay)
        {
            return GetDeferredQueue(name).Send(new SerializableMessage(message) { DueTime = DateTime.UtcNow + delay }, name);
        }

        /// <summary>
        /// Moves due delayed messages and run-out holds back to the queue first.
        /// </summary>
        private void ReleaseDue()
        {
            var now = DateTime.UtcNow;
            var deferred = GetDeferredQueue(name);
            // ToList collects the due messages first; each is then received out by its id.
            foreach (var info in deferred.Iterator<SerializableMessage>().Where(i => i.Message.DueTime <= now).ToList())
                MoveBack(deferred, info.Id);
            foreach (var info in owned.Iterator<SerializableMessage>().Where(i => i.Message.ReleaseTime <= now).ToList())
                MoveBack(owned, info.Id);
        }

        private void MoveBack(MsmqAccessor from, string id)
        {
            var message = from.Dequeue<SerializableMessage>(id, TimeSpan.Zero);
            // Null when another reader received the message first; it is then skipped.
            if (message == null)
                return;
            message.Owner = null;
            // Sent to the end of the main queue with its owner cleared; the send gives it a new
            // MSMQ id.
            queue.Send(message, message.MessageId);
        }

        protected override Message OnTakeOwnership(Guid owner, TimeSpan autoReleaseTimeout)
        {
            ReleaseDue();
            // A zero timeout makes the take return null at once on an empty queue; waiting is left
            // to OnWaitForNewMessage.
            var message = queue.Receive<SerializableMessage>(TimeSpan.Zero);
            if (message == null)
                return null;
            var result = message.ToMessage();
            // The stored copy counts this take; the base class counts it on the copy handed out.
            message.OwnedCount++;
            message.Owner = owner;
            message.ReleaseTime = DateTime.UtcNow + autoReleaseTimeout;
            owned.Send(message, message.MessageId);
            return result;
        }

        protected override bool OnWaitForNewMessage(TimeSpan timeout)
        {
            // Polls at least once a second so delayed messages and run-out holds are seen.
            queue.WaitForMessage(timeout < TimeSpan.FromSeconds(1) ? timeout : TimeSpan.FromSeconds(1));
            // Returns true whether or not a message arrived.
            return true;
        }

        private SerializableMessage TakeOwned(Guid owner, Message message)
        {
            var info = owned.Iterator<SerializableMessage>().FirstOrDefault(i => i.Message.Owner == owner && i.Message.MessageId == message.MessageId);
            // Null when no owned message matches, or when another reader received it between the
            // scan and the receive.
            return info == null ? null : owned.Dequeue<SerializableMessage>(info.Id, TimeSpan.Zero);
        }

        protected override bool OnRelease(Guid owner, Message message)
        {
            var held = TakeOwned(owner, message);
            if (held == null)
                return false;
            held.Owner = null;
            queue.Send(held, held.MessageId);
            return true;
        }

        protected override bool OnDelete(Guid owner, Message message)
        {
            // Receiving the message out of the owned queue is the deletion.
            return TakeOwned(owner, message) != null;
        }

        protected override int GetCount()
        {
            ReleaseDue();
            // Counts only the main queue after due messages are moved back; held and not-yet-due
            // delayed messages are not counted.
            return queue.Iterator<SerializableMessage>().Count();
        }

        protected override void OnUpdateAutoReleaseTime(Message message, Guid owner, TimeSpan autoReleaseTimeout)
        {
            var held = TakeOwned(owner, message);
            if (held == null)
                throw new InvalidOperationException(string.Format("Message {0} is not owned by {1}.", message.MessageId, owner));
            // The held message is received out and sent back with the new release time, counted
            // from now.
            held.ReleaseTime = DateTime.UtcNow + autoReleaseTimeout;
            owned.Send(held, held.MessageId);
        }

        protected override bool OnEliminate(string externalId)
        {
            // Looks in the main queue, then the deferred queue, stopping at the first hit; a
            // message held in the owned queue is not found.
            return queue.Dequeue<SerializableMessage>(externalId, TimeSpan.Zero) != null
                || GetDeferredQueue(name).Dequeue<SerializableMessage>(externalId, TimeSpan.Zero) != null;
        }

        protected override void OnPurge()
        {
            // The shared deferred queue is not purged.
            queue.Purge();
            owned.Purge();
        }

        protected override void OnUninstall()
        {
            queue.Delete();
            owned.Delete();
        }
    }

    public class MsmqMessageQueueFactory : IMessageQueueFactory
    {
        public string QueueHost { get; set; }

        public MessageQueue Open(Type messageType, bool createIfNotExists)
        {
            return new MsmqMessageQueue(QueueHost, messageType.Name, createIfNotExists);
        }
    }
}
