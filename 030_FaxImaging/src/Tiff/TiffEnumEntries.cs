/*
 * Typed directory entries for tags whose values are TIFF codes, each tying a tag to its enum type.
 * Every constructor passes the tag and the position fields through to TiffEnumEntry and supplies
 * the field type when none is given. Except for PhotometricInterpretation, each also passes a
 * one-element default value.
 */
namespace Fax.Imaging.Tiff
{
    // The entries TiffDirectoryEntryFactory creates for tags whose values are TIFF codes; the
    // defaults are those of TIFF 6.0 (PhotometricInterpretation has none).

    public class TiffImageTypeEntry : TiffEnumEntry<TiffNewSubfileType>
    {
        /// <summary>
        /// In TIFF 6.0 NewSubfileType is a LONG field, so the fallback type here is Long rather
        /// than Short.
        /// </summary>
        public TiffImageTypeEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
            : base(tag, valueType ?? TiffValueType.Long, count, valueOffset, offset, new[] { TiffNewSubfileType.None }) { }
    }

    public class TiffCompressionEntry : TiffEnumEntry<TiffCompression>
    {
        /// <summary>
        /// A null valueType falls back to Short; count, valueOffset and offset are passed through
        /// unchanged, null included.
        /// </summary>
        public TiffCompressionEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
            : base(tag, valueType ?? TiffValueType.Short, count, valueOffset, offset, new[] { TiffCompression.None }) { }
    }

    public class TiffPhotometricInterpretationEntry : TiffEnumEntry<TiffPhotometricInterpretation>
    {
        /// <summary>
        /// No default array is passed, so this entry has no fallback value.
        /// </summary>
        public TiffPhotometricInterpretationEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
            : base(tag, valueType ?? TiffValueType.Short, count, valueOffset, offset) { }
    }

    public class TiffFillOrderEntry : TiffEnumEntry<TiffFillOrder>
    {
        public TiffFillOrderEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
            : base(tag, valueType ?? TiffValueType.Short, count, valueOffset, offset, new[] { TiffFillOrder.LowestColumnInHighestBit }) { }
    }

    public class TiffOrientationEntry : TiffEnumEntry<TiffOrientation>
    {
        public TiffOrientationEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
            : base(tag, valueType ?? TiffValueType.Short, count, valueOffset, offset, new[] { TiffOrientation.Normal }) { }
    }

    public class TiffResolutionUnitEntry : TiffEnumEntry<TiffResolutionUnit>
    {
        /// <summary>
        /// In TIFF 6.0 a missing ResolutionUnit means inches, which this default reflects.
        /// </summary>
        public TiffResolutionUnitEntry(ushort tag, ushort? valueType = null, uint? count = null, uint? valueOffset = null, long? offset = null)
            : base(tag, valueType ?? TiffValueType.Short, count, valueOffset, offset, new[] { TiffResolutionUnit.Inch }) { }
    }
}
