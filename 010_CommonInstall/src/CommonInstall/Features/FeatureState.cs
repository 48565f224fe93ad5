/*
 * Feature states in rising numeric order, None (0), Prepared, Installed, Configured.
 */
namespace CommonInstall.Features
{
    public enum FeatureState
    {
        None,

        Prepared,
        Installed,
        Configured
    }
}
