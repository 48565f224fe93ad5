/*
 * Windows releases in rising numeric order, from WindowsOlder at 0 to WindowsNewer last.
 */
namespace CommonInstall
{
    public enum WindowsVersion
    {
        WindowsOlder,
        Windows2000,
        WindowsXP,
        Windows2003,
        Windows2008,
        Windows2008R2,
        Windows2012,
        WindowsNewer,
    }
}
