/*
 * Holds disposables in a list and disposes them with one call, so a group of resources can be
 * released together. The generic form keeps the element type.
 */
namespace Fax.Collections
{
    using System;
    using System.Collections.Generic;

    public class BatchDisposer : List<IDisposable>, IDisposable
    {
        public BatchDisposer()
        {
        }

        /// <summary>
        /// Copies the given sequence into the list when the object is built.
        /// </summary>
        public BatchDisposer(IEnumerable<IDisposable> disposables)
            : base(disposables)
        {
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Calls Dispose on each item in list order and leaves the list itself unchanged.
        /// </summary>
        public void Dispose()
        {
            foreach (IDisposable disposable in this)
            {
                disposable.Dispose();
            }
        }

        #endregion
    }

    public class BatchDisposer<TDisposable> : List<TDisposable>, IDisposable
        where TDisposable : IDisposable
    {
        public BatchDisposer()
        {
        }

        public BatchDisposer(IEnumerable<TDisposable> disposables)
            : base(disposables)
        {
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Same loop as the non-generic class. The IDisposable constraint lets Dispose be called
        /// through TDisposable directly.
        /// </summary>
        public void Dispose()
        {
            foreach (TDisposable disposable in this)
            {
                disposable.Dispose();
            }
        }

        #endregion
    }
}
