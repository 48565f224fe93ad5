/*
 * The handler shape for the Adding, Added and Removed notifier events, taking the sender and
 * NotifierEventArgs.
 */
namespace Fax.Collections
{
    public delegate void NotifierEventHandler<T>(object sender, NotifierEventArgs<T> e);
}
