namespace Fax.IO
{
    using System;

    using System.Linq;

    /// <summary>
    /// Provides endian-independent swapping of values.
    /// </summary>
    public static class EndianHelper
    {
        /// <summary>
        /// Converts the specified values to bytes, in the same order as the specified array.
        /// </summary>
        /// <param name="values">   An array of values to swap to bytes. </param>
        /// <param name="sourceIndex"> Zero-based index of the source array. </param>
        /// <param name="count"> Number of source items. </param>
        /// <param name="bytes">  An array of bytes to store the result in. </param>
        /// <param name="destIndex"> Zero-based index of the destination array. </param>
        /// <param name="endian"> The endianness of the source items. </param>
        public static void ToBytes(double[] values, long sourceIndex, long count, ref byte[] bytes, int destIndex, Endian endian)
        {
            // BitConverter reinterprets each double's bits as a ulong without any numeric
            // conversion, so the ulong overload writes the exact IEEE 754 pattern. For example,
            // 1.0 becomes 0x3FF0000000000000 and is written big-endian as 3F F0 00 00 00 00 00 00.
            // The whole array is converted, not only the count items after sourceIndex.
            var shifted = values.Select(value => BitConverter.ToUInt64(BitConverter.GetBytes(value), 0)).ToArray(); 
            EndianHelper.ToBytes(shifted, sourceIndex, count, ref bytes, destIndex, endian);
        }

        /// <summary>
        /// Converts the specified values to bytes, in the same order as the specified array.
        /// </summary>
        /// <param name="values">   An array of values to swap to bytes. </param>
        /// <param name="sourceIndex"> Zero-based index of the source array. </param>
        /// <param name="count"> Number of source items. </param>
        /// <param name="bytes">  An array of bytes to store the result in. </param>
        /// <param name="destIndex"> Zero-based index of the destination array. </param>
        /// <param name="endian"> The endianness of the source items. </param>
        public static void ToBytes(float[] values, long sourceIndex, long count, ref byte[] bytes, int destIndex, Endian endian)
        {
            // This is the same bit reinterpretation for single precision: 1.0f becomes 0x3F800000,
            // written big-endian as 3F 80 00 00. GetBytes and ToUInt32 both use host byte order,
            // so the round trip keeps the bits on any host.
            var shifted = values.Select(value => BitConverter.ToUInt32(BitConverter.GetBytes(value), 0)).ToArray();
            EndianHelper.ToBytes(shifted, sourceIndex, count, ref bytes, destIndex, endian);
        }

         /// <summary>
        /// Converts the specified values to bytes, in the same order as the specified array
        /// </summary>
        /// <param name="values"> An array of values to swap to bytes. </param>
        /// <param name="sourceIndex"> Zero-based index of the source array. </param>
        /// <param name="count"> number of source items. </param>
        /// <param name="bytes"> An array of bytes to store the result in. </param>
        /// <param name="destIndex"> Zero-based index of the destination array. </param>
        /// <param name="endian"> The endianness of the source items. </param>
        public static void ToBytes(ulong[] values, long sourceIndex, long count, ref byte[] bytes, int destIndex, Endian endian)
        {
            // Each value takes 8 bytes, so bytes must hold at least destIndex + 8 * count. If it
            // is too short, IndexOutOfRangeException is thrown after the earlier values are
            // already written. A count of zero or less writes nothing.
            for (int ix = 0; ix < count; ix++)
            {
                EndianHelper.ToBytes(values[sourceIndex + ix], ref bytes, destIndex, endian);
                // destIndex is a local copy, so the caller's index does not move and the caller
                // must add 8 * count itself.
                destIndex += 8;
            }
        }

