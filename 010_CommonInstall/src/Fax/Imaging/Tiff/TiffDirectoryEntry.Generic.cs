/*
 * Typed base for directory entries, holding values as a List<TValue> with an optional set of
 * defaults. The base class's byte hooks go through BytesToValues and ValuesToBytes, which
 * subclasses supply together with AreSame for comparing values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fax.IO;
using Fax.Localization;

namespace Fax.Imaging.Tiff
{
   public abstract class TiffDirectoryEntry<TValue> : TiffDirectoryEntry
   {
      protected TiffDirectoryEntry(
         ushort tag,
         ushort valueType,
         uint? count = null,
         uint? valueOffset = null,
         long? offset = null,
         TValue[] defaultValues = null)
         : base(tag, valueType, count, valueOffset, offset)
      {
         // The defaults are kept apart from Values so that IsDefaultValue can compare against them
         // later. Values receives its own copy, so editing Values leaves the defaults unchanged.
         this.defaultValues = defaultValues;

         if (defaultValues != null) {
            this.Values = new List<TValue>(defaultValues);
         }
      }

      protected override uint GetValueCount()
      {
         if (this.Values == null) {
            return 0;
         }

         // Here the count is the number of elements; TiffAsciiEntry replaces this with a byte
         // count.
         return (uint)this.Values.Count;
      }

      public override System.Collections.Generic.IEnumerable<object> RawValues
      {
         get
         {
            if (this.Values == null) {
               return new object[0];
            }

            return this.Values.Select(value => (object)value);
         }
      }

      public List<TValue> Values { get; set; }

      /// <summary>
      /// The getter returns the first element, and with an empty list the List indexer throws. The
      /// setter replaces the whole list with a single element, discarding any others.
      /// </summary>
      public TValue Value
      {
         get
         {
            if (this.Values == null) {
               throw new InvalidOperationException((string)new LocalizedString(GetType(), "NoValueWasSet", "Cannot get value because no value has been set."));
            }

            return this.Values[0];
         }
         set
         {
            var list = new List<TValue>();
            list.Add(value);
            this.Values = list;
         }
      }

      public override bool IsEmptyValue
      {
         get
         {
            return this.Values == null;
         }
      }

      /// <summary>
      /// True only when both lists exist and match element by element through AreSame. For example,
      /// defaults {0, 0} against values {0, 0} give true, while values {0} give false at the length
      /// check.
      /// </summary>
      public override bool IsDefaultValue
      {
         get
         {
            if (this.defaultValues == null) {
               return false;
            }

            if (this.Values == null) {
               return false;
            }

            if (this.defaultValues.Length != this.Values.Count) {
               return false;
            }

            for (int index = 0; index < this.defaultValues.Length; index++) {
               if (!this.AreSame(this.defaultValues[index], this.Values[index])) {
                  return false;
               }
            }

            return true;
         }
      }

      /// <summary>
      /// PostRead in TiffDirectory uses this to decide which missing tags get a default entry.
      /// </summary>
      public override bool HasDefaultValue
      {
         get
         {
            return this.defaultValues != null;
         }
      }

      protected abstract bool AreSame(TValue a, TValue b);

      protected override void SetValuesFromBytes(byte[] bytes, Endian endianess)
      {
         this.Values = BytesToValues(bytes, endianess);
      }

      protected override byte[] GetValuesAsBytes(Endian endianess)
      {
         return ValuesToBytes(this.Values, endianess);
      }

      protected abstract List<TValue> BytesToValues(byte[] bytes, Endian endianess);

      protected abstract byte[] ValuesToBytes(System.Collections.Generic.IList<TValue> values, Endian endianess);

      private readonly TValue[] defaultValues;
   }
}
