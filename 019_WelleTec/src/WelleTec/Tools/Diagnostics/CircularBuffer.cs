using System;
using System.Collections;
using System.Collections.Generic;

namespace WelleTec.Tools.Diagnostics {

    /// <summary>
    /// Data structure CircularBuffer
    /// </summary>
    /// <typeparam name="T">Any type</typeparam>
    public class CircularBuffer<T>: IEnumerable<T> {
        /// <summary>
        /// Holds Capacity slots; count, not head or tail, tells a full buffer from an empty one,
        /// since head equals tail in both states.
        /// </summary>
        private T[] buffer;                 //the buffer
        /// <summary>
        /// Next slot AddHead writes to; RemoveHead steps back from here first, so the newest item
        /// sits one slot before head.
        /// </summary>
        private int head;                   //buffer head (add from here)
        /// <summary>
        /// Oldest item's slot; AddTail steps back before writing, RemoveTail reads here then steps
        /// forward.
        /// </summary>
        private int tail;                   //buffer tail (remove from here)
        private int count;                  //buffer count (num items contained)
        private bool autoDropTail;          //overwrite items if buffer is full?

        /// <summary>
        /// Circular Buffer contsructor
        /// </summary>
        public CircularBuffer() {
        }

        /// <summary>
        /// Circular Buffer constructor
        /// </summary>
        /// <param name="capacity">Size of the Circular Buffer</param>
        public CircularBuffer(int capacity) {
            // With the parameterless constructor the array stays null, so Add and Remove calls
            // fail until Capacity is set.
            this.AdjustBuffer(capacity);
        }

        /// <summary>
        /// Circular Buffer constructor
        /// </summary>
        /// <param name="capacity">Size of the Circular Buffer</param>
        /// <param name="automaticallyDropTail">Whether the tail should automatically be dropped </param>
        public CircularBuffer(int capacity, bool automaticallyDropTail) {
            // Set after AdjustBuffer, so on this path the resize always sees autoDropTail as
            // false.
            this.AdjustBuffer(capacity);
            this.autoDropTail = automaticallyDropTail;
        }

        /// <summary>
        /// Capacity of the buffer
        /// </summary>
        public int Capacity {
            //get the capacity
            get {
                // Reports 0 before any capacity has been set, rather than failing on the null
                // array.
                return (this.buffer == null) ? 0 : this.buffer.Length;
            }
            //set the capacity
            set {
                this.AdjustBuffer(value);
            }
        }

        /// <summary>
        /// Get or set the auto drop flag
        /// </summary>
        public bool AutomaticallyDropTail {
            get {
                return this.autoDropTail;
            }
            set {
                this.autoDropTail = value;
            }
        }

        /// <summary>
        /// Resize the buffer
        /// </summary>
        /// <param name="capacity">Buffer maximum capacity</param>
        private void AdjustBuffer(int capacity) {
            // First sizing only allocates; a later resize must carry the existing items across
            // into a new array.
            if(this.buffer == null) {
                //replace old buffer w/ newly resized buffer
                this.buffer = new T[capacity];
                this.Clear();
            } else {
                //create temp buffer to hold items
                CircularBuffer<T> temp = new CircularBuffer<T>(capacity, this.autoDropTail);
                //copy items to temp buffer (get as many items as allowed in new one)
                int maxitems = Math.Min(this.count, capacity);
                // Pops newest items first and pushes each behind the previous one, so the kept
                // items stay in order. Shrinking from 5 items to capacity 3 keeps the 3 newest and
                // drops the 2 oldest.
                for(int i = 0; i < maxitems; i++) {
                    //add to tail since we're reverse iterating
                    temp.AddTail(this.RemoveHead());
                }
                //replace old buffer w/ newly resized buffer
                this.buffer = temp.buffer;
                // The temp buffer's indices are copied along with its array, since items fill it
                // from the end backwards.
                this.count = temp.count;
                this.head = temp.head;
                this.tail = temp.tail;
            }
        }

        /// <summary>
        /// Add an item to the head of the buffer
        /// </summary>
        /// <param name="item">Item to add</param>
        public void AddHead(T item) {
            //if the buffer's full...
            if(this.count == this.buffer.Length) {
                //...automatically drop the tail if we're allowed to (to fulfill this operation), throw exception if we're not
                if(this.autoDropTail) {
                    // Makes room by discarding the oldest item, so a full buffer with auto drop
                    // keeps the newest Capacity items.
                    this.RemoveTail();
                } else {
                    // A full buffer without auto drop rejects the new item and leaves its contents
                    // unchanged.
                    throw new InvalidOperationException("Item cannot be added because the circular buffer is full.");
                }
            }
            //add to head & inc count
            this.buffer[this.head] = item;
            // Wraps head to slot 0. With capacity 4, a write at slot 3 leaves head at 0.
            if(++this.head == this.buffer.Length) {
                this.head = 0;
            }
            this.count++;
        }