        /// <summary>
        /// Converts the specified values to bytes, in the same order as the specified array
        /// </summary>
        /// <param name="values"> An array of values to swap to bytes. </param>
        /// <param name="sourceIndex"> Zero-based index of the source array. </param>
        /// <param name="count"> number of bytes </param>
        /// <param name="bytes"> An array of bytes to store the result in. </param>
        /// <param name="destIndex"> Zero-based index of the destination array. </param>
        /// <param name="endian"> The endianness of the source items. </param>
        public static void ToBytes(long[] values, long sourceIndex, long count, ref byte[] bytes, long destIndex, Endian endian)
        {
            // The layout matches the ulong overload at 8 bytes per value, e.g. count 2 at
            // destIndex 4 fills bytes 4 to 19.
            for (int ix = 0; ix < count; ix++)
            {
                EndianHelper.ToBytes(values[sourceIndex + ix], ref bytes, destIndex, endian);
                destIndex += 8;
            }
        }

        /// <summary>
        /// Converts the specified values to bytes, in the same order as the specified array
        /// </summary>
        /// <param name="values"> An array of values to swap to bytes. </param>
        /// <param name="sourceIndex"> Zero-based index of the source array. </param>
        /// <param name="count"> number of source items. </param>
        /// <param name="bytes"> An array of bytes to store the result in. </param>
        /// <param name="destIndex"> Zero-based index of the destination array. </param>
        /// <param name="endian"> The endianness of the source items. </param>
        public static void ToBytes(uint[] values, long sourceIndex, long count, ref byte[] bytes, int destIndex, Endian endian)
        {
            // Each value takes 4 bytes, so bytes must hold destIndex + 4 * count; e.g. count 3 at
            // destIndex 10 fills bytes 10 to 21.
            for (int ix = 0; ix < count; ix++)
            {
                EndianHelper.ToBytes(values[sourceIndex + ix], ref bytes, destIndex, endian);
                destIndex += 4;
            }
        }

        /// <summary>
        /// Converts the specified values to bytes, in the same order as the specified array
        /// </summary>
        /// <param name="values"> An array of values to swap to bytes. </param>
        /// <param name="sourceIndex"> Zero-based index of the source array. </param>
        /// <param name="count"> number of bytes </param>
        /// <param name="bytes"> An array of bytes to store the result in. </param>
        /// <param name="destIndex"> Zero-based index of the destination array. </param>
        /// <param name="endian"> The endianness of the source items. </param>
        public static void ToBytes(int[] values, long sourceIndex, long count, ref byte[] bytes, long destIndex, Endian endian)
        {
            // Each value takes 4 bytes, and a negative int is written as its two's-complement
            // bits, e.g. -1 gives FF FF FF FF.
            for (int ix = 0; ix < count; ix++)
            {
                EndianHelper.ToBytes(values[sourceIndex + ix], ref bytes, destIndex, endian);
                destIndex += 4;
            }
        }

        /// <summary>  Converts the specified values to bytes, in the same order as the specified array. </summary>
        /// <param name="values"> An array of values to swap to bytes. </param>
        /// <param name="sourceIndex"> Zero-based index of the source array. </param>
        /// <param name="count"> Number of source items. </param>
        /// <param name="bytes"> An array of bytes to store the result in. </param>
        /// <param name="destIndex"> Zero-based index of the destination array. </param>
        /// <param name="endian"> The endianness of the source items. </param>
        public static void ToBytes(ushort[] values, long sourceIndex, long count, ref byte[] bytes, long destIndex, Endian endian)
        {
            // Each value takes 2 bytes, so bytes must hold destIndex + 2 * count.
            for (int ix = 0; ix < count; ix++)
            {
                EndianHelper.ToBytes(values[sourceIndex + ix], ref bytes, destIndex, endian);
                destIndex += 2;
            }
        }

