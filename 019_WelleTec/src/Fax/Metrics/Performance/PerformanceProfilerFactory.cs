namespace Fax.Metrics.Performance
{
	/// <summary>
	/// Represents a factory for creating performance profilers.
	/// </summary>
	public class PerformanceProfilerFactory : IProfilerFactory
	{
		#region IProfilerFactory Members

		/// <summary>
		/// Creates a performance profiler.
		/// </summary>
		/// <param name="name">The name of the profiler.</param>
		/// <param name="provider">The provider.</param>
		/// <returns>The profiler.</returns>
		public IProfiler CreateProfiler(string name, ProfilerProvider provider)
		{
			// The name and provider are passed straight through; a null provider makes the
			// constructor throw.
			return new PerformanceProfiler(name, provider);
		}
		#endregion
	}
}
