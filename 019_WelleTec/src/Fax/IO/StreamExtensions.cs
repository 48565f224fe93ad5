/*
 * Reads Length bytes from the stream in chunks of at most maxChunkSize, yielding the same array
 * for every full-size chunk, so a consumer must copy a chunk before asking for the next. Example:
 * Length 10 and maxChunkSize 4 give chunks of 4, 4 and 2, the last in a new array.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Fax.IO
{
   public static class StreamExtensions
   {
      public static IEnumerable<byte[]> GetChunks(this Stream stream, int maxChunkSize)
      {
         var buf = new byte[maxChunkSize];
         long lenToRead = stream.Length;
         while (lenToRead > 0)
         {
            var chunkLen = Math.Min(lenToRead, maxChunkSize);
            if (chunkLen != buf.Length)
            {
               buf = new byte[chunkLen];
            }
            int read = 0;
            while (read < chunkLen)
            {
               int n = stream.Read(buf, read, (int)chunkLen - read);
               if (n == 0)
               {
                  break;
               }
               read += n;
            }
            yield return buf;
            lenToRead -= chunkLen;
         }
      }
   }
}
