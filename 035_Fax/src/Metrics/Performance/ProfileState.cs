/*
 * Two profiler states: Active and Suspended.
 */
namespace Fax.Metrics.Performance
{
    public enum ProfileState
    {
        Active,
        Suspended
    }
}
