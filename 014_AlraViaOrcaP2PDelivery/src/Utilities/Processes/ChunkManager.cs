using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using AlraVia.Orca.P2PDelivery.Transmitter.Configuration;

namespace AlraVia.Orca.P2PDelivery.Utilities.Processes
{
    /// <summary>
    /// Reads a file in chunks of the configured size (ChunkedDataLengthInBytes), one per Next().
    /// </summary>
    public class ChunkManager
    {
        private readonly string _filePath;
        private long _position;

        public ChunkManager(string filePath)
        {
            _filePath = filePath;
            ChunkSize = ConfigurationReader.ReadTransmitConfiguration().ChunkedDataLengthInBytes;
        }

        public int ChunkSize { get; private set; }

        public byte[] CurrentChunk { get; private set; }

        /// <summary>The whole file, the input of the file hash sent at the end of a transmission.</summary>
        public byte[] FileHashChunk
        {
            get { return File.ReadAllBytes(_filePath); }
        }

        public bool Next()
        {
            using (var stream = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                stream.Position = _position;
                var buffer = new byte[ChunkSize];
                int read = stream.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                {
                    CurrentChunk = null;
                    return false;
                }
                Array.Resize(ref buffer, read);
                CurrentChunk = buffer;
                _position += read;
                return true;
            }
        }
    }

    /// <summary>
    /// Hashes that sender and receiver compare: the first hashLength bytes of the SHA-256 digest of the data.
    /// </summary>
    public class HashManager
    {
        public byte[] GenerateHash(byte[] data, int hashLength)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(data).Take(hashLength).ToArray();
        }

        public bool CompareHash(byte[] hash, byte[] otherHash)
        {
            return hash != null && otherHash != null && hash.SequenceEqual(otherHash);
        }
    }
}
