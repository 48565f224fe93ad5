/*
 * SQL install choices. None is 0, and two members set typical and custom Express apart.
 */
using System.Security;


namespace CommonInstall
{
    public enum SqlInstallType
    {
        None,
        UseExisting,
        InstallExpressTypical,
        InstallExpressCustom
    }
}