        /// <summary>  Converts the specified values to bytes, in the same order as the specified array. </summary>
        /// <param name="values"> An array of values to swap to bytes. </param>
        /// <param name="sourceIndex"> Zero-based index of the source array. </param>
        /// <param name="count"> Number of source items. </param>
        /// <param name="bytes"> An array of bytes to store the result in. </param>
        /// <param name="destIndex"> Zero-based index of the destination array. </param>
        /// <param name="endian"> The endianness of the source items. </param>
        public static void ToBytes(short[] values, long sourceIndex, long count, ref byte[] bytes, long destIndex, Endian endian)
        {
            // Each value takes 2 bytes; -2 is written as FF FE big-endian or FE FF little-endian.
            for (int ix = 0; ix < count; ix++)
            {
                EndianHelper.ToBytes(values[sourceIndex + ix], ref bytes, destIndex, endian);
                destIndex += 2;
            }
        }

        /// <summary>
        /// Converts the specified values to bytes, in the same order as the specified array. For 1 byte, nothing to do
        /// since big and little endian machines both index from the left
        /// </summary>
        /// <param name="values"> An array of values to swap to bytes. </param>
        /// <param name="sourceIndex"> Zero-based index of the source array. </param>
        /// <param name="count"> Number of source bytes. </param>
        /// <param name="bytes"> An array of bytes to store the result in. </param>
        /// <param name="destIndex"> Zero-based index of the destination array. </param>
        public static void ToBytes(sbyte[] values, long sourceIndex, long count, ref byte[] bytes, long destIndex)
        {
            // The cast keeps the bit pattern, so -1 is stored as 0xFF. With one byte per value
            // there is no byte order to apply.
            for (var index = 0; index < count; index++)
            {
                bytes[destIndex] = (byte)values[sourceIndex + index];
                destIndex++;
            }
        }

        /// <summary>
        /// Writes exactly 8 bytes, at destIndex through destIndex + 7. Only Endian.Big gives
        /// most-significant-first; every other value is treated as little-endian. For example,
        /// 0x0102030405060708 writes 01 02 03 04 05 06 07 08 for Big and 08 07 06 05 04 03 02 01
        /// otherwise.
        /// </summary>
        public static void ToBytes(ulong value, ref byte[] bytes, long destIndex, Endian endian)
        {
            if (endian == Endian.Big)
            {
                // The byte cast keeps only the low 8 bits of each shifted value, so no mask is
                // needed.
                bytes[destIndex++] = (byte)(value >> 56);
                bytes[destIndex++] = (byte)(value >> 48);
                bytes[destIndex++] = (byte)(value >> 40);
                bytes[destIndex++] = (byte)(value >> 32);
                bytes[destIndex++] = (byte)(value >> 24);
                bytes[destIndex++] = (byte)(value >> 16);
                bytes[destIndex++] = (byte)(value >> 8);
                bytes[destIndex] = (byte)(value & 0xff);
            }
            else
            {
                bytes[destIndex++] = (byte)(value & 0xff);
                bytes[destIndex++] = (byte)(value >> 8);
                bytes[destIndex++] = (byte)(value >> 16);
                bytes[destIndex++] = (byte)(value >> 24);
                bytes[destIndex++] = (byte)(value >> 32);
                bytes[destIndex++] = (byte)(value >> 40);
                bytes[destIndex++] = (byte)(value >> 48);
                bytes[destIndex] = (byte)(value >> 56);
            }
        } 
        
        /// <summary>
        /// The cast reinterprets the two's-complement bits, so -1 writes eight 0xFF bytes in either
        /// order.
        /// </summary>
        public static void ToBytes(long value, ref byte[] bytes, long destIndex, Endian endian)
        {
            ToBytes((ulong)value, ref bytes, destIndex, endian);
        }

        /// <summary>
        /// Writes 4 bytes; 0x01020304 gives 01 02 03 04 for Big and 04 03 02 01 otherwise.
        /// </summary>
        public static void ToBytes(uint value, ref byte[] bytes, long destIndex, Endian endian)
        {
            if (endian == Endian.Big)
            {
                bytes[destIndex++] = (byte)(value >> 24);
                bytes[destIndex++] = (byte)(value >> 16);
                bytes[destIndex++] = (byte)(value >> 8);
                bytes[destIndex] = (byte)(value & 0xff);
            }
            else
            {
                bytes[destIndex++] = (byte)(value & 0xff);
                bytes[destIndex++] = (byte)(value >> 8);
                bytes[destIndex++] = (byte)(value >> 16);
                bytes[destIndex] = (byte)(value >> 24);
            }
        }

