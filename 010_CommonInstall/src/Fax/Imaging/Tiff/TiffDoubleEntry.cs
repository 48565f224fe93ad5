/*
 * Holds an entry of double-precision values, converting to and from bytes through EndianHelper in
 * the file's byte order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fax.IO;

namespace Fax.Imaging.Tiff
{
   public class TiffDoubleEntry : TiffDirectoryEntry<double>
   {
      protected override bool AreSame(double a, double b)
      {
         // Uses exact equality, so a NaN default never counts as matching.
         return a == b;
      }

      protected override List<double> BytesToValues(byte[] bytes, Endian endianess)
      {
         return EndianHelper.BytesToDoubles(bytes, endianess).ToList();
      }

      protected override byte[] ValuesToBytes(IList<double> values, Endian endianess)
      {
         // The buffer is sized at count times BytesPerValue and filled from index 0.
         var bytes = new byte[values.Count * BytesPerValue];
         EndianHelper.ToBytes(values.ToArray(), 0, values.Count, ref bytes, 0, endianess);
         return bytes;
      }
   }
}
