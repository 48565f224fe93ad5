using System;
using System.IO;

namespace Fax.IO
{
    /// <summary>
    /// A stream that will expose events when closed
    /// </summary>
    public class HookableStream : StreamWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HookableStream"/> class.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public HookableStream(Stream stream) : base(stream)
        {

        }
        /// <summary>
        /// Closes this stream and raises the <see cref="Closing"/> and <see cref="Closed"/> events before and after closing the stream respectively
        /// </summary>
        public override void Close()
        {
            // Raised while the inner stream is still open, so handlers can still flush or write.
            // If a handler throws, the stream stays open and Closed is not raised.
            OnClosing(new EventArgs());
            base.Close();
            // Raised only after base.Close returns, so handlers should not use the stream.
            OnClosed(new EventArgs());
        }
        /// <summary>
        /// An event raised before the stream is closed
        /// </summary>
        public event EventHandler Closing;
        /// <summary>
        /// Raises the <see cref="Closing"/> event
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> to submit with the event</param>
        protected virtual void OnClosing(EventArgs e)
        {
            // The local copy keeps an unsubscribe on another thread between the check and the call
            // from causing a null reference.
            var handler = Closing;
            if (handler != null) handler(this, e);
        }
        /// <summary>
        /// An event raised after the stream is closed
        /// </summary>
        public event EventHandler Closed;
        /// <summary>
        /// Raises the <see cref="Closed"/> event
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> to submit with the event</param>
        protected virtual void OnClosed(EventArgs e)
        {
            // Copied to a local for the same reason as in OnClosing.
            var handler = Closed;
            if (handler != null) handler(this, e);
        }        
    }
}
