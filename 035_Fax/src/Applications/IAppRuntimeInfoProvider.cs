/*
 * Declares a source that derives an AppRuntimeInfo from a given AppCoreInfo.
 */
namespace Fax.Applications
{
    public interface IAppRuntimeInfoProvider
    {
        AppRuntimeInfo Get(AppCoreInfo coreInfo);
    }
}
