using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Fax.Localization;

namespace Fax.Diagnostics
{
    /// <summary>
    /// Defines a collection of log listeners.
    /// </summary>
    [CLSCompliantAttribute(true)]
    public class LogCollection : ICollection<Log>
    {
        /// <summary>
        /// The logs in this collection.
        /// </summary>
        private readonly List<Log> logs = new List<Log>();
        
        /// <summary>
        /// Lock for logs.
        /// </summary>
        private readonly ReaderWriterLockSlim logsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// The logger used to query log level.
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogCollection"/> class.
        /// </summary>
        public LogCollection()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogCollection"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public LogCollection(Logger logger)
        {
            // The logger may be null through the parameterless constructor. Add and AddRange then
            // throw, while Clear, Remove and Contains still work.
            this.logger = logger;
        }

        /// <summary>
        /// Adds the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public void AddRange(IEnumerable<Log> collection)
        {
            // Checked before taking the lock, so nothing is added when there is no logger.
            if (this.logger == null)
            {
                throw new InvalidOperationException(new LocalizedString(this.GetType(), "AddRangeLoggerNull", "Cannot add items to logger collection when logger is null"));
            }

            // One write lock covers the whole batch. Readers holding the read lock never see a
            // partly added range.
            this.logsLock.EnterWriteLock();
            try
            {
                // If enumerating the collection throws midway, the logs added so far stay in the
                // list.
                foreach (Log l in collection)
                {
                    // Each added log takes the logger's current maximum level and type,
                    // overwriting its own settings.
                    l.MaximumLevel = this.logger.MaximumLevel;
                    l.MaximumType = this.logger.MaximumType;
                    this.logs.Add(l);
                }
            }
            finally
            {
                this.logsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Gets the ReaderWriterLockSlim lock used for locking this collection to enable enumeration. 
        /// </summary>
        public ReaderWriterLockSlim Lock
        {
            // GetEnumerator takes no lock, so callers hold this lock's read lock while
            // enumerating. Recursion support lets such a caller also call Count or Contains.
            get { return this.logsLock; }
        }

        /// <summary>
        /// Adds the specified log.
        /// </summary>
        /// <param name="item">The log to add.</param>
        public void Add(Log item)
        {
            // Routed through AddRange so single adds get the same null check and level copying.
            this.AddRange(new[] { item });
        }

        /// <summary>
        /// Clears all logs.
        /// </summary>
        public void Clear()
        {
            this.logsLock.EnterWriteLock();
            try
            {
                this.logs.Clear();
            }
            finally
            {
                this.logsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Determines whether the collection contains the log.
        /// </summary>
        /// <param name="item">The item to search for.</param>
        /// <returns>Value indicating whether the item was found.</returns>
        public bool Contains(Log item)
        {
            this.logsLock.EnterReadLock();
            try
            {
                return this.logs.Contains(item);
            }
            finally
            {
                this.logsLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        public void CopyTo(Log[] array, int arrayIndex)
        {
            this.logsLock.EnterReadLock();
            try
            {
                this.logs.CopyTo(array, arrayIndex);
            }
            finally
            {
                this.logsLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Removes the log.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>Value indicating whether the item was removed.</returns>
        public bool Remove(Log item)
        {
            this.logsLock.EnterWriteLock();
            try
            {
                return this.logs.Remove(item);
            }
            finally
            {
                this.logsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Gets the number of logs in this collection.
        /// </summary>
        public int Count
        {
            get
            {
                this.logsLock.EnterReadLock();
                try
                {
                    return this.logs.Count;
                }
                finally
                {
                    this.logsLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>The enumerator.</returns>
        /// <remarks>Lock the <see cref="Lock"/> for safe enumeration.</remarks>
        public IEnumerator<Log> GetEnumerator()
        {
            // No lock is taken here. Modifying the list during enumeration makes the List
            // enumerator throw InvalidOperationException.
            return this.logs.GetEnumerator();
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>The enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
