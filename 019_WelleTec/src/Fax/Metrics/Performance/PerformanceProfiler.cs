/*
 * Times a named span of code with a Stopwatch and reports it to a ProfilerProvider, which the
 * constructor requires and notifies first. Suspend and Resume nest through a counter, and the
 * clock runs only while that counter is zero. RecordResult and Dispose both suspend the profiler
 * and then hand it to the provider.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Fax.Metrics.Performance
{
	public class PerformanceProfiler : IProfiler
	{
		/// <summary>
		/// Number of outstanding suspensions, where zero means active. It starts at 1 so that the
		/// constructor's Resume brings it to 0.
		/// </summary>
		long numSuspends;
		private readonly Stopwatch timer = new Stopwatch();

		internal PerformanceProfiler(string strName, ProfilerProvider provider)
			: this(strName, ProfileState.Active, provider)
		{
		}

		private PerformanceProfiler(string strName, ProfileState stateInitial, ProfilerProvider provider)
		{
			Started = DateTime.MinValue;
			Name = strName;
			numSuspends = 1;
			Provider = provider;

			if (Provider == null)
			{
				throw new ArgumentException((string)new Localization.LocalizedString(this.GetType(), "InvalidProviderArgument", "A performance profiler was allocated with no place to put the result.", new object[] { "provider" }));
			}

			Provider.InvokeStartRecording(this);

			if (stateInitial == ProfileState.Active)
			{
				Resume();
			}
		}

		private ProfilerProvider Provider { get; set; }

		public string Name { get; set; }

		public ProfileState Status
		{
			get
			{
				if (numSuspends == 0)
				{
					return ProfileState.Active;
				}
				else
				{
					return ProfileState.Suspended;
				}
			}
		}

		public DateTime Started { get; private set; }

		public TimeSpan Duration
		{
			get
			{
				return this.timer.Elapsed;
			}
		}

		internal bool Recorded { get; set; }

		public void Suspend()
		{
			if (Status == ProfileState.Active)
			{
				this.timer.Stop();
			}

			// Counts up even when already suspended, so two Suspends followed by one Resume leave
			// it at 1 with the timer still stopped.
			numSuspends++;
		}

		public void Resume()
		{
			if (Status == ProfileState.Suspended)
			{
				numSuspends--;
				if (Status == ProfileState.Active)
				{
					// Started keeps the first activation time, and later resumes leave it alone.
					if (Started == DateTime.MinValue)
					{
						Started = DateTime.Now;
					}
					this.timer.Start();
				}
			}
			else
			{
				throw new InvalidOperationException(string.Format("PerformanceProfiler {0} was resumed when not suspended", Name));
			}
		}

		/// <summary>
		/// NoInlining here and below keeps each record method as its own stack frame, so the
		/// distance passed to the provider, raised by one per frame, matches the real stack.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RecordResult()
		{
			RecordResultInternal(1);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void RecordResultInternal(int callerStackDistance)
		{
			// Suspending first stops the timer, which fixes Duration before the provider reads it.
			Suspend();
			if (Provider == null)
			{
				throw new InvalidOperationException((string)new Localization.LocalizedString(this.GetType(), "RecordNoProvider", "PerformanceProfiler used with no provider."));
			}

			Provider.InvokeRecordResult(this, callerStackDistance + 1);
		}

		public override string ToString()
		{
			return String.Format("{0} : {1}", Name, Status);
		}

		#region IDisposable Members

		public void Dispose()
		{
			RecordResultInternal(1);
		}

		#endregion
	}
}
