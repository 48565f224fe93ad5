/*
 * Reads and writes Tiff directory entries whose values are 32-bit unsigned integers. Through
 * EndianHelper it converts between raw bytes and a list of uints in the requested byte order. The
 * three overrides are protected, so they are called from the base entry class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fax.IO;

namespace Fax.Imaging.Tiff {
    
    
    /// <summary>
    /// Implements a Tiff directory entry whose type is <see cref="uint"/>
    /// (i.e. its tag value is <see cref="TiffTag.EntryType.Long"/>).
    /// </summary>
    public class TiffLongEntry : TiffDirectoryEntry<uint> {
        /// <summary>
        /// A null valueType defaults to Long. Whatever value results is then checked by
        /// ValidateValueType against Long.
        /// </summary>
        public TiffLongEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null, uint[] defaultValues = null)
            : base(tag, valueType ?? TiffValueType.Long, count, valueOffset, offset, defaultValues) {
            ValidateValueType(TiffValueType.Long);
        }
        
        #region Methods
        
        #region AreSame
        protected override bool AreSame(uint a, uint b) {
            // uint.Equals compares by value, so 5 and 5 are the same.
            return a.Equals(b);
        }
        #endregion
        
        #region BytesToValues
        protected override List<uint> BytesToValues(byte[] bytes, Endian endianess) {
            return EndianHelper.BytesToUInts(bytes, endianess).ToList();
        }
        #endregion
        
        #region ValuesToBytes
        protected override byte[] ValuesToBytes(IList<uint> values, Endian endianess) {
            // The buffer is Count times BytesPerValue bytes, filled from offset 0; an empty list
            // gives an empty array.
            byte[] bytes = new byte[values.Count * BytesPerValue];

            EndianHelper.ToBytes(values.ToArray(), 0, values.Count, ref bytes, 0, endianess);
            return bytes;
        }
        #endregion
        
        #endregion
    }
}
