/*
 * Creates an IProfiler from a name and a ProfilerProvider.
 */
namespace Fax.Metrics.Performance
{
    public interface IProfilerFactory
    {
        IProfiler CreateProfiler(string name, ProfilerProvider provider);
    }
}
