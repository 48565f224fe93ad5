/*
 * Extends the read-only multi-store with saving one or many items and deleting by id or by an
 * optional predicate, which returns an Int32.
 */
using System;
using System.Collections.Generic;

namespace Fax.Storage
{
    public interface IMultiStore<TItem, in TId> : IReadOnlyMultiStore<TItem, TId> where TItem : IHasId<TId>
    {
        void Save(TItem item);
        void Save(IEnumerable<TItem> items);
        Int32 Delete(Func<TItem, bool> predicate = null);
        void Delete(TId id);
        Boolean TryDelete(TId id);
    }
}
