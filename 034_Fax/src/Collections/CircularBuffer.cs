using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Fax.Collections
{
    /// <summary>
    /// Buffer managed as a fixed-sized FIFO (first in first out) queue.
    /// </summary>
    /// <remarks>
    /// Consuming values from the buffer does not modify the buffer itself and it is still considered full
    /// wether the values are consumed or not. Wether it is necessary to 'consume' the values
    /// by removing them from the buffer or it is more optimal to just iterate over them in-place
    /// is a matter of memory/performance footprint of values stored in the buffer and
    /// how do they need to be processed/accessed by the consumer.
    /// </remarks>
    public class CircularBuffer<T> : IEnumerable<T>
    {
        /// <summary>
        /// tail indexes the oldest item and head the slot for the next AddHead. head equals tail
        /// both when empty and when full, so count tells them apart.
        /// </summary>
        private T[] buffer;
        private int head;
        private int tail;
        private int count;
        private bool autoDropTail;

        /// <param name="capacity">Capacity, i.e. number of items the buffer can hold. Must be 1 or more.</param>
        public CircularBuffer(int capacity)
        {
            // Leaves autoDropTail false, so AddHead on a full buffer throws.
            this.AdjustBuffer(capacity);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="capacity">Capacity, i.e. number of items the buffer can hold. Must be 1 or more.</param>
        /// <param name="automaticallyDropTail">If true, a value will be automatically dropped
        /// at the tail of the buffer when there is no capacity for a new value. If false,
        /// attempt to add new value when there is no capacity will throw a <see cref="InvalidOperationException" />.</param>
        public CircularBuffer(int capacity, bool automaticallyDropTail)
        {
            this.AdjustBuffer(capacity);
            this.autoDropTail = automaticallyDropTail;
        }

        /// <summary>
        /// Capacity of the buffer, i.e. total number of items it can hold up to.
        /// </summary>
        public int Capacity {
            get {
                // Never null after construction. A negative capacity makes the array allocation
                // throw. Zero makes every add throw.
                if(buffer == null)
                    return 0;
                else
                    return buffer.Length;
            }
            // Resizing keeps order and, when shrinking, only the newest items.
            set { this.AdjustBuffer(value); }
        }

        public bool AutomaticallyDropTail {
            get { return this.autoDropTail; }
            set { this.autoDropTail = value; }
        }

        private void AdjustBuffer(int capacity)
        {
            if(buffer == null) {
                this.buffer = new T[capacity];
                this.Clear();
            }
            else {
                // RemoveHead takes the newest item and AddTail pushes it to the front, so order is
                // kept. Example: items 1..5 resized to 3 keep 3,4,5.
                var newBuffer = new CircularBuffer<T>(capacity, autoDropTail);
                var countToCopy = Math.Min(this.count, capacity);
                for(int i = 0; i < countToCopy; i++)
                    newBuffer.AddTail(this.RemoveHead());

                this.buffer = newBuffer.buffer;
                this.count = newBuffer.count;
                this.head = newBuffer.head;
                this.tail = newBuffer.tail;
            }
        }

        /// <summary>
        /// Add new value at the head (end) of the buffer.
        /// </summary>
        public void AddHead(T item)
        {
            // count is checked, not head against tail, since those are equal when empty too.
            if(count == buffer.Length) {
                if(!autoDropTail)
                    throw new InvalidOperationException("Item cannot be added because the circular buffer is full.");
                // When full, head equals tail, so dropping the oldest frees exactly buffer[head].
                RemoveTail();
            }
            // head is written and then advanced, so it always points at the next free slot.
            buffer[head] = item;
            if((++head) == buffer.Length)
                head = 0;
            count++;
        }

        /// <summary>
        /// Add new value at the tail (beginning) of the buffer. The buffer must not be full.
        /// </summary>
        public void AddTail(T item)
        {
            if(count == buffer.Length)
                throw new InvalidOperationException("Item cannot be added because the circular buffer is full.");

            // tail moves back before writing, so it keeps pointing at the oldest item.
            if((--tail) == -1)
                tail = buffer.Length - 1;
            buffer[tail] = item;
            count++;
        }

        /// <summary>
        /// Remove item at the head (end) of the buffer. The buffer must not be empty.
        /// </summary>
        /// <returns>Value at the head of the buffer.</returns>
        public T RemoveHead()
        {
            if(count == 0)
                throw new InvalidOperationException("Item cannot be removed because the circular buffer is empty.");

            // head points past the newest item, so it steps back before reading.
            if((--head) == -1)
                head = buffer.Length - 1;
            count--;
            return buffer[head];
        }

        /// <summary>
        /// Remove item at the tail (beginning) of the buffer. The buffer must not be empty.
        /// </summary>
        /// <returns>Value at the tail of the buffer.</returns>
        public T RemoveTail()
        {
            if(count == 0)
                throw new InvalidOperationException("Item cannot be removed because the circular buffer is empty.");

            // Read before tail advances past it.
            var value = buffer[tail];
            if((++tail) == buffer.Length)
                tail = 0;
            count--;
            return value;
        }

        /// <summary>
        /// Get at a specified offset (use positive values!). Zero offset is the
        /// tail (beginning) of the buffer.
        /// </summary>
        /// <param name="offset">Offset to the value - must be positive.</param>
        /// <returns>Value at the offset.</returns>
        public T this[int offset] { get { return this.GetAt(offset); } }

        /// <summary>
        /// Get item at a specified 'offset' in the buffer. Zero offset retrieves the first
        /// value in the buffer from the tail (beginning).
        /// </summary>
        /// <param name="offset">Offset of the value to read.</param>
        /// <returns>Value at the specified offset.</returns>
        public T GetAt(int offset)
        {
            return GetAt(buffer, offset);
        }

        /// <summary>
        /// Get item at a specified 'offset' in a given buffer. Zero offset retrieves
        /// the first value in the buffer from the tail (beginning) when the offset
        /// is from the same buffer (and not the same 'pointers' of it.)
        /// </summary>
        /// <param name="array">Array to perform the lookup on.</param>
        /// <param name="offset">Offset of the value in terms of positions of the
        /// values in the buffer from the tail (beginning).</param>
        /// <returns>Value at the specified offset.</returns>
        private T GetAt(T[] array, int offset)
        {
            // Bounded by count, not capacity. Unused slots are rejected.
            if(offset < 0 || offset >= count)
                throw new ArgumentOutOfRangeException("offset", "Offset must be between 0 and count-1.");

            // Wraps at most once. Example: capacity 4, tail 3, offset 2 gives pos 5, then 1.
            int pos = this.tail + offset;
            if(pos >= array.Length)
                pos -= array.Length;
            return array[pos];
        }

        /// <summary>
        /// Clear the buffer. Use this method instead of the 'Remove' methods if the values
        /// stored in the buffer do not require specific actions for their removal.
        /// </summary>
        public void Clear()
        {
            // Only the indices reset. Array slots keep their values until overwritten.
            this.head = this.tail = 0;
            this.count = 0;
        }

        /// <summary>
        /// Number of valid items stored in the buffer.
        /// </summary>
        public int Count {
            get { return this.count; }
        }

        /// <summary>
        /// Get enumerator to enumerate values stored in the buffer. Use this method
        /// in the context of C# <c>foreach</c> statement.
        /// </summary>
        /// <returns>Enumerator.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // count is read on the first MoveNext. Changes made during enumeration are not
            // detected.
            int c = this.count;
            for(var i = this.tail; i < buffer.Length && c > 0; i++, c--)
                yield return buffer[i];
            // Covers the wrapped part. Example: capacity 4, tail 2, count 3 yields indices 2, 3,
            // 0.
            for(var i = 0; c > 0; i++, c--)
                yield return buffer[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
