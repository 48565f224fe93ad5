/*
 * Three IIS inclusion levels for shutdown: NotIncluded (0), IncludedIfConfiguring (1), Included
 * (2).
 */
namespace CommonInstall.Tasks
{
    public enum WelleTecShutdownIISInclusion
    {
        NotIncluded,
        IncludedIfConfiguring,
        Included
    }
}
