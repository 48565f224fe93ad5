namespace Fax.IO
{
    using System;

    /// <summary>
    /// Implementation of a stream wrapper which fires hookable events on close.
    /// </summary>
    public class HookableStream : StreamWrapper
    {
        /// <summary>Initializes a new instance of the FileHelper.HookableStream class. </summary>
        /// <param name="stream"> The stream. </param>
        public HookableStream(System.IO.Stream stream)
            : base(stream)
        {
        }

        /// <summary>
        /// Closes the current stream, raising events before and after the close operation.
        /// </summary>
        public override void Close()
        {
            // Closing fires while the inner stream is still open, so handlers can still flush or
            // read. If a Closing handler throws, the stream stays open. If the close throws,
            // Closed does not fire.
            this.OnClosing(new EventArgs());
            // Stream.Dispose() calls Close, so disposing this wrapper also raises both events, and
            // each Close call raises them again.
            base.Close();
            this.OnClosed(new EventArgs());
        }

        /// <summary> Event queue for all listeners interested in Closing events. </summary>
        public event EventHandler Closing;

        /// <summary> Event queue for all listeners interested in Closed events. </summary>
        public event EventHandler Closed;

        /// <summary> Raises the closing event. </summary>
        /// <param name="e"> Event information to send to registered event handlers. </param>
        protected virtual void OnClosing(EventArgs e)
        {
            // Copied to a local so a listener unsubscribing between the null check and the call
            // cannot cause a NullReferenceException.
            EventHandler handler = this.Closing;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary> Raises the closed event. </summary>
        /// <param name="e"> Event information to send to registered event handlers. </param>
        protected virtual void OnClosed(EventArgs e)
        {
            EventHandler handler = this.Closed;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    /// <summary>
    /// Stream wrapper.
    /// </summary>
    public abstract class StreamWrapper : System.IO.Stream
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StreamWrapper"/> class.
        /// </summary>
        /// <param name="stream">The stream.</param>
        protected StreamWrapper(System.IO.Stream stream)
        {
            // There is no null check; a null stream fails on the first member access.
            InnerStream = stream;
        }

        /// <summary>
        /// Gets or sets the inner stream.
        /// </summary>
        /// <value>The inner stream.</value>
        protected System.IO.Stream InnerStream { get; set; }

        /// <summary> Forces all data in the stream buffer to be written to the underlying device.</summary>
        public override void Flush()
        {
            this.InnerStream.Flush();
        }

        /// <summary>Sets the position within the current stream. </summary>
        /// <param name="offset"> A byte offset relative to the origin parameter. </param>
        /// <param name="origin"> A value of type System.IO.SeekOrigin indicating the reference
        /// point used to obtain the new position. </param>
        /// <returns> A long value containing the new position within the current stream. </returns>
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            // The position lives only in the inner stream, so seeking here also moves it for any
            // other user of that stream.
            return this.InnerStream.Seek(offset, origin);
        }

        /// <summary>Sets the length of the current stream. </summary>
        /// <param name="value"> The desired length of the current stream in bytes. </param>
        public override void SetLength(long value)
        {
            this.InnerStream.SetLength(value);
        }

        /// <summary>
        /// Reads a specified maximum number of bytes from the stream object into a byte block. 
        /// </summary>
        /// <param name="buffer"> An array of bytes that serves as the source of data to be written
        /// to the current stream. </param>
        /// <param name="offset"> The zero-based byte offset in buffer at which to begin reading. </param>
        /// <param name="count"> An integer indicating the maximum number of bytes to be read. </param>
        /// <returns>
        /// An integer indicating the actual number of bytes read. Zero (0) only if an attempt is made
        /// to read past the end of the stream.
        /// </returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // Returns exactly what the inner stream returns, including 0 at the end.
            return this.InnerStream.Read(buffer, offset, count);
        }

        /// <summary>
        /// Writes a specified number of bytes to the current stream from the given byte block and offset.
        /// </summary>
        /// <param name="buffer"> An array of bytes that serves as the source of data to be written to
        /// the current stream. </param>
        /// <param name="offset"> A zero-based byte offset in buffer from which to begin copying bytes to
        /// the current stream. </param>
        /// <param name="count"> An integer indicating the number of bytes to be written to the current
        /// stream. </param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            this.InnerStream.Write(buffer, offset, count);
        }

        /// <summary> Reads a byte from the stream. </summary>
        /// <returns> The integer value of the byte or -1 if at the end of the strem. </returns>
        public override int ReadByte()
        {
            return this.InnerStream.ReadByte();
        }

        /// <summary> Writes a value from the stream. </summary>
        /// <param name="value"> The byte to be written. </param>
        public override void WriteByte(byte value)
        {
            this.InnerStream.WriteByte(value);
        }

        /// <summary>
        /// When in derived classes and overridden gets a value indicating whether the current stream supports timing out.
        /// </summary>
        /// <value><c>true</c> if can timeout; otherwise, <c>false</c>.</value>
        public override bool CanTimeout
        {
            get
            {
                return this.InnerStream.CanTimeout;
            }
        }

        /// <summary> Closes the <code>InnerStream</code>. </summary>
        public override void Close()
        {
            // base.Close is not called, so neither Close nor Stream.Dispose() reaches
            // Dispose(bool); cleanup placed in Dispose(bool) does not run from those paths.
            this.InnerStream.Close();
        }

        /// <summary>Serves as a hash function for a particular type. </summary>
        /// <returns>
        /// A hash code for the current Object.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash comes from the inner stream, but Equals is not overridden, so two wrappers
            // over one stream share a hash without being equal.
            return this.InnerStream.GetHashCode();
        }

        /// <summary>Releases the unmanaged resources used by the FileHelper.StreamWrapper and optionally
        ///  releases the managed resources.</summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false 
        /// to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The disposing flag is ignored, so the inner stream is disposed even when disposing
            // is false.
            this.InnerStream.Dispose();
            base.Dispose(disposing);
        }

        /// <summary> Gets or sets the read timeout. </summary>
        /// <value> The read timeout. </value>
        public override int ReadTimeout
        {
            get
            {
                return this.InnerStream.ReadTimeout;
            }

            set
            {
                // Unsupported timeouts fail in the inner stream, not here.
                this.InnerStream.ReadTimeout = value;
            }
        }

        /// <summary> Gets or sets the write timeout. </summary>
        /// <value> The write timeout. </value>
        public override int WriteTimeout
        {
            get
            {
                return this.InnerStream.WriteTimeout;
            }

            set
            {
                this.InnerStream.WriteTimeout = value;
            }
        }

        /// <summary> When overridden in a derived class, gets a value indicating whether the current
        /// stream supports reading. </summary>
        /// <value><c>true</c> if the stream supports reading; otherwise, <c>false</c>.</value>
        /// <returns> True if stream supports reading, otherwise false. </returns>
        public override bool CanRead
        {
            get
            {
                return this.InnerStream.CanRead;
            }
        }

        /// <summary> When overridden in a derived class, gets a value indicating whether the
        /// current stream supports seeking.  </summary>
        /// <value><c>true</c> if the stream supports seeking; otherwise, <c>false</c>.</value>
        public override bool CanSeek
        {
            get
            {
                return this.InnerStream.CanSeek;
            }
        }

        /// <summary> When overridden in a derived class, gets a value indicating whether the
        /// current stream supports writing.</summary>
        /// <value><c>true</c> if the stream supports writing; otherwise, <c>false</c>.</value>
        /// <returns> True if stream supports writing, otherwise false.</returns>
        public override bool CanWrite
        {
            get
            {
                return this.InnerStream.CanWrite;
            }
        }

        /// <summary> When overridden in a derived class, gets the length in bytes of the stream. </summary>
        /// <value> A long that represents the length of the stream in bytes. </value>
        public override long Length
        {
            get
            {
                return this.InnerStream.Length;
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets or sets the position within the current stream.
        /// </summary>
        /// <value>The position.</value>
        /// <returns> The current position in the stream. </returns>
        public override long Position
        {
            get
            {
                return this.InnerStream.Position;
            }

            set
            {
                // Setting the position moves the inner stream directly; the wrapper keeps no state
                // of its own.
                this.InnerStream.Position = value;
            }
        }
    }
}