        /// <summary>
        /// Add an item to the tail of the buffer
        /// </summary>
        /// <param name="item">Item to add</param>
        public void AddTail(T item) {
            //if buffer full we can't add, throw exception
            if(this.count == this.buffer.Length) {
                // AddTail never drops items, even when auto drop is set.
                throw new InvalidOperationException("Item cannot be added because the circular buffer is full.");
            }
            //add to tail & inc count, dec tail appropriately (keep it within bounds)
            if(--this.tail == -1) {
                // Tail wraps backwards. With capacity 4 and tail 0, the item is written at slot 3.
                this.tail = this.buffer.Length - 1;
            }
            this.buffer[this.tail] = item;
            this.count++;
        }

        /// <summary>
        /// Remove the head item from the buffer
        /// </summary>
        /// <returns>The removed item</returns>
        public T RemoveHead() {
            if(this.count == 0) {
                throw new InvalidOperationException("Item cannot be removed because the circular buffer is empty.");
            }
            //dec head, return head item and dec count
            if(--this.head == -1) {
                // Head is moved back before the read because it points one past the newest item.
                this.head = this.buffer.Length -1;
            }
            this.count--;
            // The slot is not cleared, so the array keeps a reference to the removed item until it
            // is overwritten.
            return this.buffer[this.head];
        }

        /// <summary>
        /// Remove the tail item from the buffer
        /// </summary>
        /// <returns>The removed item</returns>
        public T RemoveTail() {
            if(this.count == 0) {
                throw new InvalidOperationException("Item cannot be removed because the circular buffer is empty.");
            }
            //remove from tail, inc tail and dec count as appropriate (keep it within bounds)
            T item = this.buffer[this.tail];
            // Moves tail onto the next oldest item, wrapping from the last slot back to 0.
            if(++this.tail == this.buffer.Length) {
                this.tail = 0;
            }
            this.count--;
            return item;
        }


        /// <summary>
        /// Accesses the item at the specified offset into the buffer
        /// </summary>
        /// <param name="offset">Offset into the buffer</param>
        /// <returns>The item at offset</returns>
        public T this[int offset] {
            get {
                // Offset 0 is the oldest item at tail, not the newest at head.
                return this.GetAt(offset);
            }
        }

        /// <summary>
        /// Gets the specified item at offset, starting at the end of the buffer
        /// </summary>
        /// <param name="offset">Offset into the buffer, range must fit between 0 and this.Count - 1</param>
        /// <returns>Item at index</returns>
        public T GetAt(int offset) {
            return GetAt(this.buffer, offset);
        }

        /// <summary>
        /// Reads an item from an arbitrary buffer of type T (copies this-state data, but not buffer reference)
        /// </summary>
        /// <param name="array">The buffer to read from</param>
        /// <param name="offset">Offset into the array, range must fit between 0 and this.Count - 1</param>
        /// <returns>Item at index</returns>
        private T GetAt(T[] array, int offset) {
            // The check uses this.count even when another array is passed, so the offset is
            // bounded by this buffer's item count.
            if ((offset < 0) || (offset >= this.count)) {
                throw new ArgumentOutOfRangeException("Offset must be between 0 and count-1.");
            }
            //index is the position from the tail
            int index = this.tail + offset;
            // One subtraction is enough, since tail is below Length and offset is below count.
            // With capacity 4, tail 3 and offset 2, index 5 becomes 1.
            if (index >= array.Length) {
                index -= array.Length;
            }
            return array[index];
        }


        /// <summary>
        /// Clears and resets the circular buffer
        /// </summary>
        public void Clear() {
            // Only the indices reset; the array keeps its old references, which are overwritten by
            // later adds.
            this.head = 0;
            this.tail = 0;
            this.count = 0;
        }

        /// <summary>
        /// Gets the number of items stored in the buffer
        /// </summary>
        public int Count {
            get {
                return this.count;
            }
        }

        /// <summary>
        /// Create enumerator from buffer. Enumerate from tail (oldest) item to latest (head).
        /// </summary>
        /// <returns>An Enumerator</returns>
        public IEnumerator<T> GetEnumerator() {
            // Counts down from Count, so an empty buffer yields nothing even though head and tail
            // both point at a slot.
            int remaining = this.count;
            // First pass runs from tail to the array end; the second wraps to slot 0 for any items
            // still left.
            for(int i = this.tail; i < this.buffer.Length && remaining > 0; i++, remaining--) { 
                yield return this.buffer[i];
            }            
            for(int i = 0; remaining > 0; i++, remaining--) {
                yield return this.buffer[i];
            }
        }

        /// <summary>
        /// Untyped GetEnumerator implementation
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }      
    }
}
