/*
 * Returns a new NoOpProfiler on each call, ignoring both the name and the provider.
 */
namespace Fax.Metrics.Performance
{
	public class NoOpProfilerFactory : IProfilerFactory
	{
		#region IProfilerFactory Members

		public IProfiler CreateProfiler(string name, ProfilerProvider provider)
		{
			return new NoOpProfiler();
		}
		#endregion
	}
}
