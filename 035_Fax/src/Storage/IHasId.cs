/*
 * Declares a covariant Id property for items in the stores.
 */
namespace Fax.Storage
{
    public interface IHasId<out T>
    {
        T Id { get; }
    }
}
