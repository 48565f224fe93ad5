using System;
using System.Diagnostics;
using System.Text;
using Fax.Localization;
using Fax.Text;
using Stopwatch=System.Diagnostics.Stopwatch;

namespace Fax.Metrics.Performance
{
	/// <summary>
	/// Performs a self diagnostic test of the profiler.
	/// </summary>
	public class ProfileSelfTest
	{
      private readonly ProfilerProvider provider = new ProfilerProvider();
		private TimeSpan maxTestTime = TimeSpan.FromSeconds(1);

	   #region Performing Test
		/// <summary>
		/// Performs the profile self test.
		/// </summary>
	   public void Execute()
		{
			// A zero limit still runs the loop body once, because the do-while tests the limit
			// after each pass. The second call then overwrites every result, so the properties
			// only show the timed run.
			DoTest(0);
			DoTest((long) maxTestTime.TotalMilliseconds);
		}

	   private void DoTest(long maxMilliseconds)
		{
			// Clearing first means one run's recordings never mix with the next run's.
			provider.Results.Clear();

			// get the start time...
			var count = 0;
			Stopwatch stopWatch = new Stopwatch();
			stopWatch.Start();

			// measure for up to the maximum time...
			do
			{
				using (provider.Record("Test"))
					count++;
			}
			while (stopWatch.ElapsedMilliseconds < maxMilliseconds);

			stopWatch.Stop();
			// The count is at least 1 here, so this never divides by zero. For example, 10,000,000
			// ticks over 50,000 iterations gives 200 ticks per measurement.
			AverageMeasurementResult = TimeSpan.FromTicks( stopWatch.Elapsed.Ticks / count );
			TestIterations = count;
			ActualTestTime = stopWatch.Elapsed;
		}
	   #endregion

	   #region Properties
		/// <summary>
		/// Gets the average time a measurement took.
		/// </summary>
		public TimeSpan AverageMeasurementResult { get; private set; }

		/// <summary>
		/// Gets the number of test iterations that were performed.
		/// </summary>
		public Int32 TestIterations { get; private set; }

		/// <summary>
		/// Gets the time that was actually spent in the test.
		/// </summary>
		public TimeSpan ActualTestTime { get; private set; }

		/// <summary>
		/// Gets or sets the maximum time that the test should be
		/// executed.
		/// </summary>
		public TimeSpan MaxTestTime
		{
			get { return maxTestTime; }
			set { maxTestTime = value; }
		}

		/// <summary>
		/// Gets a description of the test criteria.
		/// </summary>
		public String TestCriteriaDescription
		{ get {
		    LocalizedString format = new LocalizedString( GetType(), "TestCriteriaDescriptionFormat", "Performance Metrics Test for {0}" );
		    return String.Format( format, TimeSpanFormatter.FormatMinimal( MaxTestTime, TimeComponents.All ) );
			  } }

		/// <summary>
		/// Gets a description of the test result.
		/// </summary>
		public String TestResultDescription
		{ get {
			   // After Execute the count is always 1 or more, so this text only appears before the
			   // first run.
			   if ( TestIterations == 0)
				  return "Test not yet performed.";

            LocalizedString format = new LocalizedString( GetType(), "TestResultDescriptionFormat", "Executed {0} measurements in {1}.  Each measurement took {2} on average." );
            return String.Format( format, TestIterations, TimeSpanFormatter.FormatMinimal( ActualTestTime, TimeComponents.All ), TimeSpanFormatter.FormatMinimal( AverageMeasurementResult, TimeComponents.All ) );
			  } }
		#endregion

		/// <summary>
		/// Returns a formatted result of the profile self test.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			var builder = new StringBuilder(TestCriteriaDescription);
			if (TestIterations > 0)
				builder.AppendFormat(": {0}", TestResultDescription);
			return builder.ToString();
		}
	}
}
