/*
 * Carries one item of type T to notifier handlers. The cancelable subclass adds a read-write
 * Cancel flag, false by default, that handlers may set.
 */
using System;

namespace WelleTec.Tools.Collections
{
	public class NotifierEventArgs<T> : EventArgs
	{
		private T item;

		public NotifierEventArgs(T item)
		{
			this.item = item;
		}

		public T Item
		{
			get { return this.item; }
		}
	}

	public class NotifierCancelableEventArgs<T> : NotifierEventArgs<T>
	{
		private bool cancel;

		public NotifierCancelableEventArgs(T item) : base(item)
		{ }

		public bool Cancel
		{
			get { return this.cancel; }
			set { this.cancel = value; }
		}
	}
}
