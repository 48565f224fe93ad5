namespace Fax.Collections
{
    /// <summary>
    /// Declares the event interfaces that are raised by an object that notifies other parties of an executing event.
    /// </summary>
    public interface INotifier<T>
    {
        /// <summary>
        /// The event that is raised immediately before the inserted item becomes available.
        /// </summary>
        event NotifierEventHandler<T> Adding;

        /// <summary>
        /// The event that is raised just after the inserted item becomes available.
        /// </summary>
        event NotifierEventHandler<T> Added;

        /// <summary>
        /// The event that is raised immediately before the removed item is no longer available.
        /// </summary>
        event NotifierCancelableEventHandler<T> Removing;

        /// <summary>
        /// The event that is raised just after the removed item is no longer available.
        /// </summary>
        event NotifierEventHandler<T> Removed;
    }
}
