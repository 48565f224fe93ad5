/*
 * Keeps messages in a locked in-memory list in arrival order, each with the time it becomes free
 * and its last owner. Enqueuing adds a copy and wakes waiters; taking marks the first free entry
 * as owned until now plus the hold. Release, delete and hold updates find an entry by owner and
 * MessageId. Waiters sleep on the list's monitor until an enqueue, a release or the next free
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Fax.Messaging.Queueing
{
    /// <summary>
    /// A queue held in this process only. Messages are kept in order of arrival; a message whose hold has run out
    /// is free to be taken again.
    /// </summary>
    public class MemoryMessageQueue : MessageQueue
    {
        private class Entry
        {
            public Message Message;
            /// <summary>
            /// Free once this time is reached: enqueue time plus delay, take time plus hold, or
            /// release time.
            /// </summary>
            public DateTime AvailableAt;
            /// <summary>
            /// Left set after a hold runs out; it is overwritten when the entry is taken again.
            /// </summary>
            public Guid? Owner;
        }

        private readonly List<Entry> entries = new List<Entry>();

        public MemoryMessageQueue() : base(Guid.NewGuid().ToString("N"))
        {
        }

        public override MessageQueue GetResponseQueue(Message message)
        {
            throw new NotSupportedException("A memory queue has no response queue.");
        }

        protected override string OnEnqueue(Message message)
        {
            return OnDeferredEnqueue(message, TimeSpan.Zero);
        }

        protected override string OnDeferredEnqueue(Message message, TimeSpan delay)
        {
            var copy = Clone(message);
            copy.ExternalId = Guid.NewGuid().ToString("N");
            lock (entries)
            {
                entries.Add(new Entry { Message = copy, AvailableAt = DateTime.UtcNow + delay });
                Monitor.PulseAll(entries);
            }
            return copy.ExternalId;
        }

        private bool IsFree(Entry entry, DateTime now)
        {
            return entry.AvailableAt <= now;
        }

        protected override Message OnTakeOwnership(Guid owner, TimeSpan autoReleaseTimeout)
        {
            lock (entries)
            {
                var now = DateTime.UtcNow;
                // Takes the first free entry in list order; a delayed entry earlier in the list is
                // passed over until its time comes.
                var entry = entries.FirstOrDefault(e => IsFree(e, now));
                if (entry == null)
                    return null;
                entry.Owner = owner;
                // Example: taken at time t with a 30 s hold, the entry becomes free again at t +
                // 30 s unless released, deleted or extended first.
                entry.AvailableAt = now + autoReleaseTimeout;
                return entry.Message;
            }
        }

        protected override bool OnWaitForNewMessage(TimeSpan timeout)
        {
            lock (entries)
            {
                var now = DateTime.UtcNow;
                if (entries.Any(e => IsFree(e, now)))
                    return true;
                // Wakes on a new or released message, or when the next hold or delay runs out.
                var next = entries.Count == 0 ? timeout : entries.Min(e => e.AvailableAt) - now;
                var wait = next < timeout ? next : timeout;
                // Example: timeout 10 s with the nearest free time 2.5 s away waits 2500 ms; waits
                // under 1 ms become 1 ms and longer ones stop at int.MaxValue ms. True is returned
                // whether or not anything became free.
                Monitor.Wait(entries, (int)Math.Min(Math.Max(wait.TotalMilliseconds, 1), int.MaxValue));
                return true;
            }
        }

        private Entry FindOwned(Guid owner, Message message)
        {
            // Matches the owner of the last take even after that hold has run out, as long as
            // nobody has taken the entry since.
            return entries.FirstOrDefault(e => e.Owner == owner && e.Message.MessageId == message.MessageId);
        }

        protected override bool OnRelease(Guid owner, Message message)
        {
            lock (entries)
            {
                var entry = FindOwned(owner, message);
                if (entry == null)
                    return false;
                entry.Owner = null;
                // The entry is free at once, and PulseAll wakes waiters so they can take it.
                entry.AvailableAt = DateTime.UtcNow;
                Monitor.PulseAll(entries);
                return true;
            }
        }

        protected override bool OnDelete(Guid owner, Message message)
        {
            lock (entries)
                return entries.Remove(FindOwned(owner, message));
        }

        protected override int GetCount()
        {
            lock (entries)
            {
                var now = DateTime.UtcNow;
                return entries.Count(e => IsFree(e, now));
            }
        }

        protected override void OnUpdateAutoReleaseTime(Message message, Guid owner, TimeSpan autoReleaseTimeout)
        {
            lock (entries)
            {
                var entry = FindOwned(owner, message);
                if (entry == null)
                    throw new InvalidOperationException(string.Format("Message {0} is not owned by {1}.", message.MessageId, owner));
                // The new deadline counts from now, not from the old deadline.
                entry.AvailableAt = DateTime.UtcNow + autoReleaseTimeout;
            }
        }

        protected override bool OnEliminate(string externalId)
        {
            lock (entries)
                return entries.RemoveAll(e => e.Message.ExternalId == externalId) > 0;
        }

        protected override void OnPurge()
        {
            lock (entries)
                entries.Clear();
        }
    }
}
