using System;

namespace WelleTec.Tools.Collections
{
    /// <summary>
    /// A custom EventArgs class for use with the Notifer Collection class.
    /// It merely passes a reference to the newly added item on throught the
    /// event, so it can be utilized by the event handler.
    /// </summary>
    public class NotifierEventArgs<T> : EventArgs
    {
        private T     item = default(T);
        public NotifierEventArgs(T item) 
        {
            // No null check, so handlers may receive a null item when T is a reference type.
            this.item  = item;
        }

        /// <summary>
        /// Getter only; the item stays fixed once these arguments are constructed.
        /// </summary>
        public T Item
        {
            get
            {
                return item;
            }
        }
    }
}
