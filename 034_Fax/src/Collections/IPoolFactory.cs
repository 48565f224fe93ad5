namespace Fax.Collections
{
    /// <summary>
    /// IPoolFactory is a factory interface for creating instance of a given item type. 
    /// Implemental classes might cache these objects as indivitual items or as a groups(depends
    /// of implemntaion type).
    /// </summary>
    /// <typeparam name="Item">the type of the item to provide</typeparam>
    public interface IPoolFactory<Item>
    {
        /// <summary>
        /// Each call yields an item; whether it is new or reused depends on the implementation.
        /// </summary>
        Item Create();
    }
}
