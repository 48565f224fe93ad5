using System;
using System.Collections;
using System.Collections.Generic;

namespace Fax.Statistics.Sampling
{
    /// <summary>
    /// Tracks a very small amount of information about sampled values. This tracker only records the last value it saw because of size constraints.
    /// </summary>
    /// <typeparam name="TSample">The type of values.</typeparam>
    public class LightSampleTracker<TSample> : ISampleTracker<TSample>
    {
        /// <summary>
        /// Count, sum, minimum and maximum cover every sample ever added, while only the last
        /// sample is kept for enumeration. Before any sample is added, Sum, Minimum and Maximum
        /// return default(TSample).
        /// </summary>
        private long numSamples;
        private TSample total;
        private TSample max;
        private TSample min;
        private bool extremesSet;
        private TSample lastSample;

        /// <summary>
        /// Adds the given sample to the sample tracker.
        /// </summary>
        /// <param name="sample">The sample to add.</param>
        public void AddSample(TSample sample)
        {
            lastSample = sample;
            total = SampleMath<TSample>.Add(total, sample);
            ++numSamples;

            // The first sample sets both extremes, because comparing against default values would
            // give wrong results, for example with all-negative samples.
            if (extremesSet)
            {
                if (SampleMath<TSample>.Compare(sample, max) > 0)
                    max = sample;

                if (SampleMath<TSample>.Compare(sample, min) < 0)
                    min = sample;
            }
            else
            {
                min = max = sample;
                extremesSet = true;
            }
        }

        /// <summary>
        /// Gets the count of the number of samples this tracker has tracked.
        /// </summary>
        public long GetCount()
        {
            return numSamples;
        }

        /// <summary>
        /// Gets the sum of the samples tracked.
        /// </summary>
        public TSample Sum()
        {
            return total;
        }

        /// <summary>
        /// Gets the maximum tracked sample.
        /// </summary>
        public TSample Maximum()
        {
            return max;
        }

        /// <summary>
        /// Gets the minimum tracked sample.
        /// </summary>
        public TSample Minimum()
        {
            return min;
        }

        public object Clone()
        {
            // The runtime type must have a parameterless constructor.
            var result = (LightSampleTracker<TSample>)System.Activator.CreateInstance(this.GetType());
            result.lastSample = this.lastSample;
            result.max = this.max;
            result.min = this.min;
            result.numSamples = this.numSamples;
            result.total = this.total;
            result.extremesSet = this.extremesSet;
            return result;
        }

        /// <summary>
        /// This always yields exactly one value, which is default(TSample) if no sample has been
        /// added.
        /// </summary>
        public IEnumerator<TSample> GetEnumerator()
        {
            var list = new List<TSample>();
            list.Add(lastSample);

            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
namespace Fax.Metrics.Performance
{
    /// <summary>
    /// Tracks a very small amount of information about latent time. This tracker only records the last time it saw because of size constraints.
    /// </summary>
    public class LightPerformanceSampleTracker : Statistics.Sampling.LightSampleTracker<TimeSpan>, IPerformanceSampleTracker
    {
        /// <summary>
        /// Instantiates a new performance sample tracker.
        /// </summary>
        public LightPerformanceSampleTracker()
            : this(0) { }

        /// <summary>
        /// maxSamples is ignored here, and MaxSamples always reports 1.
        /// </summary>
        public LightPerformanceSampleTracker(int maxSamples)
        {
        }

        public int MaxSamples
        {
            get { return 1; }
        }
    }
}
