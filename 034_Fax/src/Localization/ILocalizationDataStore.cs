namespace Fax.Localization
{
    using System.Collections.Generic;

    /// <summary>
    /// A store of localization data that can be read, listed and written.
    /// </summary>
    public interface ILocalizationDataStore : ILocalizationDataReader, ILocalizationDataWriter
    {
        IList<ILocalizationData> GetAll(IEnumerable<string> pools, IEnumerable<string> languages);
    }
}
