using System.Diagnostics;

namespace Fax.Diagnostics
{
	/// <summary>
	/// Wrapper for Windows performance counters.
	/// </summary>
	public class PerformanceCounterHelper
	{
		/// <summary>
		/// Create a new <see cref="PerformanceCounterHelper" /> instance.
		/// </summary>
		/// <param name="categoryName">Name of the category to create counters for.</param>
		public PerformanceCounterHelper(string categoryName)
		{
			this.categoryName = categoryName;
		}

		/// <summary>
		/// Create a new performance counter for the specified instance.
		/// </summary>
		public PerformanceCounter CreatePerformanceCounter(string counterName, string instanceName)
		{
			// The counter is writable and on the local machine; the category and counter must
			// already exist when it is first used.
			var counter = new PerformanceCounter
				{
					InstanceName = instanceName,
					CategoryName = categoryName,
					CounterName = counterName,
					MachineName = ".",
					ReadOnly = false,
				};
			// Ownership passes to the caller, who must dispose the returned counter.
			return counter;
		}

		private readonly string categoryName;
	}
}
