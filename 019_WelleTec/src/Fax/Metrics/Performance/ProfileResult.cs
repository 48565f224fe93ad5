using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using Fax.Statistics;
using Fax.Statistics.Sampling;
using Fax.Text;

namespace Fax.Metrics.Performance
{
	/// <summary>
	/// Shows this result as an expandable node in property grids so each statistic can be browsed
	/// individually.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ProfileResult
	{
		readonly ISampleTracker<TimeSpan> samples;
		readonly string name;

		readonly int addOrder;


		protected ProfileResult()
		{
			this.samples = new LightPerformanceSampleTracker();
		}

		/// <summary>
		/// Shares the same sample tracker instance rather than copying samples, so later additions
		/// through either result are seen by both.
		/// </summary>
		internal ProfileResult(ProfileResult result)
		{
			this.addOrder = result.addOrder;
			this.name = result.name;
			this.samples = result.samples;
		}


		/// <summary>
		/// The tracker is supplied by the collection, which hands each new name its own clone of a
		/// prototype tracker.
		/// </summary>
		internal ProfileResult(string profileName, int addOrder, ISampleTracker<TimeSpan> samples)
		{
			this.name = profileName;
			this.addOrder = addOrder;
			this.samples = samples;
		}

		/// <summary>
		/// Name for the code section being profiled.
		/// </summary>
		[Description("Name for the code section being profiled.")]
		public string Name
		{
			get { return this.name; }
		}

		public TimeSpan MaxResult
		{
			get { return this.samples.Maximum(); }
		}

		public TimeSpan MinResult
		{
			get { return this.samples.Minimum(); }
		}

		/// <summary>
		/// The mean profile duration for all tracked durations.
		/// </summary>
		[Description("The mean profile duration for all tracked durations.")]
		public TimeSpan AverageResult
		{
			// Each statistic builds a fresh Aggregator over the current samples, so values always
			// reflect samples added since the last read.
			get { return new Aggregator<TimeSpan>(this.samples).GetMean(); }
		}

		/// <summary>
		/// The total profile duration for all tracked durations.
		/// </summary>
		[Description("The total profile duration for all tracked durations.")]
		public TimeSpan TotalResult
		{
			get { return this.samples.Sum(); }
		}

		/// <summary>
		/// The median profile duration for all tracked durations.  This is the value that
		/// half the durations are above and half are below.
		/// </summary>
		[Description("The median profile duration for all tracked durations.  This is the value that half the durations are above and half are below.")]
		public TimeSpan MedianResult
		{
			get { return new Aggregator<TimeSpan>(this.samples).GetMedian(); }
		}

		/// <summary>
		/// The midrange for the profile durations for all tracked durations.  This is the
		/// average between the minimum and maximum durations.
		/// </summary>
		[Description("The midrange for the profile durations for all tracked durations.  This is the average between the minimum and maximum durations.")]
		public TimeSpan ResultMidrange
		{
			get { return new Aggregator<TimeSpan>(this.samples).GetMidrange(); }
		}

		/// <summary>
		/// The mode profile duration for the currently tracked profile samples.  This is the
		/// most frequent sample duration (if all samples are distinct, this value will be
		/// equivalent to the mean).
		/// </summary>
		[Description("The mode profile duration for the currently tracked profile samples.  This is the most frequent sample duration (if all samples are distinct, this value will be equivalent to the mean).")]
		public TimeSpan ResultMode
		{
			get { return new Aggregator<TimeSpan>(this.samples).GetMode(); }
		}

		/// <summary>
		/// The sample range (the quantity between the minimum and the maximum samples).
		/// </summary>
		[Description("The sample range (the quantity between the minimum and the maximum samples).")]
		public TimeSpan ResultRange
		{
			get { return new Aggregator<TimeSpan>(this.samples).GetRange(); }
		}

		/// <summary>
		/// The standard deviation (a value based upon the average distance from the mean).
		/// </summary>
		[Description("The standard deviation (a value based upon the average distance from the mean).")]
		public TimeSpan StandardDeviation
		{
			get { return new Aggregator<TimeSpan>(this.samples).GetStandardDeviation(); }
		}

		/// <summary>
		/// The number of duration samples currently being tracked.
		/// </summary>
		[Description("The number of duration samples currently being tracked.")]
		public long Count
		{
			get { return this.samples.GetCount(); }
		}

		/// <summary>
		/// The order in which this result was first added to the collection.
		/// </summary>
		[Description("The order in which this result was first added to the collection.")]
		public int AddOrder
		{
			get { return this.addOrder; }
		}

		/// <summary>
		/// Adds a performance profile to this collection.
		/// </summary>
		/// <param name="profile">Profile results to add.</param>
		/// <param name="callerStackDistance">
		/// How many stack frames up to look to see who's calling this method.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddProfile(PerformanceProfiler profile, int callerStackDistance)
		{
			this.samples.AddSample(profile.Duration);

			// Caller details are captured only for the first profile recorded; later profiles from
			// other callers do not overwrite them.
			if (this.CallerMethodName == null)
			{
				// The increment skips this method's own frame, so a distance of 0 from the caller
				// means the caller's caller.
				MethodBase caller = new StackFrame(++callerStackDistance).GetMethod();

				this.CallerMethodName = caller.Name;
				this.CallerTypeName = caller.DeclaringType.Name;
				this.CallerNamespace = caller.DeclaringType.Namespace;
				this.CallerModuleName = caller.DeclaringType.Module.Name;
			}
		}

		/// <summary>
		/// Name of the module containing the code that recorded the initial profile.
		/// </summary>
		[Description("Name of the module containing the code that recorded the initial profile.")]
		public string CallerModuleName { get; private set; }

		/// <summary>
		/// Namespace containing the code that recorded the initial profile.
		/// </summary>
		[Description("Namespace containing the code that recorded the initial profile.")]
		public string CallerNamespace { get; private set; }

		/// <summary>
		/// Type containing the code that recorded the initial profile.
		/// </summary>
		[Description("Type containing the code that recorded the initial profile.")]
		public string CallerTypeName { get; private set; }

		/// <summary>
		/// Method containing the code that recorded the initial profile.
		/// </summary>
		[Description("Method containing the code that recorded the initial profile.")]
		public string CallerMethodName { get; private set; }

		/// <summary>
		/// Add samples from one result to samples already recorded for the same profile section.
		/// </summary>
		/// <param name="result">Result with matching name whose samples to add.</param>
		internal void AddResult(ProfileResult result)
		{
			// Names are compared ordinally and case-sensitively, although the name sort used for
			// text output ignores case.
			if (result.Name != this.Name)
			{
				throw new ArgumentException(
					string.Format("Result \"{0}\" cannot be added to result \"{1}\".", result.Name, this.Name),
					"result");
			}

			// Samples are copied one by one, so the source result's tracker is left unchanged.
			foreach (TimeSpan sample in result.samples)
			{
				this.samples.AddSample(sample);
			}
		}

		public override string ToString()
		{
			return this.Name + " avg:" + this.AverageResult.TotalMilliseconds + "ms";
		}
	}
}
