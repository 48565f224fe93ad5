namespace Fax.Collections
{
    using System;


    /// <summary>
    /// Defines a generic ISparseListItem type
    /// </summary>
    public interface ISparseListItem<out T>
    {
        /// <summary>
        /// Gets the index of the described item in the referring list.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Gets the item at the associated index
        /// </summary>
        T Item { get; }
    }
}
