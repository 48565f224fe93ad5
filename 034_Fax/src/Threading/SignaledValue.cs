namespace Fax.Threading
{
    using System.Threading;

    /// <summary>Signaled generic value.</summary>
    /// <typeparam name="T">Type of value.</typeparam>
    public class SignaledValue<T>
    {
        /// <summary>Blob.</summary>
        private T payload;

        /// <summary>Event used to signale the value has changed.</summary>
        private readonly AutoResetEvent changedEvent = new AutoResetEvent(false);

        /// <summary>Sets the value.</summary>
        /// <param name="value">Value to set.</param>
        public void SetValue(T value)
        {
            this.payload = value;
            // Auto-reset means each Set releases only one GetValue call; values set twice before a
            // read leave only the last one.
            this.changedEvent.Set();
        }

        /// <summary>Gets the vaue.</summary>
        /// <returns>Value set.</returns>
        public T GetValue()
        {
            // Blocks until a value has been set since the previous read, including the first read.
            this.changedEvent.WaitOne();
            return this.payload;
        }
    }
}