        /// <summary>
        /// The cast reinterprets the bits, so -2 writes FE FF FF FF little-endian.
        /// </summary>
        public static void ToBytes(int value, ref byte[] bytes, long destIndex, Endian endian)
        {
            ToBytes((uint)value, ref bytes, destIndex, endian);
        }

        /// <summary>
        /// Writes 2 bytes; 0x1234 gives 12 34 for Big and 34 12 otherwise.
        /// </summary>
        public static void ToBytes(ushort value, ref byte[] bytes, long destIndex, Endian endian)
        {
            if (endian == Endian.Big)
            {
                bytes[destIndex++] = (byte)(value >> 8);
                bytes[destIndex] = (byte)(value & 0xff);
            }
            else
            {
                bytes[destIndex++] = (byte)(value & 0xff);
                bytes[destIndex] = (byte)(value >> 8);
            }
        }

        /// <summary>
        /// The cast reinterprets the bits, so -1 writes FF FF in either order.
        /// </summary>
        public static void ToBytes(short value, ref byte[] bytes, long destIndex, Endian endian)
        {
            ToBytes((ushort)value, ref bytes, destIndex, endian);
        }

        public static sbyte[] BytesToSBytes(byte[] bytes)
        {
            return BytesToSBytes(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Copies count bytes starting at sourceIndex, reinterpreting each one, so 0x80 to 0xFF
        /// become -128 to -1. A negative count makes the array allocation throw OverflowException,
        /// and reading past the end throws IndexOutOfRangeException.
        /// </summary>
        public static sbyte[] BytesToSBytes(byte[] bytes, long sourceIndex, long count)
        {
            var values = new sbyte[count];
            for (var ix = 0; ix < count; ix++)
            {
                values[ix] = (sbyte)bytes[sourceIndex];
                sourceIndex++;
            }

            return values;
        }

        /// <summary>
        /// Integer division drops a trailing odd byte, e.g. 5 bytes yield 2 values. An empty array
        /// yields an empty result.
        /// </summary>
        public static ushort[] BytesToUShorts(byte[] bytes, Endian endian)
        {
            return BytesToUShorts(bytes, 0, bytes.Length / 2, endian);
        }

        /// <summary>
        /// Each value reads 2 bytes, so bytes must hold sourceIndex + 2 * count.
        /// </summary>
        public static ushort[] BytesToUShorts(byte[] bytes, long sourceIndex, long count, Endian endian)
        {
            var values = new ushort[count];

            for (int i = 0; i < count; i++)
            {
                values[i] = BytesToUShort(bytes, sourceIndex, endian);
                sourceIndex += 2;
            }

            return values;
        }

        public static short[] BytesToShorts(byte[] bytes, Endian endian)
        {
            return BytesToShorts(bytes, 0, bytes.Length / 2, endian);
        }

        public static short[] BytesToShorts(byte[] bytes, long sourceIndex, long count, Endian endian)
        {
            var values = new short[count];

            for (int i = 0; i < count; i++)
            {
                values[i] = BytesToShort(bytes, sourceIndex, endian);
                sourceIndex += 2;
            }

            return values;
        }

        /// <summary>
        /// Any bytes past the last whole group of 4 are ignored, e.g. 10 bytes yield 2 values.
        /// </summary>
        public static uint[] BytesToUInts(byte[] bytes, Endian endian)
        {
            return BytesToUInts(bytes, 0, bytes.Length / 4, endian);
        }

        public static uint[] BytesToUInts(byte[] bytes, long sourceIndex, long count, Endian endian)
        {
            var values = new uint[count];

            for (int i = 0; i < count; i++)
            {
                values[i] = BytesToUInt(bytes, sourceIndex, endian);
                sourceIndex += 4;
            }

            return values;
        }

        public static int[] BytesToInts(byte[] bytes, Endian endian)
        {
            return BytesToInts(bytes, 0, bytes.Length / 4, endian);
        }

        public static int[] BytesToInts(byte[] bytes, long sourceIndex, long count, Endian endian)
        {
            var values = new int[count];

            for (int i = 0; i < count; i++)
            {
                values[i] = BytesToInt(bytes, sourceIndex, endian);
                sourceIndex += 4;
            }

            return values;
        }

        /// <summary>
        /// Any bytes past the last whole group of 8 are ignored, e.g. 20 bytes yield 2 values.
        /// </summary>
        public static ulong[] BytesToULongs(byte[] bytes, Endian endian)
        {
            return BytesToULongs(bytes, 0, bytes.Length / 8, endian);
        }

        public static ulong[] BytesToULongs(byte[] bytes, long sourceIndex, long count, Endian endian)
        {
            var values = new ulong[count];

            for (int i = 0; i < count; i++)
            {
                values[i] = BytesToULong(bytes, sourceIndex, endian);
                sourceIndex += 8;
            }

            return values;
        }

        public static long[] BytesToLongs(byte[] bytes, Endian endian)
        {
            return BytesToLongs(bytes, 0, bytes.Length / 8, endian);
        }

        public static long[] BytesToLongs(byte[] bytes, long sourceIndex, long count, Endian endian)
        {
            long[] values = new long[count];

            for (int i = 0; i < count; i++)
            {
                values[i] = BytesToLong(bytes, sourceIndex, endian);
                sourceIndex += 8;
            }

            return values;
        }

        public static float[] BytesToFloats(byte[] bytes, Endian endian)
        {
            return BytesToFloats(bytes, 0, bytes.Length / 4, endian);
        }

        public static float[] BytesToFloats(byte[] bytes, long sourceIndex, long count, Endian endian)
        {
            // The raw bits are read as uints first and then reinterpreted as floats, so 3F 80 00
            // 00 read big-endian gives 1.0f.
            var values = BytesToUInts(bytes, sourceIndex, count, endian);
            return values.Select(value => BitConverter.ToSingle(BitConverter.GetBytes(value), 0)).ToArray();
        }

        public static double[] BytesToDoubles(byte[] bytes, Endian endian)
        {
            return BytesToDoubles(bytes, 0, bytes.Length / 8, endian);
        }

        public static double[] BytesToDoubles(byte[] bytes, long sourceIndex, long count, Endian endian)
        {
            // The same applies to doubles: 3F F0 00 00 00 00 00 00 read big-endian gives 1.0.
            var values = BytesToULongs(bytes, sourceIndex, count, endian);
            return values.Select(value => BitConverter.ToDouble(BitConverter.GetBytes(value), 0)).ToArray();
        }

        public static ushort BytesToUShort(byte[] bytes, long sourceIndex, Endian endian)
        {
            // Big takes the first byte as the high byte: {0x12, 0x34} gives 0x1234 (4660) for Big
            // and 0x3412 (13330) otherwise.
            return endian == Endian.Big ? (ushort)((bytes[sourceIndex]*256) + bytes[sourceIndex + 1]) : (ushort)((bytes[sourceIndex + 1]*256) + bytes[sourceIndex]);
        }

        public static short BytesToShort(byte[] bytes, long sourceIndex, Endian endian)
        {
            // The sum ranges from 0 to 65535, and the cast to short wraps the upper half to
            // negatives. For example, FF FE read as Big gives 0xFFFE, which is -2.
            return endian == Endian.Big ? (short)((bytes[sourceIndex]*256) + bytes[sourceIndex + 1]) : (short)((bytes[sourceIndex + 1]*256) + bytes[sourceIndex]);
        }

        public static uint BytesToUInt(byte[] bytes, long sourceIndex, Endian endian)
        {
            // Bytes are promoted to int, so a top byte of 0x80 or more shifted by 24 makes a
            // negative int, and the uint cast restores the bits. The shifted parts never overlap,
            // so adding them equals OR-ing them: {0x80, 0, 0, 1} read as Big gives 0x80000001.
            return endian == Endian.Big ? (uint)((bytes[sourceIndex] << 24) + (bytes[sourceIndex + 1] << 16) + (bytes[sourceIndex + 2] << 8) + bytes[sourceIndex + 3]) : (uint)((bytes[sourceIndex + 3] << 24) + (bytes[sourceIndex + 2] << 16) + (bytes[sourceIndex + 1] << 8) + bytes[sourceIndex]);
        }

        public static int BytesToInt(byte[] bytes, long sourceIndex, Endian endian)
        {
            // A top byte of 0x80 or more yields a negative result, e.g. FF FF FF FE read as Big
            // gives -2.
            return endian == Endian.Big ? ((bytes[sourceIndex] << 24) + (bytes[sourceIndex + 1] << 16) + (bytes[sourceIndex + 2] << 8) + bytes[sourceIndex + 3]) : ((bytes[sourceIndex + 3] << 24) + (bytes[sourceIndex + 2] << 16) + (bytes[sourceIndex + 1] << 8) + bytes[sourceIndex]);
        }

        public static ulong BytesToULong(byte[] bytes, long sourceIndex, Endian endian)
        {
            // Each byte is widened to ulong before shifting. An int shift count is masked to 5
            // bits, so shifting an int by 56 would actually shift it by 24.
            return endian == Endian.Big ? (((ulong)bytes[sourceIndex] << 56) + ((ulong)bytes[sourceIndex + 1] << 48) + ((ulong)bytes[sourceIndex + 2] << 40) + ((ulong)bytes[sourceIndex + 3] << 32) + ((ulong)bytes[sourceIndex + 4] << 24) + ((ulong)bytes[sourceIndex + 5] << 16) + ((ulong)bytes[sourceIndex + 6] << 8) + bytes[sourceIndex + 7]) : (((ulong)bytes[sourceIndex + 7] << 56) + ((ulong)bytes[sourceIndex + 6] << 48) + ((ulong)bytes[sourceIndex + 5] << 40) + ((ulong)bytes[sourceIndex + 4] << 32) + ((ulong)bytes[sourceIndex + 3] << 24) + ((ulong)bytes[sourceIndex + 2] << 16) + ((ulong)bytes[sourceIndex + 1] << 8) + bytes[sourceIndex]);
        }

        public static long BytesToLong(byte[] bytes, long sourceIndex, Endian endian)
        {
            // A top byte of 0x80 or more lands in the sign bit and gives a negative long. The
            // parts never overlap, so no carries occur.
            return endian == Endian.Big ? (((long)bytes[sourceIndex] << 56) + ((long)bytes[sourceIndex + 1] << 48) + ((long)bytes[sourceIndex + 2] << 40) + ((long)bytes[sourceIndex + 3] << 32) + ((long)bytes[sourceIndex + 4] << 24) + ((long)bytes[sourceIndex + 5] << 16) + ((long)bytes[sourceIndex + 6] << 8) + bytes[sourceIndex + 7]) : (((long)bytes[sourceIndex + 7] << 56) + ((long)bytes[sourceIndex + 6] << 48) + ((long)bytes[sourceIndex + 5] << 40) + ((long)bytes[sourceIndex + 4] << 32) + ((long)bytes[sourceIndex + 3] << 24) + ((long)bytes[sourceIndex + 2] << 16) + ((long)bytes[sourceIndex + 1] << 8) + bytes[sourceIndex]);
        }
    }
}
