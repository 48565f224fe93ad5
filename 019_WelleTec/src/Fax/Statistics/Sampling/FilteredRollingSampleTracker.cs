using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fax.Collections;

namespace Fax.Statistics.Sampling
{
    /// <summary>
    /// Tracks a maximum number of values in a buffer, but uses an <see cref="ISampleSelector{TSample}"/> to
    /// determine which ones to remove.
    /// </summary>
    /// <typeparam name="TSample">The type of value.</typeparam>
    public class FilteredRollingSampleTracker<TSample> : ISampleTracker<TSample>
    {
        private readonly int maxSamples;
        private readonly ISampleSelector<TSample> selector;
        private readonly List<TSample> samples;

        /// <summary>
        /// The list is allocated at maxSamples up front, because it holds maxSamples + 1 items only
        /// briefly.
        /// </summary>
        public FilteredRollingSampleTracker(int maxSamples, ISampleSelector<TSample> selector)
        {
            this.maxSamples = maxSamples;
            this.selector = selector;
            this.samples = new List<TSample>(maxSamples);
        }

        /// <summary>
        /// Gets the selector used to select which values to remove.
        /// </summary>
        public ISampleSelector<TSample> Selector { get { return selector; } }

        /// <summary>
        /// See <see cref="ISampleTracker{TSample}.AddSample"/> for more information.
        /// </summary>
        public void AddSample(TSample sample)
        {
            // The sample is added before the selector runs, so the new sample itself can be the
            // one removed. After each call the count never exceeds maxSamples.
            samples.Add(sample);
            if (samples.Count > maxSamples)
                samples.Remove(selector.Select(samples));
        }

        /// <summary>
        /// See <see cref="ISampleTracker{TSample}.GetCount"/> for more information.
        /// </summary>
        public long GetCount()
        {
            return samples.Count;
        }

        /// <summary>
        /// See <see cref="ISampleTracker{TSample}.Sum"/> for more information.
        /// </summary>
        public TSample Sum()
        {
            return SampleMath<TSample>.Sum(samples);
        }

        /// <summary>
        /// See <see cref="ISampleTracker{TSample}.Maximum"/> for more information.
        /// </summary>
        public TSample Maximum()
        {
            // An empty list gives the default value, as Max throws on it for a non-nullable value type.
            return samples.Count == 0 ? default(TSample) : samples.Max();
        }

        /// <summary>
        /// See <see cref="ISampleTracker{TSample}.Minimum"/> for more information.
        /// </summary>
        public TSample Minimum()
        {
            return samples.Count == 0 ? default(TSample) : samples.Min();
        }

        public object Clone()
        {
            // The runtime type needs a constructor taking (int, selector) or (int); with the former
            // the clone shares the same selector instance.
            var type = this.GetType();
            var args = type.GetConstructor(new[] { typeof(int), typeof(ISampleSelector<TSample>) }) != null
                ? new object[] { maxSamples, selector }
                : new object[] { maxSamples };
            var result = (FilteredRollingSampleTracker<TSample>)System.Activator.CreateInstance(type, args);
            result.samples.AddRange(this.samples);

            return result;
        }
        
        public IEnumerator<TSample> GetEnumerator()
        {
            return this.samples.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
namespace Fax.Metrics.Performance
{
    /// <summary>
    /// Represents a filtered rolling performance sample tracker, which will keep only a certain number of 
    /// samples using a filter.
    /// </summary>
    public abstract class FilteredRollingPerformanceSampleTracker : Statistics.Sampling.FilteredRollingSampleTracker<TimeSpan>, IPerformanceSampleTracker
    {
        private readonly int maxSamples;

        protected FilteredRollingPerformanceSampleTracker(int maxSamples, Statistics.Sampling.ISampleSelector<TimeSpan> sampleSelector)
            : base(maxSamples, sampleSelector)
        {
            this.maxSamples = maxSamples;
        }

        public int MaxSamples
        {
            get
            {
                return maxSamples;
            }
        }
    }

    /// <summary>
    /// Represents filtered rolling performance trackers that strip out deviant values.
    /// </summary>
    public class DeviantFilteredRollingPerformanceSampleTracker : FilteredRollingPerformanceSampleTracker
    {
        public DeviantFilteredRollingPerformanceSampleTracker(int maxSamples)
            : base(maxSamples, new Statistics.Sampling.DeviantSampleSelector<TimeSpan>(true)) { }
    }

    /// <summary>
    /// Represents filtered rolling performance trackers that strip out the maximum values.
    /// </summary>
    public class MaximumFilteredRollingPerformanceSampleTracker : FilteredRollingPerformanceSampleTracker
    {
        public MaximumFilteredRollingPerformanceSampleTracker(int maxSamples)
            : base(maxSamples, new Statistics.Sampling.MaximumSampleSelector<TimeSpan>()) { }
    }

    /// <summary>
    /// Represents filtered rolling performance trackers that strip out the minimum values.
    /// </summary>
    public class MinimumFilteredRollingPerformanceSampleTracker : FilteredRollingPerformanceSampleTracker
    {
        public MinimumFilteredRollingPerformanceSampleTracker(int maxSamples)
            : base(maxSamples, new Statistics.Sampling.MinimumSampleSelector<TimeSpan>()) { }
    }
}
