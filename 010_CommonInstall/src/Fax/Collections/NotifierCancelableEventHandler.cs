/*
 * The handler shape for the cancelable Removing notifier event, taking the sender and
 * NotifierCancelableEventArgs.
 */
namespace Fax.Collections
{
    public delegate void NotifierCancelableEventHandler<T>(object sender, NotifierCancelableEventArgs<T> e);
}
