/*
 * Queries localized strings by pools, languages and key with paging, and reports a localization
 * issue together with its related resources.
 */
using System.Collections.Generic;

namespace Fax.WebApi.Connector
{
    public interface IResourceService
    {
        ResultSet<LocalizedStringResource> GetStrings(string[] pools, string[] languages, string key, Paging paging);

        void Report(LocalizationIssue issue, List<LocalizedStringResource> resources);
    }
}
