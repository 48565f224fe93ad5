/*
 * Hands out per-value locks: callers asking for equal values get ValueMutex objects backed by the
 * same ValueMutexLocker and exclude each other, while different values do not block. The factory
 * keeps one locker per value in a dictionary guarded by lockLockers. Each ValueMutex raises its
 * locker's reference count and waits on the locker's Mutex. Releasing lowers the count and asks
 * the factory to drop the locker once nobody holds or waits on it.
 */
using System.Collections.Generic;
using System.Threading;

namespace Fax.Threading.Synchronization
{
    //Not async friendly at current version.
    public class ValueMutexFactory
    {
        readonly Dictionary<object, ValueMutexLocker> lockers = new Dictionary<object, ValueMutexLocker>();
        readonly object lockLockers = new object();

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

                // The wait on the mutex happens outside lockLockers, so a blocked caller does not
                // stall requests for other values.
                ValueMutex valueMutex = new ValueMutex(locker);

                lock (lockLockers)
                {
                    ValueMutexLocker current;
                    // The last holder may have released and removed the locker after it was
                    // fetched: A holds L, B fetches L, A releases (count 0, removed), then B locks
                    // L. B would then hold a locker no longer in the dictionary, so it releases
                    // and retries.
                    if (lockers.TryGetValue(value, out current) && current == locker)
                    {
                        return valueMutex;
                    }
                }

                valueMutex.Release();
            }
        }

        internal void OnReleased(ValueMutexLocker locker)
        {
            lock (lockLockers)
            {
                ValueMutexLocker current;
                // Removal happens only at zero references and only if this locker is still the
                // registered one, so a newer locker for the same value is left alone.
                if (locker.ReferenceCount == 0 && lockers.TryGetValue(locker.Value, out current) && current == locker)
                {
                    lockers.Remove(locker.Value);
                }
            }
        }
    }

    public class ValueMutex : System.IDisposable
    {
        ValueMutexLocker locker;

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

        public void Release()
        {
            // The Mutex is owned by the thread that acquired it, so Release must run on that same
            // thread.
            Locker.Release();
            locker = null;
        }
    }

    class ValueMutexLocker
    {
        private int referenceCount;
        private readonly Mutex mutex = new Mutex();
        private readonly ValueMutexFactory factory;
        private readonly object value;

        public ValueMutexLocker(ValueMutexFactory factory, object value)
        {
            this.factory = factory;
            this.value = value;
        }

        public int ReferenceCount
        {
            get { return referenceCount; }
        }

        public object Value
        {
            get { return value; }
        }

        public void Lock()
        {
            // The count is raised before waiting so that OnReleased on another thread sees a
            // waiter and keeps the locker registered.
            Interlocked.Increment(ref referenceCount);
            mutex.WaitOne();
        }

        public void Release()
        {
            Interlocked.Decrement(ref referenceCount);
            mutex.ReleaseMutex();

            factory.OnReleased(this);
        }
    }
}
