using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;

namespace Fax.Messaging.Queueing
{
    /// <summary>
    ///     Provides message queueing functionality.
    /// </summary>
    public abstract class MessageQueue : IDisposable
    {
        /// <summary>
        ///     A unique identifier that is assigned to the queue.
        /// </summary>
        private readonly string id;

        /// <summary>
        ///     Denotes if the instance has been disposed or not.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        ///     A locking mechanism that provides thread-safe queue access.
        /// </summary>
        private readonly ReaderWriterLockSlim queueLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        ///     Initializes a new instance with the provided queue id.
        /// </summary>
        /// <param name="id">(Optional) A unique identifier for the queue.</param>
        protected MessageQueue(string id)
        {
            // May be null. The base class only hands it out through Id.
            this.id = id;
        }

        /// <summary>
        ///     Enqueues the provided message.
        /// </summary>
        /// <param name="message">
        ///     The message to enqueue.
        ///     Performs a blocking operation if the maximum queue size has been reached.
        ///     Drops the oldest message if queue size is 0.
        /// </param>
        public string Enqueue(Message message)
        {
            // Enqueue, take attempts, Release, Delete and Count all hold the write lock for their
            // whole call, so their implementations never run at the same time. The lock allows
            // recursion, so an implementation may call back into one of these members on the same
            // thread without deadlocking.
            this.queueLock.EnterWriteLock();
            try
            {
                return this.OnEnqueue(message);
            }
            finally
            {
                this.queueLock.ExitWriteLock();
            }
        }

        /// <summary>
        ///     Returns the a unique identifier that has been assigned to this instance.
        /// </summary>
        public string Id
        {
            get
            {
                return this.id;
            }
        }

        /// <summary>
        ///     Enqueues the provided message as a deferred message.
        ///     Deferred messages are first available for take-over once the delay has passed.
        /// </summary>
        /// <param name="message">The message to enqueue.</param>
        /// <param name="delay">Defines how long the message should remain hidden in the queue.</param>
        public string DeferredEnqueue(Message message, TimeSpan delay)
        {
            // This call, like UpdateAutoReleaseTime, Purge, Eliminate and Uninstall, reaches the
            // implementation without the queue lock held.
            return this.OnDeferredEnqueue(message, delay);
        }

        /// <summary>
        ///     Takes ownership for a message.
        /// </summary>
        /// <remarks>
        ///     Messages are owned for x amount of time before the queue automatically releases ownership.
        ///     See the "autoReleaseTimeout" parameter.  When ownership has been taking, the "Owner" and "Owned" date/time fields
        ///     are filled in.
        ///     During a take-ownership, the OnNewMessageAvailable event is fired.
        ///     A message may only have one owner (logically speaking).
        /// </remarks>
        /// >
        /// <p>
        ///     This is a blocking call.  It will block until:
        ///     1. It is able to take ownership of a new message.
        ///     2. It's been waiting on this method for a total of waitTimeout time.
        ///     Note that during take-over, an event is fired, notifying any subscribers of the fact.
        ///     Subscribers may then release it again.
        /// </p>
        /// <p>
        ///     When ownership is taken, the OnNewMessageAvailable event is fired.
        ///     If, during the event, someone calls release, TakeOwnership will still block until
        ///     another message is available for
        ///     take-over.
        /// </p>
        /// <param name="owner">The owner that should take ownership of the message.</param>
        /// <param name="autoReleaseTimeout">
        ///     The earliest timestamp at which messages maintained by the queue should automatically release ownership.
        ///     This acts as a safety-net in case the owner dies.  Once this timeout expires, the message will be first in line
        ///     to be taken
        ///     ownership, again.
        /// </param>
        /// <param name="waitTimeout">How long to wait until a message becomes available for take-over.</param>
        /// <exception cref="System.ThreadInterruptedException">Thrown when the queue is disposed of.</exception>
        /// <returns>Returns the message. If for some reason a new message could not be taken-over, returns null.</returns>
        public Message TakeOwnership(Guid owner, TimeSpan autoReleaseTimeout, TimeSpan waitTimeout)
        {
            while (true)
            {
                // The write lock is held only for this attempt and is released before any wait
                // starts.
                Message takenOwnershipOf = this.TakeOwnership(owner, autoReleaseTimeout);
                if (takenOwnershipOf != null)
                {
                    // The count is raised on the instance returned by the implementation, before
                    // cloning, so the returned copy carries the new value. The caller gets a deep
                    // copy, and changes to it do not alter the instance that was cloned.
                    takenOwnershipOf.OwnedCount = takenOwnershipOf.OwnedCount + 1;
                    return this.Clone(takenOwnershipOf);
                }

                // A zero or negative timeout means one take attempt and no waiting.
                if (waitTimeout.TotalMilliseconds <= 0)
                {
                    return null;
                }

                TimeSpan remainingTime;
                // The wait runs outside the queue lock, so Enqueue, Release and Delete can proceed
                // while this thread blocks. A true result only means a message may be ready. The
                // next pass can still find nothing, and then the loop waits again with the time
                // left.
                if (!this.WaitForNewMessage(waitTimeout, out remainingTime))
                {
                    return null;
                }

                // Only time spent inside the wait is subtracted, not time spent in take attempts.
                // Example: with a 5 s timeout, if the first wait returns after 1.2 s, the next
                // wait gets 3.8 s.
                waitTimeout = remainingTime;

                // Stops once the budget is used up. The remaining time is negative when the
                // implementation returned later than asked.
                if (remainingTime.TotalMilliseconds <= 0)
                {
                    return null;
                }
            }
        }

