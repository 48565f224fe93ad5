/*
 * Loads localization entries for the requested pools and languages from XML files in the Languages
 * folder under the product base folder. It returns a materialized list of the entries that are
 * LocalizationData.
 */
namespace GrapplerService
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Fax.Localization;

    using Grappler;

    using WelleTec.Tools.Configuration;

    public class GrappleResourceService : IGrappleResourceService
    {
        public IEnumerable<LocalizationData> LoadLocalization(string[] pools, string[] languages)
        {
            var baseFolder = ProductInfo.GetBaseFolder("");
            var xmlStore = new XmlLocalizationDataStore(Path.Combine(baseFolder, "Languages"), null);
            return xmlStore.GetAll(pools, languages).OfType<LocalizationData>().ToList();
        }
    }
}
