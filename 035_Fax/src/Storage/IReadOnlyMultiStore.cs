/*
 * Declares reading items keyed by TId: enumerate or load by an optional predicate, load with a ref
 * long usn, or load and try-load a single item by id.
 */
using System;
using System.Collections.Generic;

namespace Fax.Storage
{
    public interface IReadOnlyMultiStore<out TItem, in TId> where TItem : IHasId<TId>
    {
        IEnumerable<TItem> Enumerate(Func<TItem, bool> predicate = null);
        IEnumerable<TItem> Load(Func<TItem, bool> predicate = null);
        IEnumerable<TItem> Load(ref long usn, Func<TItem, bool> predicate = null);
        TItem Load(TId id);
        TItem TryLoad(TId id);
    }
}