        /// <summary>
        ///     Inner method that performs the actual take-over.
        /// </summary>
        /// <param name="owner">The owner that should take ownership of the message.</param>
        /// <param name="autoReleaseTimeout">
        ///     The earliest timestamp at which it should release ownership.
        ///     Messages are owned for x amount of time before the queue automatically releases ownership.
        /// </param>
        /// <returns>Returns the message or null.</returns>
        private Message TakeOwnership(Guid owner, TimeSpan autoReleaseTimeout)
        {
            this.queueLock.EnterWriteLock();
            try
            {
                return this.OnTakeOwnership(owner, autoReleaseTimeout);
            }
            finally
            {
                this.queueLock.ExitWriteLock();
            }
        }

        /// <summary>
        ///     Inner method that performs wait-for-new-message.
        /// </summary>
        /// <param name="waitTimeout">How long to wait until a message becomes available for take-over.</param>
        /// <param name="remainingTime">
        ///     OUT timeout. Returns how long is left until the wait-for-new-message method used
        ///     too long.
        /// </param>
        /// <returns>Returns if there is a new message or not.</returns>
        private bool WaitForNewMessage(TimeSpan waitTimeout, out TimeSpan remainingTime)
        {
            var watch = new Stopwatch();
            watch.Start();

            bool result = this.OnWaitForNewMessage(waitTimeout);

            watch.Stop();
            // Negative when the wait ran longer than requested. The caller treats zero or less as
            // expired.
            remainingTime = waitTimeout - watch.Elapsed;
            return result;
        }

        /// <summary>
        ///     Releases the taken ownership of the provided message.
        /// </summary>
        /// <remarks>
        ///     Returns "true" if release was successful.
        /// </remarks>
        /// <param name="message">The message to release ownership of.</param>
        /// <param name="owner">
        ///     The owner that should release ownership of the message.  If this does not reflect the owner of the message,
        ///     rerturns "false".
        /// </param>
        /// <returns>True if successful, false otherwise.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if the message is null.</exception>
        public bool Release(Guid owner, Message message)
        {
            this.queueLock.EnterWriteLock();
            try
            {
                return this.OnRelease(owner, message);
            }
            finally
            {
                this.queueLock.ExitWriteLock();
            }
        }

        /// <summary>
        ///     Deletes the taken ownership of the provided message.
        /// </summary>
        /// <remarks>
        ///     Effectively deletes ownership and the message itself.
        /// </remarks>
        /// <param name="message">The message to delete ownership of.</param>
        /// <param name="owner">
        ///     The owner that should delete ownership of the message.  If this does not match the ownership of the
        ///     message, returns "false".
        /// </param>
        /// <returns>True if successful, false otherwise.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if the message is null.</exception>
        public bool Delete(Guid owner, Message message)
        {
            this.queueLock.EnterWriteLock();
            try
            {
                return this.OnDelete(owner, message);
            }
            finally
            {
                this.queueLock.ExitWriteLock();
            }
        }

