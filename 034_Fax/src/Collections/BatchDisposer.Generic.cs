using System;
using System.Collections.Generic;

namespace Fax.Collections
{
    /// <summary>
    /// A collection of <see cref="IDisposable"/> items that can be disposed at once.
    /// <para>The collection is useful in scenarios where it is too complex or inconvenient to
    /// implement disposable pattern. Instead of deriving from the disposable object, the object
    /// may create a <see cref="BatchDisposer"/> and uses it to store the objects that need
    /// to be disposed. When the object gets disposed, the <see cref="Dispose"/> method of
    /// this collection can be used to dispose the stored objects.</para>
    /// </summary>
    public class BatchDisposer<TDisposable> : List<TDisposable>, IDisposable
        where TDisposable : IDisposable
    {
        /// <summary>
        /// Create an empty batch disposer.
        /// </summary>
        public BatchDisposer()
            : base()
        {
        }

        /// <summary>
        /// Crate a batch disposer that includes the specified items.
        /// </summary>
        public BatchDisposer(IEnumerable<TDisposable> disposables)
            : base(disposables)
        {
        }

        /// <summary>
        /// Dispose the items in this collection.
        /// </summary>
        public void Dispose()
        {
            // Same order and exception rules as the non-generic version. The list is not cleared,
            // so disposing twice repeats every call. For a struct TDisposable the call runs on the
            // copy foreach yields.
            foreach (var disposable in this)
                disposable.Dispose();
        }
    }
}
