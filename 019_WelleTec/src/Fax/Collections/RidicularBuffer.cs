/*
 * Keeps items in a regular circular buffer and, when an item leaves its tail through RemoveTail,
 * also puts it into a second, retention buffer if the retention predicate accepts it, so chosen
 * items outlive the regular window. AddHead makes room by calling RemoveTail when the regular
 * buffer is full and AutomaticallyDropTail is on, which is how dropped items reach retention.
 * Indexing, enumeration and IndexOf read both buffers as one sequence: all retention items first,
 * then the regular ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Fax.Collections
{
   public class RidicularBuffer<TItem> : IEnumerable<TItem>
   {
      private readonly Predicate<TItem> isRetentionItem;
      private readonly CircularBuffer<TItem> regular;
      private readonly CircularBuffer<TItem> retention;

      /// <summary>
      /// Passes a null predicate, so a subclass using this constructor must override
      /// OnIsRetentionItem or RemoveTail will fail invoking the null delegate.
      /// </summary>
      protected RidicularBuffer(int regularCapacity, int retentativeCapacity) : this(regularCapacity, retentativeCapacity, null)
      {
      }

      public RidicularBuffer(int regularCapacity, int retentativeCapacity, Predicate<TItem> isRetentionItem)
      {
         this.isRetentionItem = isRetentionItem;
         regular = new CircularBuffer<TItem>(regularCapacity, true);
         retention = new CircularBuffer<TItem>(retentativeCapacity, true);
      }

      public int Count => regular.Count + retention.Count;

      public int RegularCount => regular.Count;

      public int RetentionCount => retention.Count;

      public int RegularCapacity
      {
         get => regular.Capacity;
         set => regular.Capacity = value;
      }

      public int RetentionCapacity
      {
         get => retention.Capacity;
         set => retention.Capacity = value;
      }

      public bool AutomaticallyDropTail
      {
         get => regular.AutomaticallyDropTail;
         // The getter reads only the regular buffer, while the setter keeps both buffers in step.
         set => regular.AutomaticallyDropTail = retention.AutomaticallyDropTail = value;
      }

      public void AddHead(TItem item)
      {
         // Dropping the tail here through RemoveTail gives the dropped item its chance to move
         // into the retention buffer.
         if (regular.Count == RegularCapacity && AutomaticallyDropTail)
         {
            RemoveTail();
         }
         regular.AddHead(item);
      }

      bool IsRetentionItem(TItem item)
      {
         return OnIsRetentionItem(item);
      }

      protected virtual bool OnIsRetentionItem(TItem item)
      {
         return isRetentionItem(item);
      }

      public void AddTail(TItem item)
      {
         regular.AddTail(item);
      }

      public TItem RemoveHead()
      {
         return regular.RemoveHead();
      }

      public TItem RemoveTail()
      {
         var item = regular.RemoveTail();
         // The item is returned either way; a retained one is also put at the head of the
         // retention buffer.
         if (IsRetentionItem(item))
         {
            retention.AddHead(item);
         }
         return item;
      }

      public TItem this[int offset]
      {
         get { return GetAt(offset); }
      }

      public TItem GetAt(int offset)
      {
         // Example: with 2 retention items, offset 1 reads retention offset 1, while offset 3
         // reads regular offset 1.
         if (offset < retention.Count)
         {
            return retention.GetAt(offset);
         }
         else
         {
            return regular.GetAt(offset - retention.Count);
         }
      }

      public void Clear()
      {
         retention.Clear();
         regular.Clear();
      }

      public IEnumerator<TItem> GetEnumerator()
      {
         foreach (var item in retention)
         {
            yield return item;
         }
         foreach (var item in regular)
         {
            yield return item;
         }
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
         return GetEnumerator();
      }

      public int IndexOf(TItem item)
      {
         var index = 0;
         foreach (TItem i in this)
         {
            if (i.Equals(item))
               return index;
            index++;
         }
         return -1;
      }
   }
}
