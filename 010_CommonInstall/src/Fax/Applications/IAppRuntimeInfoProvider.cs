/*
 * Get builds an AppRuntimeInfo from a given AppCoreInfo, so the core info must be obtained first.
 */
namespace Fax.Applications
{
    public interface IAppRuntimeInfoProvider
    {
        AppRuntimeInfo Get(AppCoreInfo coreInfo);
    }
}
