/*
 * Implements IProfiler with members that do nothing; it reports a zero duration and an empty name,
 * and ignores name assignments.
 */
using System;

namespace Fax.Metrics.Performance
{
	public class NoOpProfiler : IProfiler
	{
		public void Dispose()
		{
		}

		public void Suspend()
		{
		}

		public void Resume()
		{
		}

		public void RecordResult()
		{
		}

		public TimeSpan Duration { get { return TimeSpan.Zero; } }

		public string Name
		{
			get { return string.Empty; }
			set { }
		}
	}
}