        /// <summary>
        ///     Returns the number of messages that are available to take ownership of in the queue.
        /// </summary>
        public int Count
        {
            get
            {
                // The count is taken under the exclusive lock, so it never overlaps another locked
                // operation.
                this.queueLock.EnterWriteLock();
                try
                {
                    return this.GetCount();
                }
                finally
                {
                    this.queueLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        ///     Updates the transaction-time of the specified message.
        /// </summary>
        /// <param name="message">The message to update.</param>
        /// <param name="owner">The owner of the message.</param>
        /// <param name="autoReleaseTimeout">The updated auto-release timeout.</param>
        public void UpdateAutoReleaseTime(Message message, Guid owner, TimeSpan autoReleaseTimeout)
        {
            if (message == null)
            {
                // Only the message is checked. Owner and timeout go to the implementation
                // unchecked.
                throw new ArgumentNullException("message");
            }

            this.OnUpdateAutoReleaseTime(message, owner, autoReleaseTimeout);
        }

        /// <summary>
        ///     Represents the uninstallation procedure for the queue.
        /// </summary>
        /// <remarks>This includes, eg, generation of Msmq queues.</remarks>
        public void Uninstall()
        {
            this.OnUninstall();
        }

        /// <summary>
        ///     Overridden uninstall method.
        /// </summary>
        protected virtual void OnUninstall()
        {
        }

        /// <summary>
        ///     Represents the purging procedure for the queue.
        /// </summary>
        public void Purge()
        {
            this.OnPurge();
        }

        /// <summary>
        ///     Overridden purge method.
        /// </summary>
        protected virtual void OnPurge()
        {
        }

        /// <summary>
        ///     Eliminates a message in the queue by the external id.
        /// </summary>
        /// <remarks>Returns whether or not the message has been eliminated.</remarks>
        /// <param name="externalId">The external id of the message to eliminate.</param>
        public bool Eliminate(string externalId)
        {
            return this.OnEliminate(externalId);
        }

        /// <summary>
        ///     A property used for debugging purposes.
        /// </summary>
        public string DebugName { get; set; }

        /// <summary>
        ///     Does a deep clone of the Message instance returned.
        /// </summary>
        /// <remarks>
        ///     Currently uses DataContractSerialization in memory for serializing-deserializing the message.
        /// </remarks>
        /// <param name="original">The message to clone.</param>
        /// <returns>Returns a deep-cloned instance of "original".</returns>
        public virtual Message Clone(Message original)
        {
            Type origType = original.GetType();
            // The body's runtime type is given as a known type, so a body held through a more
            // general declared type still round-trips. Neither original nor its Body may be null,
            // or this line throws.
            var serializer = new DataContractSerializer(origType, new[]
                {
                    original.Body.GetType()
                });

            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, original);
                // Writing leaves the stream positioned at the end, so reading must start again
                // from the beginning.
                stream.Seek(0, SeekOrigin.Begin);
                return (Message)serializer.ReadObject(stream);
            }
        }

        /// <summary>
        ///     Does a deep clone of the specified provided.
        /// </summary>
        /// <typeparam name="T">The type to clone.</typeparam>
        /// <remarks>
        ///     Currently uses DataContractSerialization in memory for serializing-deserializing the message.
        /// </remarks>
        /// <param name="original">The original to clone.</param>
        /// <returns>Returns a deep-cloned instance of "original".</returns>
        public virtual T CloneBody<T>(T original)
        {
            // The runtime type is used, so T may be a base or interface type. A null original
            // throws here. No extra known types are registered, only this one type.
            Type origType = original.GetType();
            var serializer = new DataContractSerializer(origType);

            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, original);
                stream.Seek(0, SeekOrigin.Begin);
                return (T)serializer.ReadObject(stream);
            }
        }

        /// <summary>
        ///     Returns the queue that responses to the specified message should be sent to.
        /// </summary>
        /// <param name="message">The message to get the response queue for.</param>
        /// <returns>Returns the response queue.</returns>
        public abstract MessageQueue GetResponseQueue(Message message);

