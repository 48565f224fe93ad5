/*
 * Maps single-byte entry values one to one onto raw bytes, so the endianness argument has no
 * effect on the result.
 */
using System.Collections.Generic;
using System.Linq;
using Fax.IO;

namespace Fax.Imaging.Tiff
{
   public class TiffByteEntry : TiffDirectoryEntry<byte>
   {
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
