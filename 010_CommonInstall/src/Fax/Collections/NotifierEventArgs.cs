/*
 * Wraps one item of any type as event data, fixed when constructed.
 */
using System;

namespace Fax.Collections
{
    public class NotifierEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        private T item;

        public NotifierEventArgs(T item)
        {
            this.item = item;
        }

        public T Item
        {
            get { return item; }
        }
    }
}
