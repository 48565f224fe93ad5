/*
 * Holds one Mutex shared by every ValueMutex for a value and counts holders plus waiters. Lock
 * counts before it waits, so ValueMutexFactory.OnReleased removes the locker only once no thread
 * holds or waits on it.
 */
using System.Threading;

namespace Fax.Threading.Synchronization
{
    internal class ValueMutexLocker
    {
        private int referenceCount;
        private readonly ValueMutexFactory factory;
        private readonly object value;
        private readonly Mutex mutex = new Mutex();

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
            Interlocked.Increment(ref referenceCount);
            mutex.WaitOne();
        }

        public void Release()
        {
            // Release must run on the thread that called Lock, since a Mutex belongs to the thread
            // that acquired it.
            Interlocked.Decrement(ref referenceCount);
            mutex.ReleaseMutex();
            factory.OnReleased(this);
        }
    }
}
