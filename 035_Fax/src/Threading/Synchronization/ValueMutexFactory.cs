using System;
using System.Collections.Generic;

namespace Fax.Threading.Synchronization
{
    /// <summary>
    /// A factory for ValueMutex instances. The ValueMutex provides a means of synchronizing logical code paths based on a unique, specific
    /// value, e.g. a name.
    /// </summary>
    public class ValueMutexFactory
    {
        /// <summary>
        /// All callers that pass equal values share one locker, so their mutexes exclude each
        /// other. The returned mutex is already held when it is returned; the wait for it happens
        /// outside the factory lock.
        /// </summary>
        public ValueMutex GetValueMutex(object value)
        {
            while (true)
            {
                ValueMutexLocker locker;
                lock (lockLockers)
                {
                    if (lockers.ContainsKey(value))
                    {
                        locker = lockers[value];
                    }
                    else
                    {
                        lockers[value] = locker = new ValueMutexLocker(this, value);
                    }
                }

                ValueMutex valueMutex = new ValueMutex(locker);

                lock (lockLockers)
                {
                    ValueMutexLocker current;
                    if (lockers.TryGetValue(value, out current) && current == locker)
                    {
                        return valueMutex;
                    }
                }

                valueMutex.Release();
            }
        }

        /// <summary>
        /// The locker leaves the table once no holder or waiter counts on it. The next request for
        /// that value then gets a new one.
        /// </summary>
        internal void OnReleased(ValueMutexLocker locker)
        {
            lock (lockLockers)
            {
                ValueMutexLocker current;
                if (locker.ReferenceCount == 0 && lockers.TryGetValue(locker.Value, out current) && current == locker)
                {
                    lockers.Remove(locker.Value);
                }
            }
        }

        readonly Dictionary<object, ValueMutexLocker> lockers = new Dictionary<object, ValueMutexLocker>();
        readonly Object lockLockers = new Object();
    }

    public class ValueMutex : IDisposable
    {
        private ValueMutexLocker locker;

        internal ValueMutex(ValueMutexLocker locker)
        {
            this.locker = locker;
            locker.Lock();
        }

        internal ValueMutexLocker Locker
        {
            get { return locker; }
        }

        public void Dispose()
        {
            Release();
        }

        /// <summary>
        /// Must run on the thread that took the mutex, because the underlying mutex is released
        /// there.
        /// </summary>
        public void Release()
        {
            Locker.Release();
            locker = null;
        }
    }
}
