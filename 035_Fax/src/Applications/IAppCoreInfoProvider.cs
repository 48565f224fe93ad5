/*
 * Declares a parameterless source that returns an AppCoreInfo value.
 */
using System.ComponentModel.Composition;

namespace Fax.Applications
{
    public interface IAppCoreInfoProvider
    {
        AppCoreInfo Get();
    }
}
