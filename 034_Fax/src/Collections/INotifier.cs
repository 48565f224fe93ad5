/*
 * Declares generic add and remove notification events, where only Removing uses the cancelable
 * args type, plus the two handler delegates. INotifyee extends the same four events with one
 * public Fire method per event, each taking that event's args type.
 */
namespace Fax.Collections
{
    public delegate void NotifierEventHandler<T>(object sender, NotifierEventArgs<T> e);
    public delegate void NotifierCancelableEventHandler<T>(object sender, NotifierCancelableEventArgs<T> e);

    public interface INotifier<T>
    {
        event NotifierEventHandler<T> Adding;
        event NotifierEventHandler<T> Added;
        event NotifierCancelableEventHandler<T> Removing;
        event NotifierEventHandler<T> Removed;
    }

    public interface INotifyee<T> : INotifier<T>
    {
        void FireAdding(NotifierEventArgs<T> e);
        void FireAdded(NotifierEventArgs<T> e);
        void FireRemoving(NotifierCancelableEventArgs<T> e);
        void FireRemoved(NotifierEventArgs<T> e);
    }
}
