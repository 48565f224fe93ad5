/*
 * Reads and writes Tiff directory entries whose values are 16-bit unsigned integers. Through
 * EndianHelper it converts between raw bytes and a list of ushorts in the requested byte order.
 * Comparison uses plain equality, and a null valueType defaults to Short before ValidateValueType
 * checks it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Fax.IO;

namespace Fax.Imaging.Tiff {
    
    
    /// <summary>
    /// Implements a Tiff directory entry whose type is <see cref="ushort"/>
    /// (i.e. its tag value is <see cref="TiffTag.EntryType.Short"/>).
    /// </summary>
    public class TiffShortEntry : TiffDirectoryEntry<ushort> {
        /// <summary>
        /// Optional defaultValues are passed to the base class along with the tag, count and
        /// offsets.
        /// </summary>
        public TiffShortEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null, ushort[] defaultValues = null)
            : base(tag, valueType ?? TiffValueType.Short, count, valueOffset, offset, defaultValues) {
            ValidateValueType(TiffValueType.Short);
        }

        #region Methods

        #region AreSame
        protected override bool AreSame(ushort a, ushort b) {
            // ushort values compare by value, so 3 and 3 are the same.
            return a == b;
        }
        #endregion
        
        #region BytesToValues
        protected override List<ushort> BytesToValues(byte[] bytes, Endian endianess) {
            return EndianHelper.BytesToUShorts(bytes, endianess).ToList();
        }
        #endregion
        #region ValuesToBytes
        protected override byte[] ValuesToBytes(IList<ushort> values, Endian endianess) {
            // The buffer is Count times BytesPerValue bytes, filled from offset 0; an empty list
            // gives an empty array.
            byte[] bytes = new byte[values.Count * BytesPerValue];

            EndianHelper.ToBytes(values.ToArray(), 0, values.Count, ref bytes, 0L, endianess);
            return bytes;
        }
        #endregion
        #endregion
    }
}
