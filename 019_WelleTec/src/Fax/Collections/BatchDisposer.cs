using System;
using System.Collections.Generic;

namespace Fax.Collections
{
    /// <summary>
    /// Used to track multiple disposable objects to dispose as a group.
    /// </summary>
    /// <seealso cref="System.Collections.Generic.List{IDisposable}" />
    /// <seealso cref="System.IDisposable" />
    public class BatchDisposer : List<IDisposable>, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BatchDisposer"/> class.
        /// </summary>
        public BatchDisposer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchDisposer"/> class that
        /// contains elements copied from the specified collection and has sufficient capacity
        /// to accommodate the number of elements copied.
        /// </summary>
        /// <param name="disposables">The disposables.</param>
        public BatchDisposer(IEnumerable<IDisposable> disposables)
            : base(disposables)
        {
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Disposes in list order. The first Dispose that throws ends the loop and the
            // exception propagates. Entries stay in the list, so a second Dispose call disposes
            // each entry again.
            foreach (var d in this)
            {
                d.Dispose();
            }
        }
    }

    /// <summary>
    /// Used to track multiple disposable objects to dispose as a group.
    /// </summary>
    /// <seealso cref="System.Collections.Generic.List{IDisposable}" />
    /// <seealso cref="System.IDisposable" />
    public class BatchDisposer<TDisposable> : List<TDisposable>, IDisposable
        where TDisposable : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BatchDisposer"/> class.
        /// </summary>
        public BatchDisposer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchDisposer"/> class that
        /// contains elements copied from the specified collection and has sufficient capacity
        /// to accommodate the number of elements copied.
        /// </summary>
        /// <param name="disposables">The disposables.</param>
        public BatchDisposer(IEnumerable<TDisposable> disposables)
            : base(disposables)
        {
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Same order and failure rule as the non-generic version: list order, the first
            // exception ends the loop, and entries are kept so a later call disposes them again.
            foreach (var d in this)
            {
                d.Dispose();
            }
        }
    }
}
