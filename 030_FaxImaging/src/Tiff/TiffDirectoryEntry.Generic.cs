using System;
using System.Collections.Generic;
using System.Linq;
using Fax.IO;
using Fax.Localization;

namespace Fax.Imaging.Tiff
{
    /// <summary>
    /// Base class for TIFF 6.0 directory entries (generic version).
    /// </summary>
    public abstract class TiffDirectoryEntry<TValue> : TiffDirectoryEntry
    {
        /// <summary>
        /// Creates a new DirectoryEntry that has not been read to or written into a file.
        /// </summary>
        protected TiffDirectoryEntry(ushort tag, ushort valueType, uint? count = null, uint? valueOffset = null, long? offset = null, TValue[] defaultValues = null)
            : base(tag, valueType, count, valueOffset, offset)
        {
            this.defaultValues = defaultValues;
            if (defaultValues != null)
                Values = new List<TValue>(defaultValues);
        }

        /// <summary>
        /// Gets the value(s) as a untyped (object-based) list.
        /// </summary>
        public override IEnumerable<object> RawValues
        {
            get { return Values == null ? new object[0] : Values.Select(value => (object)value); }
        }

        private readonly TValue[] defaultValues;

        /// <summary>Gets or sets the value(s).</summary>
        public List<TValue> Values { set; get; }

        /// <summary>
        /// Gets the first value.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// No value has been set.
        /// </exception>
        /// <remarks>
        /// Setting this property replaces all values with the single value.
        /// </remarks>
        public TValue Value
        {
            get
            {
                if (Values == null)
                    throw new InvalidOperationException(
                        new LocalizedString(GetType(), "NoValueWasSet", "Cannot get value because no value has been set."));
                return Values[0];
            }
            set
            {
                Values = new List<TValue> { value };
            }
        }

        /// <summary>
        /// Gets the number of values.
        /// </summary>
        protected override uint GetValueCount()
        {
            return Values == null ? 0 : (uint) Values.Count;
        }

        /// <summary>
        /// Returns true if the entry has no value.
        /// </summary>
        public override bool IsEmptyValue { get { return Values == null; } }

        /// <summary>
        /// Returns true if the set value has the same value as the default value.
        /// </summary>
        public override bool IsDefaultValue
        {
            get
            {
                if (defaultValues == null)
                    return false;
                if (Values == null)
                    return false;
                if (defaultValues.Length != Values.Count)
                    return false;
                for (int i = 0; i < defaultValues.Length; ++i)
                    if (!AreSame(defaultValues[i], Values[i]))
                        return false;
                return true;
            }
        }

        /// <summary>
        /// Returns true if the entry has a default value.
        /// </summary>
        public override bool HasDefaultValue { get { return defaultValues != null; } }

        /// <summary>
        /// Sets the value(s) from a byte array.
        /// </summary>
        protected override void SetValuesFromBytes(byte[] bytes, Endian endianess)
        {
            Values = BytesToValues(bytes, endianess);
        }

        /// <summary>
        /// Gets the value(s) as a byte array.
        /// </summary>
        protected override byte[] GetValuesAsBytes(Endian endianess)
        {
            return ValuesToBytes(Values, endianess);
        }

        protected abstract bool AreSame(TValue a, TValue b);

        protected abstract List<TValue> BytesToValues(byte[] bytes, Endian endianess);

        protected abstract byte[] ValuesToBytes(IList<TValue> values, Endian endianess);
    }

    /// <summary>
    /// TIFF directory entry for ASCII values.
    /// </summary>
    public partial class TiffAsciiEntry : TiffDirectoryEntry<string>
    {
        public TiffAsciiEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
            : base(tag, valueType ?? TiffValueType.Ascii, count, valueOffset, offset)
        {
            ValidateValueType(TiffValueType.Ascii);
        }

        protected override bool AreSame(string a, string b)
        {
            return a.Equals(b);
        }

        protected override uint GetValueCount()
        {
            return Values == null ? 0 : (uint) Values.Sum(x => x.Length + 1);
        }

        protected override List<string> BytesToValues(byte[] bytes, Endian endianess)
        {
            var result = new List<string>();
            var index = 0;
            for (var i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] != 0)
                    continue;
                var count = i - index;
                var value = count > 0 ? System.Text.Encoding.ASCII.GetString(bytes, index, count) : "";
                result.Add(value);
                index = i + 1;
            }
            return result;
        }

        protected override byte[] ValuesToBytes(IList<string> values, Endian endianess)
        {
            var list = new List<byte>();
            foreach (var value in values)
            {
                list.AddRange(System.Text.Encoding.ASCII.GetBytes(value));
                list.Add(0);
            }
            if ((list.Count & 1) != 0)
                list.Add(0);
            return list.ToArray();
        }
    }

    /// <summary>
    /// TIFF directory entry for byte values.
    /// </summary>
    public partial class TiffByteEntry : TiffDirectoryEntry<byte>
    {
        public TiffByteEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
            : base(tag, valueType ?? TiffValueType.Byte, count, valueOffset, offset)
        {
            ValidateValueType(TiffValueType.Byte);
        }

        protected override bool AreSame(byte a, byte b)
        {
            return a == b;
        }

        protected override List<byte> BytesToValues(byte[] bytes, Endian endianess)
        {
            return bytes.ToList();
        }

        protected override byte[] ValuesToBytes(IList<byte> values, Endian endianess)
        {
            return values.ToArray();
        }
    }
}
