/*
 * Keeps a list of Log objects behind one recursive reader-writer lock, taking the read lock for
 * queries and the write lock for changes. Every addition goes through AddRange. AddRange needs the
 * Logger given at construction and copies its maximum level and type onto each log before storing
 * it, so the parameterless constructor gives a collection that rejects additions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Fax.Localization;

namespace Fax.Diagnostics
{
    [CLSCompliant(true)]
    public class LogCollection : ICollection<Log>
    {
        private readonly Logger logger;

        public LogCollection() : this(null)
        {
        }

        private readonly List<Log> logs = new List<Log>();
        /// <summary>
        /// Recursion lets a thread that already holds this lock through the Lock property call
        /// these methods again. A thread that holds only the read lock still cannot take the write
        /// lock, so it must not call Add, Clear or Remove.
        /// </summary>
        private readonly ReaderWriterLockSlim logsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public LogCollection(Logger logger)
        {
            this.logger = logger;
        }

        public void AddRange(IEnumerable<Log> collection)
        {
            if (logger == null)
            {
                throw new InvalidOperationException((string)new LocalizedString(GetType(), "AddRangeLoggerNull", "Cannot add items to logger collection when logger is null"));
            }

            logsLock.EnterWriteLock();
            try
            {
                // If enumerating the sequence throws partway, the logs added before that point
                // stay in the list; the finally block releases the write lock in either case.
                foreach (Log log in collection)
                {
                    // Any limits set on the log beforehand are replaced by the logger's.
                    log.MaximumLevel = logger.MaximumLevel;
                    log.MaximumType = logger.MaximumType;
                    logs.Add(log);
                }
            }
            finally
            {
                logsLock.ExitWriteLock();
            }
        }

        public ReaderWriterLockSlim Lock
        {
            get { return logsLock; }
        }

        #region ILogCollection Members

        public void Add(Log item)
        {
            AddRange(new[] { item });
        }

        public void Clear()
        {
            logsLock.EnterWriteLock();
            try
            {
                logs.Clear();
            }
            finally
            {
                logsLock.ExitWriteLock();
            }
        }

        public bool Contains(Log item)
        {
            logsLock.EnterReadLock();
            try
            {
                return logs.Contains(item);
            }
            finally
            {
                logsLock.ExitReadLock();
            }
        }

        public void CopyTo(Log[] array, int arrayIndex)
        {
            logsLock.EnterReadLock();
            try
            {
                logs.CopyTo(array, arrayIndex);
            }
            finally
            {
                logsLock.ExitReadLock();
            }
        }

        public bool Remove(Log item)
        {
            logsLock.EnterWriteLock();
            try
            {
                return logs.Remove(item);
            }
            finally
            {
                logsLock.ExitWriteLock();
            }
        }

        public int Count
        {
            get
            {
                logsLock.EnterReadLock();
                try
                {
                    return logs.Count;
                }
                finally
                {
                    logsLock.ExitReadLock();
                }
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

        #region IEnumerable<Log> Members

        /// <summary>
        /// Returns the list's own enumerator without taking the lock. A caller that iterates while
        /// other threads may change the list can hold the Lock read lock for the whole loop,
        /// because a list changed during enumeration makes the enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<Log> GetEnumerator()
        {
            return logs.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
