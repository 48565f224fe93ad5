/*
 * Names common Windows Installer exit codes, for example 1602 for a cancel by the user and 3010
 * for a required reboot.
 */
namespace WelleTec.Tools.WindowsInstaller
{
    public enum MsiCommonExitCode
    {
        Success         = 0,
        InvalidParameter= 87,
        NoMoreItems     = 259,
        UserCancelled   = 1602,
        FatalError      = 1603,
        RebootRequired  = 3010,
    }
}
