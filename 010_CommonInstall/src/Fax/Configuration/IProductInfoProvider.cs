/*
 * Extends the IProductInfo info provider with install and data folder lookups and an IsInstalled
 * flag.
 */
namespace Fax.Configuration
{
    public interface IProductInfoProvider : IConfigurationInfoProvider<IProductInfo>
    {
        string TryGetInstallFolder();
        string TryGetDataFolder();

        bool IsInstalled { get; }
    }
}
