/*
 * A single Get method that returns an AppCoreInfo and takes no input.
 */
namespace Fax.Applications
{
    public interface IAppCoreInfoProvider
    {
        AppCoreInfo Get();
    }
}
