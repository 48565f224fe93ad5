using System;
using System.Diagnostics;
using System.Security;
using Fax.Localization;
using Fax.Text;

namespace Fax.Metrics.Performance
{
	/// <summary>
	/// Measures all aspects of the <see cref="ProfilerProvider"/> to evaluate
	/// their performance and determine whether overhead is acceptable in normal deployment.
	/// </summary>
	public class ProfileSelfTest
	{
		private readonly ProfilerProvider provider = new ProfilerProvider();
		private TimeSpan maxTestTime = TimeSpan.FromSeconds(1);

		/// <summary>
		/// Executes the self-test for a specific amount of time.
		/// </summary>
		public void Execute()
		{
		   // A zero limit still runs the body once because the loop is do-while. The second run
		   // then overwrites all three results.
		   DoTest(0);
		   DoTest((long)maxTestTime.TotalMilliseconds);
		}

		private void DoTest(long maxMilliseconds)
		{
		   // Results are cleared so each run measures only its own records.
		   provider.Results.Clear();
		   int iterations = 0;

		   Stopwatch timer = new Stopwatch();
		   timer.Start();
		   // do-while guarantees at least one iteration, so the division below never divides by
		   // zero.
		   do
		   {
		      using (provider.Record("Test"))
		      {
		         iterations++;
		      }
		   }
		   while (timer.ElapsedMilliseconds < maxMilliseconds);
		   timer.Stop();

		   // Includes loop and stopwatch overhead. Example: 1 s is 10,000,000 ticks, and over
		   // 2,000,000 iterations that gives 5 ticks (500 ns).
		   AverageMeasurementResult = TimeSpan.FromTicks(timer.Elapsed.Ticks / iterations);
		   TestIterations = iterations;
		   ActualTestTime = timer.Elapsed;
		}

		/// <summary>
		/// Gets the average measurement from the test.
		/// </summary>
		public TimeSpan AverageMeasurementResult { get; private set; }

		/// <summary>
		/// Gets the number of iterations that the test used to determine
		/// measurement results.
		/// </summary>
		public int TestIterations { get; private set; }

		/// <summary>
		/// Gets the actual time ran during the test.
		/// </summary>
		public TimeSpan ActualTestTime { get; private set; }

		/// <summary>
		/// Specifies the maximum amount of time to run the test.
		/// </summary>
		public TimeSpan MaxTestTime
		{
			get { return maxTestTime; }
			set { maxTestTime = value; }
		}

		/// <summary>
		/// Gets the test criteria before execution.
		/// </summary>
		public string TestCriteriaDescription
		{
			get
			{
				LocalizedString format = new LocalizedString(GetType(), "TestCriteriaDescriptionFormat", "Performance Metrics Test for {0}");
				return string.Format((string) format, TimeSpanFormatter.FormatMinimal(MaxTestTime, TimeComponents.All));
			}
		}

		/// <summary>
		/// Gets the test results after execution (test could have failed).
		/// </summary>
		public string TestResultDescription
		{
			get
			{
				// Zero iterations occur only before Execute has run, since each test run records
				// at least one.
				if (TestIterations == 0)
				{
					return "Test not yet performed.";
				}
				LocalizedString format = new LocalizedString(GetType(), "TestResultDescriptionFormat", "Executed {0} measurements in {1}.  Each measurement took {2} on average.");
				return string.Format((string) format, TestIterations, TimeSpanFormatter.FormatMinimal(ActualTestTime, TimeComponents.All), TimeSpanFormatter.FormatMinimal(AverageMeasurementResult, TimeComponents.All));
			}
		}

		/// <summary>
		/// Returns a string representation of the test.
		/// </summary>
		public override string ToString()
		{
			var text = new System.Text.StringBuilder(TestCriteriaDescription);
			if (TestIterations > 0)
			{
				text.AppendFormat(": {0}", TestResultDescription);	
			}
			return text.ToString();
		}
	}
}
