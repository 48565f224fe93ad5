/*
 * Declares a read-only pairing of an integer position with a covariant item.
 */
namespace Fax.Collections
{
    public interface ISparseListItem<out T>
    {
        int Index { get; }
        T Item { get; }
    }
}
