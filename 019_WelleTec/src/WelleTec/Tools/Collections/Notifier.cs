/*
 * Base classes that raise add and remove notifications for items of type T. Notifier<T> declares
 * four events and protected On methods that raise each one only when a handler is attached.
 * Removing is raised with the cancelable argument type and the other three with the plain type.
 * Notifiee<T> lets outside code raise the same events through the INotifyee<T> interface.
 */
using System.Runtime.CompilerServices;

namespace WelleTec.Tools.Collections
{
    public abstract class Notifier<T> : INotifier<T> {
        public event NotifierEventHandler<T> Adding;
        public event NotifierEventHandler<T> Added;
        public event NotifierCancelableEventHandler<T> Removing;
        public event NotifierEventHandler<T> Removed;

        protected virtual void OnAdding(NotifierEventArgs<T> e) {
            if (Adding != null)
                Adding(this, e);
        }

        protected virtual void OnAdded(NotifierEventArgs<T> e) {
            if (Added != null)
                Added(this, e);
        }

        protected virtual void OnRemoving(NotifierCancelableEventArgs<T> e) {
            if (Removing != null)
                Removing(this, e);
        }

        protected virtual void OnRemoved(NotifierEventArgs<T> e) {
            if (Removed != null)
                Removed(this, e);
        }

        protected Notifier() {
        }
    }

    /// <summary>
    /// Each explicit interface method forwards to the matching protected On method. The events can
    /// therefore be raised from outside only through an INotifyee&lt;T&gt; reference, not through
    /// the public members of the class.
    /// </summary>
    public abstract class Notifiee<T> : Notifier<T>, INotifyee<T> {
        void INotifyee<T>.FireAdding(NotifierEventArgs<T> e) {
            OnAdding(e);
        }

        void INotifyee<T>.FireAdded(NotifierEventArgs<T> e) {
            OnAdded(e);
        }

        void INotifyee<T>.FireRemoving(NotifierCancelableEventArgs<T> e) {
            OnRemoving(e);
        }

        void INotifyee<T>.FireRemoved(NotifierEventArgs<T> e) {
            OnRemoved(e);
        }

        protected Notifiee() {
        }
    }
}
