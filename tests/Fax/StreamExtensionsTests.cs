/*
 * Checks that GetChunks still yields every byte, in order, when the stream returns at most one
 * byte per Read call.
 */
using System.IO;
using System.Linq;
using Fax.IO;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// StreamExtensions.GetChunks on a stream that returns fewer bytes per Read than asked for.
    /// </summary>
    public class StreamExtensionsTests
    {
        class TrickleStream : MemoryStream
        {
            public TrickleStream(byte[] data) : base(data) { }
            /// <summary>
            /// Returns one byte per call, or 0 when asked for none, so any chunk longer than one
            /// byte needs repeated reads.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, count > 0 ? 1 : 0); }
        }

        [Fact]
        public void ChunksHoldEveryByteOfAShortReadingStream()
        {
            var data = Enumerable.Range(1, 10).Select(i => (byte)i).ToArray();
            // Only the concatenation of the chunks is compared below, so their sizes don't matter.
            var chunks = new TrickleStream(data).GetChunks(4).Select(chunk => chunk.ToArray()).ToList();
            Assert.Equal(data, chunks.SelectMany(chunk => chunk).ToArray());
        }
    }
}
