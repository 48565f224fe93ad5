/*
 * Ordering values: the shutdown entry (-100) comes before Default (0), and the startup entry (100)
 * comes after it.
 */
namespace CommonInstall
{
    public enum CommonInstallTaskOrder
    {
        ShutdownWelleTec = -100,

        Default = 0,

        StartupWelleTec = 100
    }
}
