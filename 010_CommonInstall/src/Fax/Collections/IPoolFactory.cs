/*
 * A factory whose only method, Create, returns an Item of the pooled type.
 */
namespace Fax.Collections
{
    public interface IPoolFactory<Item>
    {
        Item Create();
    }
}
