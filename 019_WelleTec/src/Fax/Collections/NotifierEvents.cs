/*
 * Event arguments carrying the item a notifier adds or removes, plus a cancelable variant whose
 * Cancel flag a handler sets to veto the change.
 */
using System;

namespace Fax.Collections
{
    public class NotifierEventArgs<T> : EventArgs
    {
        private T item;

        public NotifierEventArgs( T item )
        {
            this.item = item;
        }

        public T Item
        {
            get { return item; }
        }
    }

    public class NotifierCancelableEventArgs<T> : NotifierEventArgs<T>
    {
        private bool cancel;
        public NotifierCancelableEventArgs( T item )
            : base( item )
        {
        }

        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }
    }
}
