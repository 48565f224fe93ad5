namespace Fax.Collections
{

    /// <summary>
    /// Declares the members that declaring classes may use 
    /// to raise the associated INotifier{T} events.
    /// </summary>
    /// <seealso cref="INotifier{T}"/>
    public interface INotifyee<T> : INotifier<T>
    {
        /// <summary>
        /// Fires immediately before the inserted item becomes available.
        /// </summary>
        void FireAdding(NotifierEventArgs<T> e);

        /// <summary>
        /// Fires immediately after the inserted item becomes available.
        /// </summary>
        void FireAdded(NotifierEventArgs<T> e);

        /// <summary>
        /// Fires immediately before the removed item is no longer available.
        /// </summary>
        void FireRemoving(NotifierCancelableEventArgs<T> e);

        /// <summary>
        /// Fires immediately after the removed item is no longer available.
        /// </summary>
        void FireRemoved(NotifierEventArgs<T> e);
    }
}
