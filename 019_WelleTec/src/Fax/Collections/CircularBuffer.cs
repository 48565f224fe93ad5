/*
 * Fixed-capacity double-ended ring backed by one array. Head is the slot the next AddHead writes,
 * and tail is the slot of the oldest item. Adds and removes move these indices with wrap-around at
 * both ends of the array. Count tells full from empty, since head equals tail in both cases.
 * Offsets, enumeration and resizing all walk from tail toward head.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Fax.Collections
{
    public class CircularBuffer<T> : IEnumerable<T>
    {
        private T[] buffer;
        private int head;
        private int tail;
        private int count;
        /// <summary>
        /// When set, AddHead on a full buffer drops the tail item instead of throwing; AddTail
        /// throws either way.
        /// </summary>
        private bool autoDropTail;

        public CircularBuffer(int capacity)
        {
            AdjustBuffer(capacity);
        }

        public CircularBuffer(int capacity, bool automaticallyDropTail)
        {
            AdjustBuffer(capacity);
            this.autoDropTail = automaticallyDropTail;
        }

        public int Capacity
        {
            get
            {
                if (buffer == null)
                {
                    return 0;
                }
                return buffer.Length;
            }
            set
            {
                AdjustBuffer(value);
            }
        }

        public bool AutomaticallyDropTail
        {
            get { return autoDropTail; }
            set { autoDropTail = value; }
        }

        /// <summary>
        /// Builds a new buffer and moves each item from this head to the temp tail, which keeps the
        /// order but keeps only the newest items that fit. Example: A, B, C, D (oldest to newest)
        /// resized to 2 moves D, then C, leaving C, D.
        /// </summary>
        private void AdjustBuffer( int capacity )
        {
            if (buffer == null)
            {
                buffer = new T[capacity];
                Clear();
                return;
            }
            var temp = new CircularBuffer<T>(capacity, autoDropTail);
            // can only restore as much as there is room for
            var limit = Math.Min(count, capacity);
            for (var i = 0; i < limit; i++)
            {
                temp.AddTail(RemoveHead());
            }
            buffer = temp.buffer;
            count = temp.count;
            head = temp.head;
            tail = temp.tail;
        }

        /// <summary>
        /// Writes at head and then advances it, so head stays one past the newest item. Example:
        /// capacity 3 holding A, B, C with dropping on: RemoveTail discards A, then D is written.
        /// </summary>
        public void AddHead( T item )
        {
            if (count == buffer.Length)
            {
                if (!autoDropTail)
                {
                    throw new InvalidOperationException( "Item cannot be added because the circular buffer is full." );
                }
                RemoveTail();
            }
            buffer[head] = item;
            if (++head == buffer.Length)
            {
                // wrap around
                head = 0;
            }
            count++;
        }

        public void AddTail( T item )
        {
            if (count == buffer.Length)
            {
                throw new InvalidOperationException( "Item cannot be added because the circular buffer is full." );
            }
            // Moves tail back before writing, so tail always indexes the oldest item; from 0 it
            // wraps to the last slot.
            if (--tail == -1)
            {
                // wrap around
                tail = buffer.Length - 1;
            }
            buffer[tail] = item;
            count++;
        }

        public T RemoveHead()
        {
            if (count == 0)
            {
                throw new InvalidOperationException( "Item cannot be removed because the circular buffer is empty.");
            }
            // Steps head back onto the newest item and reads after moving, whereas RemoveTail
            // reads before advancing.
            if (--head == -1)
            {
                // wrap around
                head = buffer.Length - 1;
            }
            count--;
            return buffer[head];
        }

        public T RemoveTail()
        {
            if (count == 0)
            {
                throw new InvalidOperationException( "Item cannot be removed because the circular buffer is empty.");
            }
            var item = buffer[tail];
            if (++tail == buffer.Length)
            {
                // wrap aground
                tail = 0;
            }
            count--;
            return item;
        }

        public T this[int offset]
        {
            get { return GetAt(offset); }
        }

        public T GetAt( int offset )
        {
            return GetAt( buffer, offset );
        }

        /// <summary>
        /// Offset 0 is the tail (oldest) item and count-1 is the newest. Example: capacity 4, tail
        /// 3, count 3: offset 1 gives index 4, which wraps to 0.
        /// </summary>
        private T GetAt( T[] array, int offset )
        {
            if (offset < 0 || offset >= count)
            {
                throw new ArgumentOutOfRangeException( "offset", "Offset must be between 0 and count-1." );
            }
            // wrap
            var index = tail + offset;
            if (index >= array.Length)
            {
                index -= array.Length;
            }
            return array[index];
        }

        /// <summary>
        /// Resets only the indices and count; array slots keep their values until later adds
        /// overwrite them.
        /// </summary>
        public void Clear()
        {
            head = 0;
            tail = 0;
            count = 0;
        }

        public int Count
        {
            get { return count; }
        }

        /// <summary>
        /// Yields from tail to the end of the array, then continues from slot 0. Example: capacity
        /// 4, tail 3, count 3 yields slots 3, 0, 1.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            var n = count;
            var index = tail;
            while (index < buffer.Length && n-- > 0)
            {
                yield return buffer[index];
                index += 1;
            }
            var i = 0;
            while (n-- > 0)
            {
                yield return buffer[i];
                i += 1;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
