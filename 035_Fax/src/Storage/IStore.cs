/*
 * Declares load, save, delete and existence checks for one stored item.
 */
using System;

namespace Fax.Storage
{
    public interface IStore<TItem>
    {
        TItem Load();
        TItem TryLoad();
        void Save(TItem item);
        void Delete();
        Boolean TryDelete();
        Boolean Exists();
    }
}
