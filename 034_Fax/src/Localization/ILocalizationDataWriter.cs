/*
 * Declares writes to localization records: put a single value, a record or a batch, remove by pool
 * and key, clear, and a separate CommitChanges call.
 */
namespace Fax.Localization
{
    using System.Collections.Generic;

    public interface ILocalizationDataWriter
    {
        void Put(string pool, string key, string language, string value);
        void Put(ILocalizationData data);
        void Put(IEnumerable<ILocalizationData> collection);
        void Remove(string pool, string key);
        void Clear();
        void CommitChanges();
    }
}
