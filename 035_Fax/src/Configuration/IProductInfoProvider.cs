/*
 * Adds install-state checks and try-get folder lookups to the product provider.
 */
using System;

namespace Fax.Configuration
{
    public interface IProductInfoProvider : IConfigurationInfoProvider<IProductInfo>
    {
        String TryGetInstallFolder();
        String TryGetDataFolder();
        Boolean IsInstalled { get; }
    }
}
