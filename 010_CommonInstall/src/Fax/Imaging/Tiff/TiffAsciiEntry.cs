/*
 * Holds an ASCII directory entry as a list of strings, each of which ends in a zero byte in the
 * file. Reading splits the raw bytes at every zero, and writing adds a zero after each string and
 * pads the result to an even length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fax.IO;

namespace Fax.Imaging.Tiff
{
   public class TiffAsciiEntry : TiffDirectoryEntry<string>
      {
      protected override bool AreSame(string a, string b)
      {
         return a.Equals(b);
      }

      protected override uint GetValueCount()
      {
         if (this.Values == null) {
            return 0;
         }

         // The count is in bytes and includes each terminator, so {"AB", "C"} gives 3 + 2 = 5.
         return (uint)this.Values.Sum(x => x.Length + 1);
      }

      protected override List<string> BytesToValues(byte[] bytes, Endian endianess)
      {
         var values = new List<string>();

         int start = 0;

         // Any bytes after the last zero never reach a split, so they are not turned into a value.
         for (int i = 0; i < bytes.Length; i++) {
            if (bytes[i] == 0) {
               int length = i - start;
               string value = length > 0 ? Encoding.ASCII.GetString(bytes, start, length) : "";
               values.Add(value);
               start = i + 1;
            }
         }

         return values;
      }

      protected override byte[] ValuesToBytes(System.Collections.Generic.IList<string> values, Endian endianess)
      {
         var bytes = new System.Collections.Generic.List<byte>();

         foreach (var value in values) {
            bytes.AddRange(Encoding.ASCII.GetBytes(value));
            bytes.Add(0);
         }

         // One more zero is added when the total is odd, so {"AB"} becomes A, B, 0, 0.
         if ((bytes.Count & 1) == 1) {
            bytes.Add(0);
         }

         return bytes.ToArray();
      }
   }
}