        /// <summary>
        ///     Enqueues the provided message.
        ///     Performs a blocking operation if the maximum queue size has been reached.
        ///     Drops the oldest message if queue size is 0.
        /// </summary>
        /// <param name="message">The message to enqueue.</param>
        /// <returns>
        ///     Returns a string representing a unique identifier for the message. This identifier may be used for
        ///     querying the queue.
        /// </returns>
        protected abstract string OnEnqueue(Message message);

        /// <summary>
        ///     Enqueues the provided message as a deferred message.
        ///     Deferred messages are first available for take-over once the delay has passed.
        /// </summary>
        /// <param name="message">The message to enqueue.</param>
        /// <param name="delay">Defines how long the message should remain hidden in the queue.</param>
        /// <returns>
        ///     Returns a string representing a unique identifier for the message. This identifier may be used for
        ///     querying the queue.
        /// </returns>
        protected abstract string OnDeferredEnqueue(Message message, TimeSpan delay);

        /// <summary>
        ///     Inner method that performs the actual take-over.
        /// </summary>
        /// <param name="owner">The owner that should take ownership of the message.</param>
        /// <param name="autoReleaseTimeout">
        ///     The earliest timestamp at which it should release ownership.
        ///     Messages are owned for x amount of time before the queue automatically releases ownership.
        /// </param>
        /// <returns>Returns the message or null.</returns>
        protected abstract Message OnTakeOwnership(Guid owner, TimeSpan autoReleaseTimeout);

        /// <summary>
        ///     Inner method that performs wait-for-new-message.
        /// </summary>
        /// <param name="timeout">Timeout</param>
        /// <returns>Returns if there is a new message or not.</returns>
        protected abstract bool OnWaitForNewMessage(TimeSpan timeout);

        /// <summary>
        ///     Releases the taken ownership of the provided message.
        /// </summary>
        /// <remarks>
        ///     Returns "true" if release was successful. If false, the message did not exist or it was not owned by the
        ///     provded owner.
        /// </remarks>
        /// <param name="message">The message to release ownership of.</param>
        /// <param name="owner">
        ///     The owner that should release ownership of the message.  If this does not reflect the owner of the message,
        ///     rerturns "false".
        /// </param>
        /// <returns>True if successful, false otherwise.</returns>
        protected abstract bool OnRelease(Guid owner, Message message);

        /// <summary>
        ///     Deletes the taken ownership of the provided message.
        ///     Effectively deletes ownership and the message itself.
        /// </summary>
        /// <param name="message">The message to delete ownership of.</param>
        /// <param name="owner">
        ///     The owner that should delete ownership of the message.  If this does not match the ownership of the
        ///     message, returns "false".
        /// </param>
        /// <returns>True if successful, false otherwise.</returns>
        protected abstract bool OnDelete(Guid owner, Message message);

        /// <summary>
        ///     Returns the number of messages that are available to take ownership of in the queue.
        /// </summary>
        protected abstract int GetCount();

        /// <summary>
        ///     Updates the transaction-time of the specified message.
        /// </summary>
        /// <param name="message">The message to update.</param>
        /// <param name="owner">The owner of the message.</param>
        /// <param name="autoReleaseTimeout">The updated auto-release timeout.</param>
        protected abstract void OnUpdateAutoReleaseTime(Message message, Guid owner, TimeSpan autoReleaseTimeout);

        /// <summary>
        ///     Eliminates the specified message.
        /// </summary>
        /// <param name="externalId">The external ID of the message to eliminate.</param>
        /// <returns>Returns whether or not the message was actually eliminated.</returns>
        protected abstract bool OnEliminate(string externalId);

        #region IDisposable Members

        /// <summary>
        ///     Disposes of all used resources, namely the queue lock.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // After a full dispose the finalizer has nothing left to do, so it is skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Disposes of all used resources, namely the queue lock.
        /// </summary>
        /// <param name="disposing">If disposing is false, no managed resources are disposed of.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated calls a no-op.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // The lock is disposed only on an explicit Dispose, because a finalizer must not
                // touch other managed objects. Afterwards every locked member throws
                // ObjectDisposedException.
                this.queueLock.Dispose();
            }
            
            this.disposed = true;
        }

        /// <summary>
        ///     Disposes of all used resources.
        /// </summary>
        ~MessageQueue()
        {
            // Passing false leaves the lock untouched and only marks the instance disposed.
            this.Dispose(false);
        }

        #endregion
    }
}
