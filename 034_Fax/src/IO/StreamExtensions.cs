using System;
using System.Collections.Generic;
using System.IO;

namespace Fax.IO
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads from the stream's current position. The total is based on Length, so the position
        /// should be at the start. The same buffer is reused and overwritten between chunks, so
        /// callers must copy a chunk before asking for the next. The last chunk gets a smaller
        /// buffer. For example, 10 bytes with a chunk size of 4 gives 4, 4 and 2.
        /// </summary>
        public static IEnumerable<byte[]> GetChunks(this Stream stream, int maxChunkSize)
        {
            var buffer = new byte[maxChunkSize];
            var bytesRemaining = stream.Length;
            while (bytesRemaining > 0)
            {
                var chunkSize = Math.Min(bytesRemaining, maxChunkSize);
                if (chunkSize != buffer.Length)
                    buffer = new byte[chunkSize];

                // Read may return fewer bytes than asked for, so it is repeated until the chunk is
                // full or the stream ends.
                var read = 0;
                while (read < chunkSize)
                {
                    var n = stream.Read(buffer, read, (int)chunkSize - read);
                    if (n == 0)
                        break;
                    read += n;
                }

                yield return buffer;

                bytesRemaining -= chunkSize;
            }
        }
    }
}
